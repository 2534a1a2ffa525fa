/*
 * Describes one configurable location as a set of read-write properties with no behavior of its
 * own; the location collection interface creates, stores and indexes items of this type.
 */
namespace CfmShared.LocationConfiguration
{
    #region Strict namespaces
    using CfmShared.SharedSettings;
    #endregion

    public interface ICfmLocationConfigurationElement
    {
        bool IsReadonly { get; set; }

        bool IsActive { get; set; }

        bool IsHosted { get; set; }

        bool IsRemovable { get; set; }

        string Name { get; set; }

        string Address { get; set; }

        int Port { get; set; }

        string RootPath { get; set; }

        string Description { get; set; }

        string ClientDescription { get; set; }

        bool ExposeMex { get; set; }

        bool IsArchiveDestination { get; set; }

        /// <summary>
        /// In this flags type, masking with TransientMask (16) is nonzero for USB (18) and
        /// NetworkShare (19) but zero for LocalHardDrive (1) and RemoteServer (4).
        /// </summary>
        ECfmLocationType LocationType { get; set; }

        bool AllowStudiesOverride { get; set; }

        int QuotaCautionThresholdMegabytes { get; set; }

        int QuotaWarningThresholdMegabytes { get; set; }

        string LogicalHeadboxImplementation { get; set; }
    }
}
