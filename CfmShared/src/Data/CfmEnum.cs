/*
 * Declares the program's shared value sets for alerts, archiving, compression, locations, scoring
 * events, streams and studies; there is no logic, and in each [Flags] set every nonzero member is
 * a single bit.
 */
namespace CfmShared.Data
{
    using System;

    public enum ECfmAlertCategory : int { OperationMode, Acquisition, Clinical, SystemStatus }
    public enum ECfmAlertDisposition : int { Active, Snoozed, Dismissed }
    public enum ECfmAlertLevel : int { Unknown, Information, Caution, Warning }
    public enum ECfmArchivistAlertReason : int { NoAlert, SourceError, DestinationError, DestinationMediumNotReady, ArchivingError, InsufficientDestinationSpace }
    /// <summary>
    /// The failure marker is pinned to 255, the top of the byte range, apart from the sequential
    /// values 0 and 1.
    /// </summary>
    public enum ECfmDataCompressionAlgorithm : byte { NoCompression, DotNetGZip, PreferedCompressionFailed = 255 }    
    public enum ECfmEegScalingMode : int { Amplitude, MicroVoltsPerMillimeter }
    public enum ECfmEventSource : int { Bedside, Viewer }
    /// <summary>
    /// Each value equals the byte width it names, so casting to int yields the size, e.g. FourBytes
    /// gives 4.
    /// </summary>
    public enum ECfmIntegerTypeSize : int { TwoBytes = 2, FourBytes = 4, EightBytes = 8 }
    public enum ECfmLocationMediumState : int { Absent, Loading, Present }
    /// <summary>
    /// Ready, CanRead and CanWrite combine to 7; NotReady is 0, so it means no bits set, and
    /// HasFlag(NotReady) is always true.
    /// </summary>
    [Flags] public enum ECfmLocationState : int { NotReady = 0, Ready = 1, CanRead = 1 << 1, CanWrite = 1 << 2 }
    public enum ECfmOperationModeSubstage : int { Irrelevant, Initialization, Review }
    public enum ECfmReportFileType : int { CSV, EDF, XML }
    public enum ECfmScoringEventType : int
    {
        // Manual user events start from 0 to 999
        None,
        Manual_ContinuousNormalVoltage,
        Manual_Discontinuous,
        Manual_BurstSuppression,
        Manual_ContinuousLowVoltage,
        Manual_Isoelectric,
        Manual_Artifact,
        Manual_Seizure,
        /// <summary>
        /// Jumps to 100, leaving 8 to 99 unused within the manual range.
        /// </summary>
        Manual_ExportRegion = 100,

        // Automatic system events start from 1000
        Automatic_ContinuousNormalVoltage = 1000,
        /// <summary>
        /// Continues at 1001; automatic types through Artifact sit exactly 999 above their manual
        /// twins, but Automatic_Seizure (1007) is 1000 above Manual_Seizure (7).
        /// </summary>
        Automatic_Discontinuous,
        Automatic_BurstSuppression,
        Automatic_ContinuousLowVoltage,
        Automatic_Isoelectric,
        Automatic_Artifact,
        Automatic_Unscorable,
        Automatic_Seizure,
        Automatic_IBI,
        Automatic_Helper,
    }
    public enum ECfmSnapshotImageName : int { title, information, deidentifiedInformation, cfm, impedance, eeg, ibi, marker }
    public enum ECfmStreamComplexity : int { Atomic, Complex }
    public enum ECfmStreamNature : int { Discrete, Continous }
    public enum ECfmStreamUpdatePolicy : int { Replace, Merge }
    public enum ECfmStudyAccessLevel : int { NoConnections, Export, Clinical, Writer, Archiver }
    [Flags] public enum ECfmStudyDataSubscriptionType : byte { None = 0, StreamingData = 1, WriterBufferCommited = 1 << 1 }
    public enum ECfmStudyFlagArchive : byte { New, Queued, Processing, Archived, Dirty }
    public enum ECfmStudyFlagLifetime : byte { Active, Trashed }
    public enum ECfmStudyOrigin : int { Unknown, Original, CopyDestination, ArchivingDestination }
    /// <summary>
    /// Connection kinds are independent bits 1, 2, 4 and 8, so export plus writer is stored as 5.
    /// </summary>
    [Flags] public enum ECfmTransientStudyConnectionState : byte { NoConnections = 0, ExportConnected = 1, ReviewConnected = 1 << 1, WriterConnected = 1 << 2, ArchiverConnected = 1 << 3 }
    public enum ECfmUnitsOfMeasure : int { ComplexData, NotDefined, Percents, Volts, Amperes, DegreesCelsius, Ohms }
    public enum GENDER : int { Unknown, Male, Female }
}
