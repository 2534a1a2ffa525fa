/*
 * Holds fixed values shared across the program: the 15-second CFM frame and 30-minute IBI window
 * lengths, helpers that snap a timestamp to those frames, two XML data path configurations, and
 * string identifiers for streams, alerts, storage addresses, performance counters and system
 * metrics. The time helpers mostly align the same way: they truncate the seconds of the given
 * DateTime down to a multiple of CFM_SLICE_LENGTH_SEC, drop anything below a second, and then step
 * back from that start. GetNextFrameStart is the exception and adds one slice without aligning.
 * The XML strings use the same physical and detector IDs as the constants below them, and their
 * LaplacianSet sections are what CfmLaplacianSet.SetConfiguration parses into weighted channel
 * sums.
 */
using System;

namespace CfmShared.Data
{
    /// <summary>
    /// Only static members, so nothing here holds per-instance state; the two lengths are static
    /// readonly fields read at run time, while the string IDs are const and so are copied into
    /// calling code when it is compiled.
    /// </summary>
    public static class CfmWellKnownData
    {
        /// <summary>
        /// CFM slice length in seconds - 15 sec
        /// </summary>
        public static readonly int CFM_SLICE_LENGTH_SEC = 15;
        /// <summary>
        /// IBI slice length in seconds - 30 min
        /// </summary>
        public static readonly int IBI_SLICE_LENGTH_SEC = 1800;

        /// <summary>
        /// Truncates the seconds to the start of the enclosing 15-second frame and pairs that start
        /// with a frame-long duration; for 10:20:47.300 the quotient 47 / 15 = 3 gives 3 * 15 = 45,
        /// so the interval starts at 10:20:45.000 and lasts 15 s. Because the new DateTime is built
        /// from its parts, milliseconds are dropped and the Kind becomes Unspecified.
        /// </summary>
        public static CfmTimeInterval GetAlignedTimeFrame(DateTime cfmStart)
        {
            // Integer division is what floors the seconds; alignment restarts at every minute, so
            // evenly spaced frames need a slice length that divides 60.
            var seconds = cfmStart.Second / CFM_SLICE_LENGTH_SEC * CFM_SLICE_LENGTH_SEC;
            return new CfmTimeInterval(new DateTime(cfmStart.Year, cfmStart.Month, cfmStart.Day, cfmStart.Hour, cfmStart.Minute, seconds), new TimeSpan(0, 0, CFM_SLICE_LENGTH_SEC));
        }

        /// <summary>
        /// Same alignment as GetAlignedTimeFrame but returns only the start; an input already on a
        /// boundary, such as 10:20:30.000, comes back unchanged.
        /// </summary>
        public static DateTime GetAlignedFrameStart(DateTime cfmStart)
        {
            var seconds = cfmStart.Second / CFM_SLICE_LENGTH_SEC * CFM_SLICE_LENGTH_SEC;
            return new DateTime(cfmStart.Year, cfmStart.Month, cfmStart.Day, cfmStart.Hour, cfmStart.Minute, seconds);
        }

        /// <summary>
        /// Start of the frame before the one containing cfmStart: 10:21:05 aligns to 10:21:00 and
        /// then steps back to 10:20:45, with Subtract borrowing across the minute, hour or day. A
        /// time inside the first frame after DateTime.MinValue makes Subtract throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static DateTime GetPreviousAlignedFrameStart(DateTime cfmStart)
        {
            TimeSpan frameInterval = new TimeSpan(0, 0, CFM_SLICE_LENGTH_SEC);
            var seconds = cfmStart.Second / CFM_SLICE_LENGTH_SEC * CFM_SLICE_LENGTH_SEC;
            var frameStart = new DateTime(cfmStart.Year, cfmStart.Month, cfmStart.Day, cfmStart.Hour, cfmStart.Minute, seconds);
            return frameStart.Subtract(frameInterval);
        }

