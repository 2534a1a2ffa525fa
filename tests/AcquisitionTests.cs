/*
 * Tests acquisition in two ways. The server tests run against a fixture that hosts a headbox
 * implementation. Each test connects its own ICfmStudy session with a RecordingCallback, opens the
 * headbox, samples or uploads, and then closes the headbox before the study so the next session
 * can take it. The in-process tests build the server's chain from a FrameSource through
 * CfmPhysiologyAdaptor, CfmLaplacianPreprocessor and optionally CfmProcessorServerSide, then feed
 * it frames made by DeviceFrame. Reads of the recorded callbacks lock callback.Received because
 * WaitUntil polls them while server callbacks may still be arriving.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using CfmServer;
using CfmServer.Signal;
using CfmShared.Data;
using CfmShared.Exceptions;
using CfmShared.Headbox;
using CfmShared.Processor;
using CfmShared.Streams;
using Xunit;

namespace CfmTests
{
    /// <summary>
    /// A server as Main starts it, hosting one location whose logicalHeadboxImplementation names
    /// the headbox stand-in CfmLogicalHeadboxHWCfm30.dll.
    /// </summary>
    public class HeadboxServerFixture : ServerFixture
    {
        /// <summary>
        /// Port 27301 keeps this server apart from the ServerLocationTests fixtures on 27201, +50
        /// and +51. The false argument is the readonly flag, so this location is writable.
        /// </summary>
        public HeadboxServerFixture() : base(27301, false, "CfmLogicalHeadboxHWCfm30.dll", CfmShared.SharedSettings.ECfmLocationType.LocalHardDrive)
        {
        }
    }

    /// <summary>
    /// Acquisition: the headbox through the server's data path into a stored, processed study; then
    /// the data path's rules on frames of the test's own.
    /// </summary>
    [Collection("CfmShared machine-wide files")]
    public class AcquisitionTests : IClassFixture<HeadboxServerFixture>
    {
        /// <summary>
        /// One fixture serves every test in the class, so each test must release the headbox and
        /// close its study before it ends.
        /// </summary>
        private readonly HeadboxServerFixture server;

        public AcquisitionTests(HeadboxServerFixture server)
        {
            this.server = server;
        }

        /// <summary>
        /// Connects a new session that reports to the given callback and creates an original study
        /// on it. The caller owns the session and must close it.
        /// </summary>
        private ICfmStudy NewStudy(RecordingCallback callback)
        {
            ICfmStudy study = server.Connect<ICfmStudy>(callback);
            study.CreateStudy(new CfmStudyInfo(ECfmStudyOrigin.Original));
            return study;
        }

        [Fact]
        public void SamplingStoresTheCfmTimelineThatIsReadBack()
        {
            var callback = new RecordingCallback();
            ICfmStudy study = NewStudy(callback);
            Assert.True(study.IsHeadboxConfigured());
            Assert.True(study.OpenHeadbox());

            // Configuration byte 1 is passed with its own DATAPATH_CONFIGURATIONS entry, the same
            // pairing FrameSource.Start uses.
            study.StartSampling(1, CfmWellKnownData.DATAPATH_CONFIGURATIONS[1]);
            // Only frames carrying CrossEeg are counted, which are the montage's output, so other
            // callback payloads are ignored.
            Func<List<CfmDataFrame>> eegFrames = () =>
            {
                lock (callback.Received)
                    return callback.Payloads.OfType<CfmDataFrame>().Where(f => f["CrossEeg"] != null).ToList();
            };
            // Two montage frames show that sampling is under way before the signal quality alert
            // is read.
            ServerFixture.WaitUntil(() => eegFrames().Count >= 2);
            // Exactly one signal quality alert must exist, and it must be at Information.
            Assert.Equal(ECfmAlertLevel.Information, study.GetAlerts().OfType<CfmAlertItemSignalQuality>().Single().AlertLevel);
            study.StopSampling();
            // The stop is reported by an asynchronous callback, so the test waits for it before
            // counting events or reading storage.
            ServerFixture.WaitUntil(() => callback.Count("SamplingStopped") == 1);

            Assert.Equal(1, callback.Count("SamplingStarted"));
            // The last BuffersCommited payload lists the streams written, and it must include the
            // timeline.
            Assert.Contains("TimelineCfm", callback.Last<string[]>("BuffersCommited"));
            DateTime first = eegFrames()[0].FrameTime;
            // The window opens 30 s before the first frame, so it covers a slice start that
            // alignment moves earlier. The 2 minutes cover the rest of this short recording.
            CfmDataFrame[] stored = study.GetStudyDataForTimeFrame("TimelineCfm", new CfmTimeInterval(first.AddSeconds(-30), TimeSpan.FromMinutes(2)));
            CfmTimelineSlice[] slices = stored.SelectMany(frame => (CfmStreamCfmTimeline)frame["TimelineCfm"]).ToArray();
            Assert.NotEmpty(slices);
            // The stored timeline starts at the aligned start of the first frame, not at the
            // frame's own time.
            Assert.Equal(CfmWellKnownData.GetAlignedFrameStart(first), slices[0].TimeFrame.Start);
            Assert.All(slices, slice => Assert.True(slice["CrossCfmHistogram"].NumberOfSamples > 0));
            Assert.All(slices, slice => Assert.False(slice["CrossCfmHistogram"].IsEmpty));
            // The headbox is closed before the study, which frees it for the next session in the
            // shared server.
            study.CloseHeadbox();
            study.CloseStudy();
        }

        [Fact]
        public void FirmwareUploadAndHeadboxCheckEventsReachTheClient()
        {
            var callback = new RecordingCallback();
            ICfmStudy study = NewStudy(callback);
            Assert.True(study.OpenHeadbox());

            // The firmware is reported as current, but the upload is still run to check its
            // progress events.
            Assert.False(study.IsFirmwareUpdateRequired());
            study.UploadFirmware();
            study.HeadboxCheck();

            // The upload ends when all its bytes are read.
            ServerFixture.WaitUntil(() =>
            {
                lock (callback.Received)
                    return callback.Payloads.OfType<int[]>().Any(upload => upload[1] == upload[0]) && callback.Count("HeadboxCheckEvent") == 1;
            });
            // The last HeadboxCheckEvent payload must be two trues.
            Assert.Equal(new[] { true, true }, callback.Last<bool[]>("HeadboxCheckEvent"));
            study.CloseHeadbox();
            study.CloseStudy();
        }

        [Fact]
        public void ASecondSessionIsRefusedTheHeadbox()
        {
            ICfmStudy holder = NewStudy(new RecordingCallback());
            Assert.True(holder.OpenHeadbox());
            ICfmStudy other = NewStudy(new RecordingCallback());
            ((IContextChannel)other).OperationTimeout = TimeSpan.FromSeconds(3);

            // Mono's duplex client drops a fault it cannot read and the call times out instead.
            Exception refused = Record.Exception(() => other.OpenHeadbox());
            // The message shows the actual exception when it is neither of the accepted outcomes.
            Assert.True(refused is FaultException<CfmExceptionSuccessiveAccessDenied> || refused is TimeoutException, refused?.ToString());

            holder.CloseHeadbox();
            ICfmStudy next = NewStudy(new RecordingCallback());
            // A new session gets the headbox once the holder closes it, so the refusal lasts only
            // while another session holds it.
            Assert.True(next.OpenHeadbox());
            next.CloseHeadbox();
            holder.CloseStudy();
            next.CloseStudy();
        }

        /// <summary>
        /// Stands where the headbox stands: raises the start, the frames given and the stop.
        /// </summary>
        private class FrameSource : ICfmDataPathEvents
        {
            /// <summary>
            /// Start, Send and Stop invoke these events without a null check, so they must only be
            /// called after the chain built on this source has subscribed.
            /// </summary>
            public event EventHandler<CfmEventArgsSamplingStarted> SamplingDataStarted;
            public event EventHandler<CfmEventArgsDataFrame> SamplingDataArrived;
            public event EventHandler<CfmEventArgsSamplingStarted> UnexpectedStopSampling;
            public event EventHandler<EventArgs> SamplingDataStopped;

            public void Start(byte configuration)
            {
                // The configuration byte is raised with its matching DATAPATH_CONFIGURATIONS
                // entry, as the server does.
                SamplingDataStarted(this, new CfmEventArgsSamplingStarted(configuration, CfmWellKnownData.DATAPATH_CONFIGURATIONS[configuration]));
            }

            public void Send(CfmDataFrame frame)
            {
                SamplingDataArrived(this, new CfmEventArgsDataFrame(frame));
            }

            public void Stop()
            {
                SamplingDataStopped(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A 1-s device frame: every Eeg source at the given volts, every Impedance source at the
        /// given ohms (by source name, or the default).
        /// </summary>
        private static CfmDataFrame DeviceFrame(DateTime time, double volts, double ohms, string highSource = null, double highOhms = 0)
        {
            // Each frame holds 200 samples per Eeg source and 100 per Impedance source. Eeg
            // channel n is filled with volts × n; for volts 1e-5, Eeg1 is 1e-5, Eeg2 is 2e-5 and
            // Eeg3 is 3e-5.
            var frame = new CfmDataFrame(time);
            for (int channel = 1; channel <= 3; channel++)
                frame.AddStreamBuffer(new CfmStreamEeg("Eeg" + channel, Enumerable.Repeat(volts * channel, 200).ToArray()));
            for (int channel = 1; channel <= 4; channel++)
            {
                string source = "Impedance" + channel;
                // Only the source named highSource gets highOhms. With highSource null, every
                // impedance source gets ohms.
                frame.AddStreamBuffer(new CfmStreamImpedance(source, Enumerable.Repeat(source == highSource ? highOhms : ohms, 100).ToArray()));
            }
            return frame;
        }

        [Fact]
        public void TheSiteMatrixRenamesTheSourcesAndTheMontageIsAddedToTheFrame()
        {
            var source = new FrameSource();
            // The adaptor wraps the source and the preprocessor wraps the adaptor, so the
            // subscription below sees frames after both have run.
            var montage = new CfmLaplacianPreprocessor(new CfmPhysiologyAdaptor(source));
            var arrived = new List<CfmDataFrame>();
            montage.SamplingDataArrived += (sender, e) => arrived.Add(e.EventPayload);

            // The map for configuration 1 must be set by a start before any frame is sent.
            source.Start(1);
            CfmDataFrame frame = DeviceFrame(new DateTime(2020, 1, 1, 10, 0, 0), 1e-5, 1000);
            // Spare has no entry in the map, and the assertion below expects it to pass through
            // under its own name.
            frame.AddStreamBuffer(new CfmStreamEeg("Spare", new double[200]));
            source.Send(frame);

            CfmDataFrame result = arrived.Single();
            // Under configuration 1, none of the device names remain. The Eeg sources become Left,
            // Right and Cross, the impedances become C3, C4, P3 and P4, Logical copies are added,
            // and the unmapped Spare is kept.
            Assert.Equal(new[] { "CrossEeg", "LeftEeg", "LogicalCrossEeg", "LogicalImpedanceC3", "LogicalImpedanceC4", "LogicalImpedanceP3", "LogicalImpedanceP4", "LogicalLeftEeg", "LogicalRightEeg", "RightEeg", "Spare" },
                result.Content.OrderBy(id => id));
            // Values are compared to 12 decimal places because they are derived in floating point.
            Assert.Equal(3e-5, ((CfmStreamEeg)result["LeftEeg"])[0], 12);
            Assert.Equal(-1e-5, ((CfmStreamEeg)result["RightEeg"])[0], 12);
            Assert.IsType<CfmStreamEeg>(result["CrossEeg"]);

            // A new start replaces the map and the montage: Eeg1 and Eeg3 pass unnamed.
            source.Start(0);
            source.Send(DeviceFrame(new DateTime(2020, 1, 1, 10, 0, 1), 1e-5, 1000));
            // Under configuration 0, Eeg2, Impedance2 and Impedance3 are gone. Only the P3 and P4
            // logical impedances and the CrossEeg montage are added.
            Assert.Equal(new[] { "CrossEeg", "Eeg1", "Eeg3", "Impedance1", "Impedance4", "LogicalCrossEeg", "LogicalImpedanceP3", "LogicalImpedanceP4" },
                arrived.Last().Content.OrderBy(id => id));
        }

        /// <summary>
        /// The server's chain from the device's frames to what the study writer gets.
        /// </summary>
        private static List<CfmDataFrame> Process(byte configuration, IEnumerable<CfmDataFrame> frames)
        {
            // Builds the same chain as the montage test with the server-side processor on top,
            // using the invariant culture. The start comes before the frames, and the stop comes
            // after them so the processor can flush what it holds. The result is every output
            // frame in arrival order.
            var source = new FrameSource();
            var processor = new CfmProcessorServerSide(new CfmLaplacianPreprocessor(new CfmPhysiologyAdaptor(source)), CultureInfo.InvariantCulture);
            var output = new List<CfmDataFrame>();
            processor.SamplingDataArrived += (sender, e) => output.Add(e.EventPayload);
            source.Start(configuration);
            foreach (CfmDataFrame frame in frames)
                source.Send(frame);
            source.Stop();
            return output;
        }

        [Fact]
        public void CfmSlicesAreAlignedTo15SecondsAndTheLastIsFlushedAtStop()
        {
            // Sixteen frames from 10:00:07.5 cover the time up to 10:00:23.5. With 15-s alignment,
            // they fall into slices starting at 10:00:00 and 10:00:15. The second slice is
            // incomplete and appears only because Stop flushes it.
            DateTime start = new DateTime(2020, 1, 1, 10, 0, 7, 500);
            List<CfmDataFrame> output = Process(0, Enumerable.Range(0, 16).Select(n => DeviceFrame(start.AddSeconds(n), 1e-5, 1000)));

            List<CfmTimelineSlice> slices = output.Where(f => f["TimelineCfm"] != null).SelectMany(f => (CfmStreamCfmTimeline)f["TimelineCfm"]).ToList();
            Assert.Equal(new[] { new DateTime(2020, 1, 1, 10, 0, 0), new DateTime(2020, 1, 1, 10, 0, 15) }, slices.Select(s => s.TimeFrame.Start));
            Assert.All(slices, s => Assert.Equal(TimeSpan.FromSeconds(15), s.TimeFrame.Period));
            // Only the first slice is marked as the first.
            Assert.Equal(new[] { true, false }, slices.Select(s => s.IsFirstSlice));
            // The start-of-recording marker goes with the first slice only.
            Assert.Equal(new DateTime(2020, 1, 1, 10, 0, 0), output.Single(f => f["StudyMarkers"] != null).FrameTime);
            // The impedance timeline frames use the same two aligned times as the CFM slices.
            Assert.Equal(new[] { new DateTime(2020, 1, 1, 10, 0, 0), new DateTime(2020, 1, 1, 10, 0, 15) },
                output.Where(f => f["TimelineImpedance"] != null).Select(f => f.FrameTime));
        }

        [Fact]
        public void SignalQualityFollowsTheWorstElectrodePairOfTheLivePen()
        {
            // The user settings' defaults.
            double caution = 25, warning = 30;
            int hysteresis = 2;
            // The alert is given the thresholds and hysteresis, and it is told about the start
            // before any frame so it knows configuration 1.
            var alert = new CfmAlertItemSignalQuality(caution, warning, hysteresis);
            alert.OnSamplingStarted(1, CfmWellKnownData.DATAPATH_CONFIGURATIONS[1]);
            DateTime start = new DateTime(2020, 1, 1, 10, 0, 0);

            // C3 alone goes bad: below caution, between the thresholds, above warning, then good.
            var ohms = new List<double> { caution - 1 };
            ohms.AddRange(Enumerable.Repeat((caution + warning) / 2, hysteresis + 1));
            ohms.AddRange(Enumerable.Repeat(warning + 1, hysteresis + 1));
            ohms.Add(0);
            var levels = new List<ECfmAlertLevel>();
            List<CfmDataFrame> output = Process(1, ohms.Select((value, n) => DeviceFrame(start.AddSeconds(n), 1e-5, 0, "Impedance4", value)));
            // Only frames with a LivePen stream are used, and only those stamped before the end of
            // the last input second.
            foreach (CfmDataFrame frame in output.Where(f => f["LivePen"] != null && f.FrameTime < start.AddSeconds(ohms.Count)))
            {
                alert.ProcessDataFrame(frame);
                // A level is recorded only when the live pen includes the impedance unit, giving
                // one entry for each input frame.
                if (((CfmStreamLivePen)frame["LivePen"]).Any(pen => pen.StreamId == "CfmProcessingUnitImpedance"))
                    levels.Add(alert.AlertLevel);
            }

            // Tracing the values: rising to Caution and to Warning each take hysteresis + 1 = 3
            // consecutive frames. The first two frames of each run keep the previous level. The
            // drop back to Information comes on the first good frame.
            var expected = new List<ECfmAlertLevel> { ECfmAlertLevel.Information };
            expected.AddRange(Enumerable.Repeat(ECfmAlertLevel.Information, hysteresis));
            expected.Add(ECfmAlertLevel.Caution);
            expected.AddRange(Enumerable.Repeat(ECfmAlertLevel.Caution, hysteresis));
            expected.Add(ECfmAlertLevel.Warning);
            expected.Add(ECfmAlertLevel.Information);
            Assert.Equal(expected, levels);
        }
    }
}
