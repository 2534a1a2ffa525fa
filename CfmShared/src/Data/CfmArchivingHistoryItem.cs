using System;
using System.Runtime.Serialization;

namespace CfmShared.Data {
    /// <summary>
    /// This is an archiving history item.
    /// Primarily used to store CFM archiving histoy object that has been exported 
    /// with the purpose of knowing what CFM archiving histoy item that
    /// has been exported to which patient at what time, whatever the export type,
    /// i.e it may be a new patient, new study, studies merge, new episode of study mgmt.
    /// </summary>
    [DataContract]
    public class CfmArchivingHistoryItem {
        /// <summary>
        /// Study GUID
        /// </summary>
        [DataMember(IsRequired = true)]
        public readonly Guid StudyGuid;

        /// <summary>
        /// Composite GUID+DateTime.
        /// </summary>
        [DataMember(IsRequired = true)]
        public readonly CfmArchivingHistoryTimeStamp TimeStamp;

        /// <summary>
        /// Origin of the source.
        /// </summary>
        [DataMember(IsRequired = true)]
        public readonly ECfmStudyOrigin ItemOrigin;

        /// <summary>
        /// Constructor.
        /// </summary>
        public CfmArchivingHistoryItem(Guid studyGuid, ECfmStudyOrigin itemOrigin, DateTime time)
        {
            this.StudyGuid = studyGuid;
            this.ItemOrigin = itemOrigin;
            // This overload always creates a new data version GUID, so two items built from the
            // same time get different timestamps.
            this.TimeStamp = new CfmArchivingHistoryTimeStamp(time);
        }


        /// <summary>
        /// Constructor.
        /// </summary>
        public CfmArchivingHistoryItem(Guid studyGuid, ECfmStudyOrigin itemOrigin, CfmArchivingHistoryTimeStamp timeStamp)
        {
            this.StudyGuid = studyGuid;
            this.ItemOrigin = itemOrigin;
            this.TimeStamp = timeStamp;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public CfmArchivingHistoryItem(Guid studyGuid, ECfmStudyOrigin itemOrigin, DateTime time, Guid timestampGuid)
            : this(studyGuid, itemOrigin, new CfmArchivingHistoryTimeStamp(timestampGuid, time)) {
        }
     };

    /// <summary>
    /// Composite GUID+DateTime identifying a data version.
    /// </summary>
    [DataContract]
    public class CfmArchivingHistoryTimeStamp {
        [DataMember(IsRequired = true)]
        public readonly Guid DataVersionGuid;

        [DataMember(IsRequired = true)]
        public readonly DateTime DataVersionDateTime;

        /// <summary>
        /// Constructor, generates a new GUID.
        /// </summary>
        public CfmArchivingHistoryTimeStamp(DateTime dataVersionDateTime)
        {
            // A fresh GUID is made for each call, so equal times still give distinct versions.
            this.DataVersionGuid = Guid.NewGuid();
            this.DataVersionDateTime = dataVersionDateTime;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public CfmArchivingHistoryTimeStamp(Guid originalGuid, DateTime dataVersionDateTime)
        {
            this.DataVersionGuid = originalGuid;
            this.DataVersionDateTime = dataVersionDateTime;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public CfmArchivingHistoryTimeStamp(CfmArchivingHistoryTimeStamp original)
        {
            // Copies the fields; the original must not be null.
            this.DataVersionGuid = original.DataVersionGuid;
            this.DataVersionDateTime = original.DataVersionDateTime;
        }
    };
}