        /// <summary>
        /// Unlike the other helpers this does not align: it adds exactly one slice to the given
        /// time, so an aligned input gives the next boundary (10:20:45 to 10:21:00) while an
        /// unaligned one such as 10:20:47.3 gives 10:21:02.3, keeping its milliseconds and Kind.
        /// </summary>
        public static DateTime GetNextFrameStart(DateTime cfmStart)
        {
            TimeSpan frameInterval = new TimeSpan(0, 0, CFM_SLICE_LENGTH_SEC);
            return cfmStart.Add(frameInterval);
        }

        /// <summary>
        /// Aligns to the 15-second CFM frame, not to a 30-minute boundary, then steps back
        /// IBI_SLICE_LENGTH_SEC seconds, giving the start of a 30-minute window that ends at the
        /// current frame start: 10:20:47 aligns to 10:20:45 and yields 09:50:45.
        /// </summary>
        public static DateTime GetIBIAlignedWindowStart(DateTime cfmStart)
        {
            TimeSpan ibiWindowInterval = new TimeSpan(0, 0, IBI_SLICE_LENGTH_SEC);
            var seconds = cfmStart.Second / CFM_SLICE_LENGTH_SEC * CFM_SLICE_LENGTH_SEC;
            var frameStart = new DateTime(cfmStart.Year, cfmStart.Month, cfmStart.Day, cfmStart.Hour, cfmStart.Minute, seconds);
            return frameStart.Subtract(ibiWindowInterval);
        }
        /// <summary>
        /// Two complete data path documents; the first maps one EEG input (Eeg2) and two impedance
        /// inputs, the second three EEG and four impedance inputs. In each, SiteMatrix renames
        /// physical streams to logical ones, LaplacianSet builds derived EEG channels as weighted
        /// sums of logical channels (weight -1.0 negates LogicalRightEeg to make RightEeg), and
        /// Processors name each unit with the channels and detector events it takes or produces.
        /// Weights use a dot because CfmLaplacianSet parses them with the invariant culture, and
        /// all names are matched as exact strings.
        /// </summary>
        public static readonly String [] DATAPATH_CONFIGURATIONS = new String[]
            {
                @"
            <DataPathConfiguration>
                <SamplingFrequency>
                   <Frequency value ='200'/>
                </SamplingFrequency>
                <SiteMatrix>
                    <Eeg>
                        <Channel source='Eeg2' destination='LogicalCrossEeg'/>
                    </Eeg>
                    <Impedance>
                        <Channel source='Impedance2' destination='LogicalImpedanceP4'/>
                        <Channel source='Impedance3' destination='LogicalImpedanceP3'/>
                    </Impedance>
                </SiteMatrix>
                <LaplacianSet>
                    <LaplacianChannel destinationId='CrossEeg'>
                        <SourceChannel sourceId='LogicalCrossEeg' weight='1.0'/>
                    </LaplacianChannel>
                </LaplacianSet>
                <Processors>
                    <CfmProcessingUnitCompoundImpedance>
                        <Channel destination='CrossImpedance'>
                            <SourceChannel source='LogicalImpedanceP4'/>
                            <SourceChannel source='LogicalImpedanceP3'/>
                        </Channel>
                    </CfmProcessingUnitCompoundImpedance>
                    <CfmProcessingUnitLiveImpedance>
                        <Channel source='LogicalImpedanceP4'/>
                        <Channel source='LogicalImpedanceP3'/>
                    </CfmProcessingUnitLiveImpedance>
                    <CfmProcessingUnitDetectorIBI>
                        <Channel source='CrossEeg'/>
                    </CfmProcessingUnitDetectorIBI>
                    <CfmProcessingUnitDetectorNSZ>
                        <Channel source='CrossEeg'/>
                    </CfmProcessingUnitDetectorNSZ>
                   <CfmProcessingUnitDetectorBPC>
                        <Channel source='CrossCfm'/>
                        <Event source='DetectorIBI'/>
                        <Event source='DetectorNSZ'/>
                        <Event source='DetectorHelper'/>
                    </CfmProcessingUnitDetectorBPC>
                    <CfmProcessingUnitCompoundBPC>
                        <Channel source='CrossCfm'/>
                        <Event source='DetectorBPC'/>
                    </CfmProcessingUnitCompoundBPC>
                     <CfmProcessingUnitCfmDataStream>
                        <Channel source='CrossEeg' destination='CrossCfm'/>
                    </CfmProcessingUnitCfmDataStream>
                    <CfmProcessingUnitCfmTimeline>
                        <Channel source='CrossCfm' destination='CrossCfmHistogram'/>
                    </CfmProcessingUnitCfmTimeline>
                    <CfmProcessingUnitImpedance>
                        <Channel source='CrossImpedance' destination='CrossImpedanceHistogram'/>
                    </CfmProcessingUnitImpedance>
                </Processors>
            </DataPathConfiguration>
            ",
		        @"
            <DataPathConfiguration>
                <SamplingFrequency>
                   <Frequency value='200'/>
                </SamplingFrequency>
                <SiteMatrix>
                    <Eeg>
                        <Channel source='Eeg1' destination='LogicalRightEeg'/>
                        <Channel source='Eeg2' destination='LogicalCrossEeg'/>
                        <Channel source='Eeg3' destination='LogicalLeftEeg'/>
                    </Eeg>
                    <Impedance>
                        <Channel source='Impedance1' destination='LogicalImpedanceC4'/>
                        <Channel source='Impedance2' destination='LogicalImpedanceP4'/>
                        <Channel source='Impedance3' destination='LogicalImpedanceP3'/>
                        <Channel source='Impedance4' destination='LogicalImpedanceC3'/>
                    </Impedance>
                </SiteMatrix>
                <LaplacianSet>
                    <LaplacianChannel destinationId='LeftEeg'>
                        <SourceChannel sourceId='LogicalLeftEeg' weight='1.0'/>
                    </LaplacianChannel>
                    <LaplacianChannel destinationId='CrossEeg'>
                        <SourceChannel sourceId='LogicalCrossEeg' weight='1.0'/>
                    </LaplacianChannel>
                    <LaplacianChannel destinationId='RightEeg'>
                        <SourceChannel sourceId='LogicalRightEeg' weight='-1.0'/>
                    </LaplacianChannel>
                </LaplacianSet>
                <Processors>
                    <CfmProcessingUnitCompoundImpedance>
                        <Channel destination='RightImpedance'>
                            <SourceChannel source='LogicalImpedanceC4'/>
                            <SourceChannel source='LogicalImpedanceP4'/>
                        </Channel>
                        <Channel destination='CrossImpedance'>
                            <SourceChannel source='LogicalImpedanceP4'/>
                            <SourceChannel source='LogicalImpedanceP3'/>
                        </Channel>
                        <Channel destination='LeftImpedance'>
                            <SourceChannel source='LogicalImpedanceP3'/>
                            <SourceChannel source='LogicalImpedanceC3'/>
                        </Channel>
                    </CfmProcessingUnitCompoundImpedance>
                    <CfmProcessingUnitLiveImpedance>
                        <Channel source='LogicalImpedanceC4'/>
                        <Channel source='LogicalImpedanceP4'/>
                        <Channel source='LogicalImpedanceP3'/>
                        <Channel source='LogicalImpedanceC3'/>
                    </CfmProcessingUnitLiveImpedance>
                    <CfmProcessingUnitDetectorIBI>
                        <Channel source='LeftEeg'/>
                        <Channel source='CrossEeg'/>
                        <Channel source='RightEeg'/>
                    </CfmProcessingUnitDetectorIBI>
                    <CfmProcessingUnitDetectorNSZ>
                        <Channel source='LeftEeg'/>
                        <Channel source='CrossEeg'/>
                        <Channel source='RightEeg'/>
                    </CfmProcessingUnitDetectorNSZ>
                    <CfmProcessingUnitDetectorBPC>
                        <Channel source='LeftCfm'/>
                        <Channel source='CrossCfm'/>
                        <Channel source='RightCfm'/>
                        <Event source='DetectorIBI'/>
                        <Event source='DetectorNSZ'/>
                        <Event source='DetectorHelper'/>
                    </CfmProcessingUnitDetectorBPC>
                    <CfmProcessingUnitCompoundBPC>
                        <Channel source='LeftCfm'/>
                        <Channel source='CrossCfm'/>
                        <Channel source='RightCfm'/>
                        <Event source='DetectorBPC'/>
                    </CfmProcessingUnitCompoundBPC>
                    <CfmProcessingUnitCfmDataStream>
                        <Channel source='LeftEeg' destination='LeftCfm'/>
                        <Channel source='CrossEeg' destination='CrossCfm'/>
                        <Channel source='RightEeg' destination='RightCfm'/>
                    </CfmProcessingUnitCfmDataStream>
                    <CfmProcessingUnitCfmTimeline>
                        <Channel source='LeftCfm' destination='LeftCfmHistogram'/>
                        <Channel source='CrossCfm' destination='CrossCfmHistogram'/>
                        <Channel source='RightCfm' destination='RightCfmHistogram'/>
                    </CfmProcessingUnitCfmTimeline>
                    <CfmProcessingUnitImpedance>
                        <Channel source='LeftImpedance' destination='LeftImpedanceHistogram'/>
                        <Channel source='CrossImpedance' destination='CrossImpedanceHistogram'/>
                        <Channel source='RightImpedance' destination='RightImpedanceHistogram'/>
                    </CfmProcessingUnitImpedance>
                </Processors>
            </DataPathConfiguration>
            "
            };
        /// <summary>
        /// Directory names, each with an underscore-prefixed alternative below.
        /// </summary>
        public const String USBARCHIVEDIRECTORY = "CfmArchive";
        public const String USBEXPORTIMPORTDIRECTORY = "CfmShare";

