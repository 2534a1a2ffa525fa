/*
 * Adapts an external Detector to the frame pipeline. Shared settings decide at PrepareForSampling
 * whether it runs. If it does, channel maps are built from the configuration and the detector is
 * opened with one channel description per channel. For each frame, ProcessData collects one sample
 * block per channel and runs detection only when every channel delivered. Each detected event is
 * turned into a CfmStreamDetectorBPC and fired. ProcessImpedance stores per-channel impedance,
 * which the following detection calls use, and ProcessEvents forwards events from other units to
 * the detector. All detector calls are serialized by m_lock, and SamplingStopped closes the
 * detector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RENTAVIA.CFM.Analyzers;
using CfmShared.Data;
using CfmShared.Streams;
using NLog;

namespace CfmShared.ProcessingUnits
{
    class CfmProcessingUnitDetectorBPC:ICfmProcessingUnit
    {
        /// <summary>
        /// Channel source name to index. The index is both the position in the data array passed to
        /// the detector and the channel number the detector reports back.
        /// </summary>
        private Dictionary<string, int> cfmNamesDictionary = new Dictionary<string, int>();
        /// <summary>
        /// Same indices keyed by the name with "Cfm" replaced by "Eeg"; translates channel names of
        /// incoming events into detector channel numbers.
        /// </summary>
        private Dictionary<string, int> eegNamesDictionary = new Dictionary<string, int>();
        /// <summary>
        /// Same indices keyed by the name with "Cfm" replaced by "Impedance"; maps impedance stream
        /// ids to ImpedanceData slots.
        /// </summary>
        private Dictionary<string, int> impNamesDictionary = new Dictionary<string, int>();
        /// <summary>
        /// Stream ids of events forwarded to the detector; only key membership is used.
        /// </summary>
        private Dictionary<string, int> evtNamesDictionary = new Dictionary<string, int>();
        
        /// <summary>
        /// When true, every impedance stored is 0.0 instead of the measured value.
        /// </summary>
        private bool IgnoreImpedanceValuesForBPC;
        /// <summary>
        /// Latest impedance per channel, indexed like cfmNamesDictionary, and passed whole to every
        /// detection call. It is allocated in SetCorrespondingImpedanceChannels.
        /// </summary>
        private double[] ImpedanceData;

        /// <summary>
        /// Recomputed in PrepareForSampling; when false, ProcessDataFrame does nothing and no maps
        /// or detector are set up.
        /// </summary>
        private bool EnableBPCDetector = true;
        /// <summary>
        /// When true, only the channel named exactly "CrossCfm" is kept in reported events.
        /// </summary>
        private bool RestrictBPCToCrossChannel = true;

        #region Processing unit parameters

        public ECfmProcessingUnitKind UnitKind
        {
            get { return ECfmProcessingUnitKind.Latent; }
        }
        
        /// <summary>
        /// Internal: CfmProcessor does not publish this unit's results directly but routes them to
        /// the other units, such as the compound unit.
        /// </summary>
        public ECfmProcessingUnitType UnitType
        {
            get { return ECfmProcessingUnitType.Internal; }
        }

        #endregion

        #region Events

        /*
         * Event is fired when local process is complete
         */
        public event EventHandler<CfmEventArgsDataFrame> DataProcessed;

        /*
        * Method for event invocation
        */
        protected void FireResult(DateTime cfmDataTime, CfmStreamDetectorBPC buffer)
        {
            // Each detected event goes out in its own frame, carrying the triggering frame's time.
            var frame = new CfmDataFrame(cfmDataTime);
            frame.AddStreamBuffer(buffer);
            EventHandler<CfmEventArgsDataFrame> processedEvent = DataProcessed;
            if (processedEvent != null)
            {
                processedEvent(this, new CfmEventArgsDataFrame(frame));
            }
        }
        #endregion

        #region Processing unit methods

        public void ProcessDataFrame(CfmDataFrame frame)
        {
            // ProcessImpedance runs after ProcessData, so impedance values in a frame only reach
            // the detector from the next detection call on.
            if (EnableBPCDetector)
            {
                ProcessData(frame);
                ProcessImpedance(frame);
                ProcessEvents(frame);
            }
        }

        /// <summary>
        /// Guards m_Detector so opening, closing and each detector call never overlap.
        /// </summary>
        private object m_lock = new Object();

        private void ProcessData(CfmDataFrame frame)
        {
            // One entry per configured channel; entries stay null for channels absent from this
            // frame.
            var data = new double[cfmNamesDictionary.Count][];
            foreach (CfmStream stream in frame)
            {
                int ind;

                if (cfmNamesDictionary.TryGetValue(stream.StreamId, out ind))
                {
                    var streamCfm = (CfmStreamCfm)stream;
                    // The samples are copied element by element into a new array owned by this
                    // call.
                    var internalData = streamCfm.GetInternalData<double>();
                    data[ind] = new double[internalData.Length];
                    for (var i = 0; i < internalData.Length; i++)
                    {
                        data[ind][i] = internalData[i];
                    }
                }
            }

            // Detection runs only when every configured channel is present in the frame; otherwise
            // the rest of ProcessData is skipped.
            for(var i=0;i<data.Length;i++)
                if (data[i] == null) return;

            DETECTOR_EVENT[] detected;

                // DoDetect returns false when the detector is not open. Timestamps cross the
                // boundary as UTC file times.
                if (DoDetect(frame.FrameTime.ToFileTimeUtc(), data, ImpedanceData, out detected) && detected.Length>0)
        {
            for (var i = 0; i < detected.Length; i++)
            {
                // Begin and end are file times in 100 ns ticks; values 20,000,000 apart give an
                // interval two seconds long starting at begin.
                var interval = new CfmTimeInterval(
                    DateTime.FromFileTimeUtc(detected[i].begin),
                    DateTime.FromFileTimeUtc(detected[i].end) - DateTime.FromFileTimeUtc(detected[i].begin));
                var channels = new List<string>();
                // Each channel number reported by the detector is matched against the dictionary
                // values to recover the channel name.
                for (var j = 0; j < detected[i].chan.Length; j++)
                {
                    foreach (var keyValuePair in cfmNamesDictionary)
                    {
                        var chanId = (uint) keyValuePair.Value;
                        if (detected[i].chan[j] == chanId)
                        {
                            if (!RestrictBPCToCrossChannel || keyValuePair.Key == "CrossCfm")
                            {
                                channels.Add(keyValuePair.Key);
                            }
                        }
                    }
                }

                // Events left with no channel, for example when the restriction removes every
                // name, are not fired.
                if (channels.Count > 0)
                {
                    // Subtypes not listed below keep this default.
                    var eventType = ECfmScoringEventType.Automatic_Unscorable;
                    // BS and IBI both map to BurstSuppression, and NSZ and HZ both map to
                    // Unscorable.
                    switch ((int)detected[i].subt)
                    {
                        case (int)EVENT_SUBT.CNV:
                            eventType = ECfmScoringEventType.Automatic_ContinuousNormalVoltage;
                            break;
                        case (int)EVENT_SUBT.DNV:
                            eventType = ECfmScoringEventType.Automatic_Discontinuous;
                            break;
                        case (int)EVENT_SUBT.BS:
                        case (int)EVENT_SUBT.IBI:
                            eventType = ECfmScoringEventType.Automatic_BurstSuppression;
                            break;
                        case (int)EVENT_SUBT.LV:
                            eventType = ECfmScoringEventType.Automatic_ContinuousLowVoltage;
                            break;
                        case (int)EVENT_SUBT.FT:
                            eventType = ECfmScoringEventType.Automatic_Isoelectric;
                            break;
                        case (int)EVENT_SUBT.NSZ:
                        case (int)EVENT_SUBT.HZ:
                            eventType = ECfmScoringEventType.Automatic_Unscorable;
                            break;
                    }

                    // The detector's raw data and type are carried along unchanged next to the
                    // mapped event type.
                    var eventData = new CfmDetectorBPCData(
                        channels.ToArray(),
                        eventType,
                        detected[i].data,
                        detected[i].type
                        );
                    //create event stream
                    var eventStream = new CfmStreamDetectorBPC(interval, -1, eventData);

                    //Fire DataProcessed event:
                    FireResult(frame.FrameTime, eventStream);
                }
                }
            }
        }

        private void ProcessImpedance(CfmDataFrame frame)
        {
            foreach (CfmStream stream in frame)
            {
                int ind;

                // An impedance stream's slot is the index of the channel whose name it was derived
                // from.
                if (impNamesDictionary.TryGetValue(stream.StreamId, out ind))
                {
                    var impedanceStream = (CfmStreamDouble)stream;
                    if (!IgnoreImpedanceValuesForBPC)
                    {
                        // Only the first value of the stream is kept.
                        ImpedanceData[ind] = impedanceStream.GetInternalData<double>()[0];
                    }
                    else
                    {
                        ImpedanceData[ind] = 0.0;
                    }
                }
            }

        }

        private void ProcessEvents(CfmDataFrame frame)
        {
            foreach (CfmStream stream in frame)
            {
                int ind;

                if (evtNamesDictionary.TryGetValue(stream.StreamId, out ind))
                {
                    // Type and data stay at their defaults unless the stream is one of the three
                    // detector stream types checked below.
                    var eventsToSend = new DETECTOR_EVENT();

                    // Streams listed as Event sources must derive from CfmStreamScoringEvent, or
                    // this cast throws.
                    var cfmStreamEvent = (CfmStreamScoringEvent)stream;
                    if (cfmStreamEvent is CfmStreamDetectorIBI)
                    {
                        var eventData = (CfmDetectorIBIData)cfmStreamEvent.EventData;
                        eventsToSend.type = eventData.InternalType;
                        eventsToSend.data = eventData.Data;
                    }
                    if (cfmStreamEvent is CfmStreamDetectorNSZ)
                    {
                        var eventData = (CfmDetectorNSZData)cfmStreamEvent.EventData;
                        eventsToSend.type = eventData.InternalType;
                        eventsToSend.data = eventData.Data;
                    }
                    if (cfmStreamEvent is CfmStreamDetectorHelper)
                    {
                        var eventData = (CfmDetectorHelperData)cfmStreamEvent.EventData;
                        eventsToSend.type = eventData.InternalType;
                        eventsToSend.data = eventData.Data;
                    }
                    eventsToSend.begin = cfmStreamEvent.StartTime.ToFileTimeUtc();
                    // End is computed as start plus the interval's period.
                    eventsToSend.end = (cfmStreamEvent.StartTime + cfmStreamEvent.TimeInterval.Period).ToFileTimeUtc();

                    // Channel names are looked up under their Eeg form; names not found are left
                    // out, so an event can be sent with an empty channel list.
                    var validChannelsList = new List<uint>();
                    foreach (string s in cfmStreamEvent.EventData.Channels)
                    {
                        int ind1;
                        if (eegNamesDictionary.TryGetValue(s, out ind1))
                        {
                            validChannelsList.Add((uint) ind1);
                        }
                    }
                    eventsToSend.chan = validChannelsList.ToArray();

                    // The result is ignored; nothing is sent when the detector is not open.
                    SendEvent(eventsToSend);
                }
            }
        }

        public void PrepareForSampling(byte savedConfigurationId, XmlDocument configuration)
        {

            // Impedance is ignored when the user disabled impedance checking or the fake-impedance
            // debug switch is on.
            IgnoreImpedanceValuesForBPC = !SharedSettings.CommonUserSettings.EnableBPCImpedanceChecking
                || SharedSettings.CommonDebugSettings.DebugFakeImpedance;

            // The debug switch forces the detector on; otherwise it needs both global activation
            // and the user setting.
            EnableBPCDetector = SharedSettings.CommonDebugSettings.DebugEnableBPCDetector
                || (SharedSettings.CommonGlobalSettings.ActivatedBPCDetector && SharedSettings.CommonUserSettings.EnableBPCDetector);
            RestrictBPCToCrossChannel = SharedSettings.CommonUserSettings.RestrictBPCToCrossChannel;

            if (EnableBPCDetector)
            {
                GetChannels(savedConfigurationId, configuration);
            }
        }

        private void GetChannels(byte savedConfigurationId, XmlDocument configuration)
        {
            var samplingFrequencyNode = configuration.SelectSingleNode("DataPathConfiguration/SamplingFrequency/Frequency");
            // Per-channel frequency is half the configured sampling frequency, so 512 gives 256. A
            // missing node or a non-numeric value throws.
            var channelFrequency = double.Parse(samplingFrequencyNode.Attributes["value"].InnerText) / 2;

            cfmNamesDictionary.Clear();
            var nodeChannels = configuration.SelectNodes("DataPathConfiguration/Processors/CfmProcessingUnitDetectorBPC/Channel");
            var channelsArray = new CHANNEL_STRUCT[nodeChannels.Count];
            var nameList = new List<string>();
            for (var i = 0; i < nodeChannels.Count; i++)
            {
                // A duplicate source name makes Dictionary.Add throw ArgumentException.
                cfmNamesDictionary.Add(nodeChannels[i].Attributes["source"].InnerText, i);

                channelsArray[i].frequency = channelFrequency;
                channelsArray[i].chtype = 0;
                channelsArray[i].status = -2; // bad on start, will be updated with correct impedance values later
                // The detector identifies a channel by the bytes of its source name.
                channelsArray[i].identification =
                    Detector.StrToByteArray(nodeChannels[i].Attributes["source"].InnerText);

                nameList.Add(nodeChannels[i].Attributes["source"].InnerText);
            }

            // Both derived maps are built from cfmNamesDictionary, so they must follow the loop
            // above.
            SetCorrespondingEEGChannels();
            SetCorrespondingImpedanceChannels();

            GetDetectors(savedConfigurationId, configuration);
            // The detector is opened last, with channels in configuration order so its channel
            // numbers match the dictionary indices.
            InitDetector(channelsArray);
            // The name list only feeds the debug log line.
            var str = "";
            for (var i = 0; i < nameList.Count; i++)
            {
                str = str + nameList.ElementAt(i) + " ";
            }
            log.Debug("Init BPC detector." + "Channels: {0}.", str);
        }

        private void GetDetectors(byte savedConfigurationId, XmlDocument configuration)
        {
            evtNamesDictionary.Clear();
            var nodeEvents = configuration.SelectNodes("DataPathConfiguration/Processors/CfmProcessingUnitDetectorBPC/Event");
            for (var i = 0; i < nodeEvents.Count; i++)
            {
                evtNamesDictionary.Add(nodeEvents[i].Attributes["source"].InnerText, i);
            }
        }

        private void SetCorrespondingEEGChannels()
        {
            eegNamesDictionary.Clear();
            foreach (var pair in cfmNamesDictionary)
            {
                // Replace changes every occurrence of "Cfm", so "CrossCfm" becomes "CrossEeg". Two
                // names that become equal throw ArgumentException.
                eegNamesDictionary.Add(pair.Key.Replace("Cfm", "Eeg"), pair.Value);
            }
        }

        private void SetCorrespondingImpedanceChannels()
        {
            impNamesDictionary.Clear();
            foreach (var pair in cfmNamesDictionary)
            {
                impNamesDictionary.Add(pair.Key.Replace("Cfm", "Impedance"), pair.Value);
            }

            // Reallocated on each preparation, so every impedance is 0.0 until its first impedance
            // stream arrives.
            ImpedanceData = new double[impNamesDictionary.Count];
        }

		public void SamplingStopped()
        {
            // After this, DoDetect and SendEvent return false until PrepareForSampling opens a new
            // detector.
            DestroyDetector();
        }

        #endregion

        #region Detector adapter methods
	
		private void InitDetector(CHANNEL_STRUCT [] channel_struct)
		{
             lock (m_lock)
             {
                 var parameters = new PARAM_STRUCT[1];
                 // The only parameter passed is the impedance caution threshold, cast to int, so
                 // any fractional part is dropped.
                 parameters[0].id = (int)PARAM_STRUCT.ENUM_PARAM.PARAM_KOS_IMP;
                 parameters[0].value = (int) SharedSettings.CommonUserSettings.ImpedanceCautionTreshold;

                 m_Detector = new RENTAVIA.CFM.Analyzers.Detector();
                 m_Detector.Open(ANTYPE.BPCDATA_DETECTOR, channel_struct, parameters);
             }
		}

		private void DestroyDetector()
		{
            log.Debug("Destroy BPC detector");
			lock(m_lock)
			{
				if(m_Detector!=null)
				{
					m_Detector.Close();
					m_Detector = null;
				}
			}
		}
		
		private bool DoDetect(Int64 timestamp, double [][] data, double [] impedance, out DETECTOR_EVENT [] detect)
		{
			lock(m_lock)
			{
                // detect is preset so the out value is never null; when the detector is not open
                // the method returns false and the caller skips it.
                detect = new DETECTOR_EVENT[1];
                if (m_Detector != null && m_Detector.IsOpen())
                {
                    return m_Detector.ProcessData(timestamp, data, impedance, out detect);
                }
			}
			return false;
		}
		
		private bool SendEvent(DETECTOR_EVENT detect)
		{
			lock(m_lock)
			{
				if(m_Detector!=null && m_Detector.IsOpen())
				{
					return m_Detector.ProcessEvent(detect);
				}
			}
			return false;
		}
		
		private RENTAVIA.CFM.Analyzers.IDetector m_Detector = null;
		
		#endregion
        // ReSharper disable once InconsistentNaming
        protected static readonly Logger log = LogManager.GetCurrentClassLogger();

    }
}
