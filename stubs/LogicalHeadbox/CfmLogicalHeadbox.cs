// Stand-in for the logical headbox plug-in CfmLogicalHeadboxHWCfm30.dll, the driver assembly of the
// acquisition headbox, which is not rebuilt. The server loads it by file name from its own folder
// (CfmHeadboxDataPath) when a location names it in logicalHeadboxImplementation. It opens no
// device: "connected" is a flag, the firmware never needs an update, the check always passes, and
// sampling makes, on its own thread, one frame a second of a deterministic signal: EEG at 200 Hz
// (volts) for each Eeg source and impedance at 100 Hz (kOhm, the unit of the impedance thresholds
// in CommonUserSettings and of the signal-quality alert) for each Impedance source of the
// data path configuration's SiteMatrix.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Xml;

using CfmShared.Data;
using CfmShared.Headbox;
using CfmShared.Streams;

namespace CfmLogicalHeadbox
{
    public class CfmLogicalHeadbox : ICfmInternalLogicalHeadboxControl, ICfmDataPathControl, ICfmDataPathEvents, ICfmExtraEvents, IDisposable
    {
        #region Members

        private const int FIRMWARE_SIZE = 65536;
        private const int FIRMWARE_BLOCK = 16384;

        private bool isConnected;

        private List<string> eegSources = new List<string>();
        private List<string> impedanceSources = new List<string>();

        private Thread samplingThread;
        private ManualResetEvent stopEvent = new ManualResetEvent(false);

        #endregion

        #region ICfmInternalLogicalHeadboxControl members

        public bool IsConnected
        {
            get { return this.isConnected; }
        }

        public bool OpenConnection()
        {
            this.isConnected = true;
            return true;
        }

        public void CloseConnection()
        {
            this.StopSampling();
            this.isConnected = false;
        }

        public bool IsFirmwareRequired()
        {
            return false;
        }

        /// <summary>
        /// Reports the upload block by block up to a finished, successful end.
        /// </summary>
        public void DoFirmwareUpdate()
        {
            for (int readBytes = FIRMWARE_BLOCK; readBytes <= FIRMWARE_SIZE; readBytes += FIRMWARE_BLOCK)
            {
                EventHandler<CfmEventArgsFirmwareUpload> handler = this.FirmwareUploadEvent;
                if (handler != null)
                    handler(this, new CfmEventArgsFirmwareUpload(FIRMWARE_SIZE, readBytes, true, readBytes == FIRMWARE_SIZE));
            }
        }

        public void DoHeadboxCheck()
        {
            EventHandler<CfmEventArgsHeadboxCheck> handler = this.HeadboxCheckEvent;
            if (handler != null)
                handler(this, new CfmEventArgsHeadboxCheck(true, true));
        }

        #endregion

        #region ICfmDataPathControl members

        /// <summary>
        /// Raises SamplingDataStarted with the same id and XML, then starts the frame thread.
        /// </summary>
        public void StartSampling(byte savedConfigurationId, string dataPathConfiguration)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(dataPathConfiguration);
            this.eegSources = ReadSources(doc, "Eeg");
            this.impedanceSources = ReadSources(doc, "Impedance");

            EventHandler<CfmEventArgsSamplingStarted> handler = this.SamplingDataStarted;
            if (handler != null)
                handler(this, new CfmEventArgsSamplingStarted(savedConfigurationId, dataPathConfiguration));

            this.stopEvent.Reset();
            this.samplingThread = new Thread(this.SamplingLoop);
            this.samplingThread.IsBackground = true;
            this.samplingThread.Start(DateTime.UtcNow);
        }