        public const string USBARCHIVEDIRECTORY_ALT = "_CfmArchive";
        public const String USBEXPORTIMPORTDIRECTORY_ALT = "_CfmShare";

        #region StreamIDs
        /// <summary>
        /// Physical input stream IDs; these equal the source values that the SiteMatrix entries in
        /// DATAPATH_CONFIGURATIONS map to logical channels, so renaming one here needs the same
        /// change in the XML.
        /// </summary>
        public const String PHYSICAL_STREAM_ID_EEG_CHANNEL_1 = "Eeg1";
        public const String PHYSICAL_STREAM_ID_EEG_CHANNEL_2 = "Eeg2";
        public const String PHYSICAL_STREAM_ID_EEG_CHANNEL_3 = "Eeg3";
        public const String PHYSICAL_STREAM_ID_IMPEDANCE_CHANNEL_1 = "Impedance1";
        public const String PHYSICAL_STREAM_ID_IMPEDANCE_CHANNEL_2 = "Impedance2";
        public const String PHYSICAL_STREAM_ID_IMPEDANCE_CHANNEL_3 = "Impedance3";
        public const String PHYSICAL_STREAM_ID_IMPEDANCE_CHANNEL_4 = "Impedance4";

        /// <summary>
        /// Electrode labels of the international 10-20 EEG placement system, kept with the
        /// capitalization used there, such as Fp1, Fz and Cz.
        /// </summary>
        public const string STREAM_ID_EEG_FP1 = "Fp1";
public const string STREAM_ID_EEG_FP2 = "Fp2";
        public const string STREAM_ID_EEG_F7  = "F7"; 
public const string STREAM_ID_EEG_F3  = "F3"; 
public const string STREAM_ID_EEG_FZ  = "Fz"; 
public const string STREAM_ID_EEG_F4  = "F4"; 
public const string STREAM_ID_EEG_F8  = "F8"; 
        public const string STREAM_ID_EEG_A1  = "A1"; 
public const string STREAM_ID_EEG_T3  = "T3"; 
        public const string STREAM_ID_EEG_C3  = "C3"; 
public const string STREAM_ID_EEG_CZ  = "Cz"; 
public const string STREAM_ID_EEG_C4  = "C4"; 
        public const string STREAM_ID_EEG_T4  = "T4"; 
        public const string STREAM_ID_EEG_A2  = "A2"; 
        public const string STREAM_ID_EEG_T5  = "T5"; 
public const string STREAM_ID_EEG_P3  = "P3"; 
public const string STREAM_ID_EEG_PZ  = "Pz"; 
public const string STREAM_ID_EEG_P4  = "P4"; 
        public const string STREAM_ID_EEG_T6  = "T6"; 
        public const string STREAM_ID_EEG_O1  = "O1"; 
        public const string STREAM_ID_EEG_O2  = "O2"; 


