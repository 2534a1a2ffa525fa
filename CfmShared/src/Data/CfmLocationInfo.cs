namespace CfmShared.Data
{
    using System;
    using System.Runtime.Serialization;

    using CfmShared.LocationConfiguration;

    /// <summary>
    /// Location information. It has to be in sync with <see cref="ICfmLocationConfigurationElement"/> interface.
    /// </summary>
    [DataContract]
    public class CfmLocationInfo
    {
        /// <summary>
        /// Gets the version of this contract. Clients should reject contracts that have versions
        /// that they are not coded to support.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public int ContractVersion { get; private set; }

        /// <summary>
        /// Whether the data service should be considered "read-only."
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public bool IsReadonly { get; set; }

        /// <summary>
        /// Whether the data service is in "read-only" mode for medium-level studies.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public bool IsMediumReadonly { get; set; }

        /// <summary>
        /// Short description for the location.
        /// </summary>
        [DataMember(IsRequired = true)]
        public readonly string Description;

        /// <summary>
        /// Current number of active studies at the location.
        /// </summary>
        [DataMember(IsRequired = true)]
        public Int32? NumberOfActiveStudies { get; set; }

        /// <summary>
        /// Current number of trashed studies at the location.
        /// </summary>
        [DataMember(IsRequired = true)]
        public Int32? NumberOfTrashedStudies { get; set; }

        /// <summary>
        /// Server's local time when this contract is built.
        /// </summary>
        [DataMember(IsRequired = true)]
        public readonly DateTime ServerTimeLocal;

        /// <summary>
        /// Server's GMT time when this contract is built.
        /// </summary>
        [DataMember(IsRequired = true)]
        public readonly DateTime ServerTimeUtc;

        /// <summary>
        /// Server's time zone when this contract was built.
        /// </summary>
        [DataMember(IsRequired = true)]
        private String serializedServerTimeZoneInfo;

        /// <summary>
        /// The total space on the location in bytes.
        /// </summary>
        [DataMember(IsRequired = true)]
        public Nullable<Int64> TotalLocationSpaceBytes { get; set; }

        /// <summary>
        /// The total space on the location that's available in bytes.
        /// </summary>
        [DataMember(IsRequired = true)]
        public Nullable<Int64> TotalLocationAvailableSpaceBytes { get; set; }

        /// <summary>
        /// The total space used by active studies at the location, in bytes.
        /// </summary>
        [DataMember(IsRequired = true)]
        public Nullable<Int64> TotalActiveStudiesSpaceBytes { get; set; }

        /// <summary>
        /// The total space used by trashed studies at the location, in bytes.
        /// </summary>
        [DataMember(IsRequired = true)]
        public Nullable<Int64> TotalTrashedStudiesSpaceBytes { get; set; }

        /// <summary>
        /// The server's time zone at the time this contract was built.
        /// </summary>
        public TimeZoneInfo ServerTimeZoneInfo
        {
            // A new TimeZoneInfo is parsed on every read; a missing serialized string makes this
            // throw.
            get { return TimeZoneInfo.FromSerializedString(serializedServerTimeZoneInfo); }
        }

        /// <summary>
        /// The times and time zone are captured at construction, so they describe the moment this
        /// contract was built, not when it is read.
        /// </summary>
        public CfmLocationInfo(string description)
        {
            ContractVersion = 1;
            this.Description = description;
            ServerTimeLocal = DateTime.Now;
            ServerTimeUtc = DateTime.UtcNow;
            serializedServerTimeZoneInfo = TimeZoneInfo.Local.ToSerializedString();
        }

        /// <summary>
        /// Copies only IsReadonly and Description; study counts and space totals stay null until
        /// they are set.
        /// </summary>
        public CfmLocationInfo(ICfmLocationConfigurationElement original)
        {
            ContractVersion = 1;
            IsReadonly = original.IsReadonly;
            Description = original.Description;
            ServerTimeLocal = DateTime.Now;
            ServerTimeUtc = DateTime.UtcNow;
            serializedServerTimeZoneInfo = TimeZoneInfo.Local.ToSerializedString();
        }

        /// <summary>
        /// Copy constructor that keeps the original's timestamps and zone instead of taking new
        /// ones.
        /// </summary>
        public CfmLocationInfo(CfmLocationInfo original)
        {
            ContractVersion = original.ContractVersion;
            IsReadonly = original.IsReadonly;
            IsMediumReadonly = original.IsMediumReadonly;
            Description = original.Description;
            NumberOfActiveStudies = original.NumberOfActiveStudies;
            NumberOfTrashedStudies = original.NumberOfTrashedStudies;
            ServerTimeLocal = original.ServerTimeLocal;
            ServerTimeUtc = original.ServerTimeUtc;
            serializedServerTimeZoneInfo = original.serializedServerTimeZoneInfo;
            TotalActiveStudiesSpaceBytes = original.TotalActiveStudiesSpaceBytes;
            TotalLocationSpaceBytes = original.TotalLocationSpaceBytes;
            TotalTrashedStudiesSpaceBytes = original.TotalTrashedStudiesSpaceBytes;
            TotalLocationAvailableSpaceBytes = original.TotalLocationAvailableSpaceBytes;
        }
    }
}