        /// <summary>
        /// Stops the frame thread, after its current frame, and raises SamplingDataStopped; does
        /// nothing when not sampling.
        /// </summary>
        public void StopSampling()
        {
            Thread thread = this.samplingThread;
            if (thread == null)
                return;

            this.samplingThread = null;
            this.stopEvent.Set();
            if (thread != Thread.CurrentThread)
                thread.Join();

            EventHandler<EventArgs> handler = this.SamplingDataStopped;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        #endregion

        #region ICfmDataPathEvents members

        public event EventHandler<CfmEventArgsSamplingStarted> SamplingDataStarted;

        public event EventHandler<CfmEventArgsDataFrame> SamplingDataArrived;

        /// <summary>
        /// Never raised: the stand-in has no device to lose.
        /// </summary>
        public event EventHandler<CfmEventArgsSamplingStarted> UnexpectedStopSampling
        {
            add { }
            remove { }
        }

        public event EventHandler<EventArgs> SamplingDataStopped;

        #endregion

        #region ICfmExtraEvents members

        public event EventHandler<CfmEventArgsFirmwareUpload> FirmwareUploadEvent;

        public event EventHandler<CfmEventArgsHeadboxCheck> HeadboxCheckEvent;

        #endregion

        #region Sampling

        private static List<string> ReadSources(XmlDocument doc, string kind)
        {
            List<string> sources = new List<string>();
            foreach (XmlNode node in doc.SelectNodes("DataPathConfiguration/SiteMatrix/" + kind + "/Channel"))
            {
                sources.Add(node.Attributes["source"].InnerText);
            }
            return sources;
        }

        /// <summary>
        /// Frame n holds the second that starts n seconds after the start and is raised once that
        /// second has passed.
        /// </summary>
        private void SamplingLoop(object start)
        {
            DateTime frameTime = (DateTime)start;
            Stopwatch clock = Stopwatch.StartNew();

            for (int second = 0; ; ++second)
            {
                TimeSpan wait = TimeSpan.FromSeconds(second + 1) - clock.Elapsed;
                if (this.stopEvent.WaitOne(wait > TimeSpan.Zero ? wait : TimeSpan.Zero))
                    return;

                EventHandler<CfmEventArgsDataFrame> handler = this.SamplingDataArrived;
                if (handler != null)
                    handler(this, new CfmEventArgsDataFrame(this.MakeFrame(frameTime, second)));
                frameTime = frameTime.AddSeconds(1);
            }
        }

        private CfmDataFrame MakeFrame(DateTime frameTime, int second)
        {
            CfmDataFrame frame = new CfmDataFrame(frameTime);

            foreach (string source in this.eegSources)
            {
                double[] volts = new double[200];
                for (int i = 0; i < volts.Length; ++i)
                    volts[i] = Eeg(ChannelNumber(source), second + i / 200.0);
                frame.AddStreamBuffer(new CfmStreamEeg(source, volts));
            }

            foreach (string source in this.impedanceSources)
            {
                double[] kiloOhms = new double[100];
                for (int i = 0; i < kiloOhms.Length; ++i)
                    kiloOhms[i] = Impedance(ChannelNumber(source), second + i / 100.0);
                frame.AddStreamBuffer(new CfmStreamImpedance(source, kiloOhms));
            }

            return frame;
        }

        /// <summary>
        /// A (8 + channel) Hz rhythm of 10 to 50 uV, swelling over a minute, on a 1 Hz wave of
        /// 10 uV; well inside the +-5 mV of CfmStreamEeg.
        /// </summary>
        private static double Eeg(int channel, double t)
        {
            double amplitude = 30e-6 + 20e-6 * Math.Sin(2 * Math.PI * t / 60);
            return amplitude * Math.Sin(2 * Math.PI * (8 + channel) * t) + 10e-6 * Math.Sin(2 * Math.PI * t + channel);
        }

        /// <summary>
        /// An electrode impedance in kOhm drifting over 40 seconds between about 1 and 9 (plus 1 a
        /// channel); below the 25 kOhm caution threshold by default.
        /// </summary>
        private static double Impedance(int channel, double t)
        {
            return 5 + channel + 4 * Math.Sin(2 * Math.PI * t / 40);
        }

        /// <summary>
        /// The number at the end of a physical source id, e.g. 2 for "Eeg2".
        /// </summary>
        private static int ChannelNumber(string source)
        {
            int start = source.Length;
            while (start > 0 && char.IsDigit(source[start - 1]))
                --start;
            return start < source.Length ? int.Parse(source.Substring(start)) : 0;
        }

        #endregion

        #region IDisposable members

        public void Dispose()
        {
            this.CloseConnection();
        }

        #endregion
    }
}