        public const String STREAM_ID_CFMTIMELINE = "TimelineCfm";
        public const String STREAM_ID_IMPTIMELINE = "TimelineImpedance";

        
        public const String STREAM_ID_STUDYMARKERS = "StudyMarkers";
        public const string STREAM_ID_STUDYSNAPSHOTS = "StudySnapshots";

        public const string STREAM_ID_LIVEPEN = "LivePen";
        public const string STREAM_ID_LIVEIMPEDANCE = "LiveImpedance";

        /// <summary>
        /// The IBI, NSZ, HLP and BPC values equal the Event source names that
        /// CfmProcessingUnitDetectorBPC and CfmProcessingUnitCompoundBPC list in
        /// DATAPATH_CONFIGURATIONS, so the two must be kept in step.
        /// </summary>
        public const string STREAM_ID_DETECTOR_IBI = "DetectorIBI";
        public const string STREAM_ID_DETECTOR_NSZ = "DetectorNSZ";
        public const string STREAM_ID_DETECTOR_BPC = "DetectorBPC";
        public const string STREAM_ID_DETECTOR_HLP = "DetectorHelper";
        public const string STREAM_ID_COMPOUND_BPC = "CompoundBPC";

        public const String STREAM_ID_MANUAL_BPC = "Manual_BPC";
        public const String STREAM_ID_MANUAL_SEIZURE = "Manual_Seizure";

        public const String STREAM_ID_EXPORT_REGION = "ExportRegion";

        #endregion StreamIDs

        #region storage address formats
        /// <summary>
        /// Composite format strings for String.Format: the generic form takes the whole authority
        /// as {0}, host plus a port if needed, while the local form fixes localhost and takes only
        /// the port. Both use the net.tcp scheme and end with a slash, which keeps the last path
        /// segment when a relative path is resolved against them with Uri.
        /// </summary>
        public const String GENERIC_STORAGE_BASE_ADDRESS_FORMAT = "net.tcp://{0}/CfmStorageServer/";
		public const String LOCAL_STORAGE_BASE_ADDRESS_FORMAT = "net.tcp://localhost:{0}/CfmStorageServer/";
		#endregion

        #region Alert Codes
        public const string ALERT_ID_SIGNALQUALITY = "SignalQuality";
        public const string ALERT_ID_OPERATIONMODE = "OperationMode";
        public const string ALERT_ID_ARCHIVIST = "Archivist";
        public const string ALERT_ID_STORAGEQUOTA = "StorageQuota";
        public const string ALERT_ID_NEWBORNSEIZURE = "NewbornSeizure";
        public const string ALERT_ID_BPCTRANSITION = "BpcTransition";
        #endregion

        #region Monitoring

        public const string PERFORMANCE_CATEGORY_NAME = "Cfm";
        public const string PERFORMANCE_COUNTER_ID_RECORDINGTIME = "RecordingTime";
        public const string PERFORMANCE_COUNTER_ID_SAMPLES_GAPS = "SamplesGaps";
        public const string PERFORMANCE_COUNTER_ID_NO_SAMPLES = "NoSamples";
        public const string PERFORMANCE_COUNTER_ID_DISCONNECTS = "Disconnects";
        public const string PERFORMANCE_COUNTER_ID_SELFTEST = "SelfTest";

        /// <summary>
        /// Keys for system metric values, read back by exact string.
        /// </summary>
        public const String SYSTEM_METRICS_ID_SERIAL_NUMBER = "DABSerialNumber";
        public const String SYSTEM_METRICS_ID_CALIBRATION = "DABCalibration";
        public const String SYSTEM_METRICS_ID_HARDWARE_VERSION = "DABHardwareVersion";
        public const String SYSTEM_METRICS_ID_SOFTWARE_VERSION = "DABSoftwareVersion";
        public const String SYSTEM_METRICS_ID_MACHINE_IDENTITY = "OBMMachineIdentity";
        #endregion


        
    }
}
