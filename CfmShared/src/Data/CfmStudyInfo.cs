namespace CfmShared.Data
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Runtime.Serialization;

    /// <summary>
    ///     CFM study info
    /// </summary>
    [Serializable]
    [DataContract]
    public class CfmStudyInfo
    {
        #region fields

        /// <summary>
        ///     Serialized time zone of the machine that created this study
        /// </summary>
        [DataMember(IsRequired = true)]
        private string serializedCreationTimeZoneInfo;

        #endregion

        #region constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="CfmStudyInfo" /> class.
        /// </summary>
        /// <param name="guid">study guid</param>
        /// <param name="studyOrigin">origin of the study</param>
        /// <param name="currentVersion">version of the study</param>
        /// <param name="studyFlags">flags for the study</param>
        /// <param name="creationDateTimeUtc">creation date and time of the study</param>
        /// <param name="creationTimeZoneInfo">time zone of the machine that created this study</param>
        /// <param name="recordId">study record id</param>
        /// <param name="lastName">patient last name</param>
        /// <param name="firstName">patient first name</param>
        /// <param name="dateOfBirthUtc">patient date of birth</param>
        /// <param name="timeOfBirthUtc">patient time of birth</param>
        /// <param name="studyId">study id</param>
        /// <param name="weightBirth">weight at birth</param>
        /// <param name="weightCurrent">current weight</param>
        /// <param name="gestationalAge">gestational age</param>
        /// <param name="clinicianInitials">initials of the clinician who recorded the initials</param>
        /// <param name="comment">comment</param>
        /// <param name="gender">gender of the patient</param>
        /// <param name="ancestors">ancestors of the study</param>
        /// <param name="archives">archives of the study</param>
        /// <param name="approximateStudySizeBytes"> Approximate size of the cfm data in bytes</param>
        /// <param name="approximateTotalStudyPeriod"> Approximate total duration of the study</param>
        /// <param name="approximateStudyRecordingPeriod"> Approximate total recording period of the study</param>
        public CfmStudyInfo(
            Guid guid,
            ECfmStudyOrigin studyOrigin,
            CfmArchivingHistoryTimeStamp currentVersion,
            CfmStudyFlags studyFlags,
            DateTime creationDateTimeUtc,
            TimeZoneInfo creationTimeZoneInfo,
            string recordId,
            string lastName,
            string firstName,
            DateTime? dateOfBirthUtc,
            DateTime? timeOfBirthUtc,
            string studyId,
            string weightBirth,
            string weightCurrent,
            string gestationalAge,
            string clinicianInitials,
            string comment,
            string gender,
            CfmArchivingHistoryItem[] ancestors,
            CfmArchivingHistoryItem[] archives,
            long? approximateStudySizeBytes,
            TimeSpan? approximateTotalStudyPeriod,
            TimeSpan? approximateStudyRecordingPeriod)
        {
            Guid = guid;
            StudyOrigin = studyOrigin;
            CurrentVersion = currentVersion;
            // The flags are rebuilt from their two values rather than stored as passed, so the new
            // study does not share the caller's flags object.
            StudyFlags = new CfmStudyFlags(studyFlags.LifetimeFlag, studyFlags.ArchiveFlag);

            CreationDateTimeUtc = creationDateTimeUtc;
            // The time zone is kept as its serialized string, since that string is the data
            // member; creationTimeZoneInfo must not be null or this throws.
            serializedCreationTimeZoneInfo = creationTimeZoneInfo.ToSerializedString();

            RecordId = recordId;
            LastName = lastName;
            FirstName = firstName;
            DateOfBirthUtc = dateOfBirthUtc;
            TimeOfBirthUtc = timeOfBirthUtc;

            StudyId = studyId;
            WeightBirth = weightBirth;
            WeightCurrent = weightCurrent;
            GestationalAge = gestationalAge;
            ClinicianInitials = clinicianInitials;
            Comment = comment;
            Gender = gender;

            Ancestors = ancestors;
            Archives = archives;

            ApproximateStudySizeBytes = approximateStudySizeBytes;
            ApproximateStudyRecordingPeriod = approximateStudyRecordingPeriod;
            ApproximateTotalStudyPeriod = approximateTotalStudyPeriod;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="CfmStudyInfo" /> class
        /// </summary>
        /// <param name="studyOrigin">origin of the study</param>
        [SuppressMessage(
           "StyleCop.CSharp.OrderingRules",
           "SA1201:Elements must appear in the correct order",
           Justification = "Optional arguments attributes are not supported")]
        public CfmStudyInfo(ECfmStudyOrigin studyOrigin)
            : this(
                Guid.NewGuid(),
                studyOrigin,
                new CfmArchivingHistoryTimeStamp(DateTime.UtcNow),
                new CfmStudyFlags(),
                DateTime.UtcNow,
                TimeZoneInfo.Local,
                string.Empty,
                string.Empty,
                string.Empty,
                null,
                null,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                null,
                null,
                0,
                TimeSpan.Zero,
                TimeSpan.Zero)
        {
        }

        #endregion

        #region properties

        #region Calculated properties

        /// <summary>
        ///     Gets creation time zone info
        /// </summary>
        public TimeZoneInfo CreationTimeZoneInfo
        {
            get
            {
                // A new TimeZoneInfo is parsed from the stored string on every read, so callers
                // should cache it if they read it often.
                return TimeZoneInfo.FromSerializedString(serializedCreationTimeZoneInfo);
            }
        }

        #endregion

        #region Non-user editable properties

        /// <summary>
        ///     Gets or sets the guid identifier of the study
        /// </summary>
        [DataMember(IsRequired = true)]
        public Guid Guid { get; private set; }

        /// <summary>
        ///     Gets or sets the origin of the study
        /// </summary>
        [DataMember(IsRequired = true)]
        public ECfmStudyOrigin StudyOrigin { get; private set; }

        /// <summary>
        ///     Gets or sets the current version of the study (last modified possibly)
        /// </summary>
        [DataMember(IsRequired = true)]
        public CfmArchivingHistoryTimeStamp CurrentVersion { get; private set; }

        /// <summary>
        ///     Gets or sets the ancestors of this study
        /// </summary>
        [DataMember(IsRequired = true)]
        public CfmArchivingHistoryItem[] Ancestors { get; private set; }

        /// <summary>
        ///     Gets or sets the references to archives where this study has been archived once
        /// </summary>
        [DataMember(IsRequired = true)]
        public CfmArchivingHistoryItem[] Archives { get; private set; }

        /// <summary>
        ///     Gets or sets flags which shows if this study has already been archived
        /// </summary>
        [DataMember(IsRequired = true)]
        public CfmStudyFlags StudyFlags { get; set; }

        /// <summary>
        ///     Gets creation date and time of the study
        /// </summary>
        [DataMember(IsRequired = true)]
        public DateTime CreationDateTimeUtc { get; private set; }

        #endregion

        #region Patient Info

        /// <summary>
        ///     Gets or sets the record id associated with the study
        /// </summary>
        [DataMember(IsRequired = true)]
        public string RecordId { get; set; }

        #endregion

        #region Study protocol info

        /// <summary>
        ///     Gets or sets StudyId
        /// </summary>
        [DataMember(IsRequired = true)]
        public string StudyId { get; set; }

        /// <summary>
        ///     Gets or sets WeightBirth
        /// </summary>
        [DataMember(IsRequired = true)]
        public string WeightBirth { get; set; }

        /// <summary>
        ///     Gets or sets WeightCurrent
        /// </summary>
        [DataMember(IsRequired = true)]
        public string WeightCurrent { get; set; }

        /// <summary>
        ///     Gets or sets GestationalAge
        /// </summary>
        [DataMember(IsRequired = true)]
        public string GestationalAge { get; set; }

        /// <summary>
        ///     Gets or sets the ClinicianInitials associated with the study
        /// </summary>
        [DataMember(IsRequired = true)]
        public string ClinicianInitials { get; set; }

        /// <summary>
        ///     Gets or sets the Comment associated with the study
        /// </summary>
        [DataMember(IsRequired = true)]
        public string Comment { get; set; }

        #endregion

        #region Staff info

        /// <summary>
        ///     Gets or sets the Gender associated with the study
        /// </summary>
        [DataMember(IsRequired = true)]
        public string Gender { get; set; }

        /// <summary>
        ///     Gets or sets Last name of the patient
        /// </summary>
        [DataMember(IsRequired = true)]
        public virtual string LastName { get; set; }

        /// <summary>
        ///     Gets or sets First name of the patient
        /// </summary>
        [DataMember(IsRequired = true)]
        public virtual string FirstName { get; set; }

        /// <summary>
        ///     Gets or sets date of birth of the patient
        /// </summary>
        [DataMember(IsRequired = true)]
        public virtual DateTime? DateOfBirthUtc { get; set; }

        /// <summary>
        ///     Gets or sets time of birth of the patient
        /// </summary>
        [DataMember(IsRequired = true)]
        public virtual DateTime? TimeOfBirthUtc { get; set; }

        /// <summary>
        ///     Gets or sets approximate total study size in bytes
        /// </summary>
        [DataMember(IsRequired = true)]
        public long? ApproximateStudySizeBytes { get; set; }

        /// <summary>
        ///     Gets or sets approximate total study period
        ///     The beginning time stamp of the the first data recording period to the last time stamp, includes recording gaps
        /// </summary>
        [DataMember(IsRequired = true)]
        public TimeSpan? ApproximateTotalStudyPeriod { get; set; }

        /// <summary>
        ///     Gets or sets the approximate study recording period
        /// </summary>
        [DataMember(IsRequired = true)]
        public TimeSpan? ApproximateStudyRecordingPeriod { get; set; }

        /// <summary>
        ///     Gets or sets the state of the transient study connection
        /// </summary>
        [DataMember(IsRequired = true)]
        public ECfmTransientStudyConnectionState StudyConnectionState { get; set; }
        #endregion

        #endregion

        #region methods

        /// <summary>
        ///     Copies study info to another study info and returns it
        /// </summary>
        /// <param name="copyGuid">copies the guid as well (for conversion purposes)</param>
        /// <param name="destinationOrigin">studyOrigin for the copy</param>
        /// <param name="deidentify">removes all patient identification information</param>
        /// <returns>copied study info</returns>
        public CfmStudyInfo Copy(bool copyGuid, ECfmStudyOrigin destinationOrigin, bool deidentify)
        {
            // The arrays Ancestors and Archives are passed by reference, so the copy shares them
            // with this study until AdjustVersioning or AddNewArchive replaces them with new
            // arrays.
            var result = new CfmStudyInfo(
                copyGuid ? Guid : Guid.NewGuid(),
                destinationOrigin,
                CurrentVersion,
                StudyFlags,
                CreationDateTimeUtc,
                CreationTimeZoneInfo,
                RecordId,
                LastName,
                FirstName,
                DateOfBirthUtc,
                TimeOfBirthUtc,
                StudyId,
                WeightBirth,
                WeightCurrent,
                GestationalAge,
                ClinicianInitials,
                Comment,
                Gender,
                Ancestors,
                Archives,
                ApproximateStudySizeBytes,
                ApproximateTotalStudyPeriod,
                ApproximateStudyRecordingPeriod)
            {
                StudyConnectionState = StudyConnectionState,
                ApproximateStudySizeBytes = ApproximateStudySizeBytes,
                ApproximateTotalStudyPeriod = ApproximateTotalStudyPeriod,
                ApproximateStudyRecordingPeriod = ApproximateStudyRecordingPeriod
            };

            // De-identification runs on the copy only; this study keeps its patient names and
            // record id.
            if (deidentify)
            {
                result.DeidentifyStudy();
            }

            return result;
        }

        /// <summary>
        ///     de-identifies the study. Removes patient identification data so study cannot be associated with a patient
        /// </summary>
        private void DeidentifyStudy()
        {
            // Each name and the record id are replaced by the same number of 'X' characters, so the length is kept.
            // For example, a last name of 5 letters becomes "XXXXX". A null name, first name or
            // record id throws here.
            LastName = new string('X', LastName.Length);
            FirstName = new string('X', FirstName.Length);
            RecordId = new string('X', RecordId.Length);
            DateOfBirthUtc = null;
            TimeOfBirthUtc = null;
        }

        /// <summary>
        ///     Sets date of birth from local time to utc
        /// </summary>
        /// <param name="dateOfBirth">DOB (date), converted to UTC</param>
        /// <param name="timeOfBirth">DOB (time) if UTC, date is used as fragment</param>
        public void SetDateTimeOfBirth(DateTime? dateOfBirth, DateTime? timeOfBirth)
        {
            // When both parts are given, the date parts come from dateOfBirth and the clock parts
            // from timeOfBirth, seconds included and milliseconds dropped. The result is taken as
            // local time and converted once, so both properties hold the same UTC instant.
            if (dateOfBirth.HasValue && timeOfBirth.HasValue)
            {
                var dob = new DateTime(
                    dateOfBirth.Value.Year,
                    dateOfBirth.Value.Month,
                    dateOfBirth.Value.Day,
                    timeOfBirth.Value.Hour,
                    timeOfBirth.Value.Minute,
                    timeOfBirth.Value.Second);
                // The new DateTime has Kind Unspecified, which ToUniversalTime treats as local
                // time.
                dob = dob.ToUniversalTime();
                DateOfBirthUtc = dob;
                TimeOfBirthUtc = dob;
            }
            else if (dateOfBirth.HasValue)
            {
                // A date given on its own is stored as it is, with no UTC conversion, so a bare
                // date does not move to another day.
                DateOfBirthUtc = dateOfBirth;
                TimeOfBirthUtc = null;
            }
            else if (timeOfBirth.HasValue)
            {
                DateOfBirthUtc = null;
                // A time given on its own is converted to UTC, and the date part of the value
                // moves with it.
                TimeOfBirthUtc = timeOfBirth.Value.ToUniversalTime();
            }
            else
            {
                DateOfBirthUtc = null;
                TimeOfBirthUtc = null;
            }
        }

        /// <summary>
        ///     Gets date of birth from UTC to Local time
        /// </summary>
        /// <param name="dateOfBirth">DOB (date), converted to Local machine time</param>
        /// <param name="timeOfBirth">DOB (time) if UTC, date is used as fragment</param>
        public void GetDateTimeOfBirthInLocalTime(out DateTime? dateOfBirth, out DateTime? timeOfBirth)
        {
            // This reverses SetDateTimeOfBirth. The stored UTC date and time are joined and
            // converted back to local time as one instant.
            if (DateOfBirthUtc != null && TimeOfBirthUtc != null)
            {
                var dob = new DateTime(
                    DateOfBirthUtc.Value.Year,
                    DateOfBirthUtc.Value.Month,
                    DateOfBirthUtc.Value.Day,
                    TimeOfBirthUtc.Value.Hour,
                    TimeOfBirthUtc.Value.Minute,
                    TimeOfBirthUtc.Value.Second);
                // The joined value has Kind Unspecified, which ToLocalTime treats as UTC, matching
                // how the value was stored.
                dob = dob.ToLocalTime();
                dateOfBirth = dob;
                timeOfBirth = dob;
            }
            else if (DateOfBirthUtc != null)
            {
                // A date stored on its own was never converted, so it is returned unchanged.
                dateOfBirth = DateOfBirthUtc;
                timeOfBirth = null;
            }
            else if (TimeOfBirthUtc != null)
            {
                dateOfBirth = null;
                timeOfBirth = TimeOfBirthUtc.Value.ToLocalTime();
            }
            else
            {
                dateOfBirth = null;
                timeOfBirth = null;
            }
        }

        /// <summary>
        ///     Format the dob for displaying in the UI using the given format
        /// </summary>
        /// <param name="dateFormat">format for date</param>
        /// <param name="timeFormat">format for time</param>
        /// <param name="dateTimeSeperator">seperator to put seperate the formatted date and time</param>
        /// <returns>formatted string containing the dob</returns>
        public string FormatDateTimeOfBirthForUI(string dateFormat, string timeFormat, string dateTimeSeperator)
        {
            // If any of the three format arguments is null or empty, the result is an empty string
            // rather than a partial one.
            if (string.IsNullOrEmpty(dateFormat) || string.IsNullOrEmpty(timeFormat) || string.IsNullOrEmpty(dateTimeSeperator))
            {
                return string.Empty;
            }
            string dobStr;

            // This uses the same join and local conversion as GetDateTimeOfBirthInLocalTime, so
            // the UI shows what the getter returns.
            if (DateOfBirthUtc != null && TimeOfBirthUtc != null)
            {
                var localDate = new DateTime(
                    DateOfBirthUtc.Value.Year,
                    DateOfBirthUtc.Value.Month,
                    DateOfBirthUtc.Value.Day,
                    TimeOfBirthUtc.Value.Hour,
                    TimeOfBirthUtc.Value.Minute,
                    TimeOfBirthUtc.Value.Second);
                localDate = localDate.ToLocalTime();

                dobStr = $"{localDate.ToString(dateFormat)}{dateTimeSeperator}{localDate.ToString(timeFormat)}";
            }
            else if (DateOfBirthUtc != null)
            {
                // A date on its own is formatted without conversion, in line with how
                // SetDateTimeOfBirth stores it.
                dobStr = DateOfBirthUtc.Value.ToString(dateFormat);
            }
            else if (TimeOfBirthUtc != null)
            {
                dobStr = TimeOfBirthUtc.Value.ToLocalTime().ToString(timeFormat);
            }
            else
            {
                dobStr = string.Empty;
            }

            return dobStr;
        }

        /// <summary>
        ///     Format the date of study creation time for displaying in the UI using the given format
        /// </summary>
        /// <param name="dateFormat">format for date</param>
        /// <param name="timeFormat">format for time</param>
        /// <param name="dateTimeSeperator">seperator to put seperate the formatted date and time</param>
        /// <returns>formatted string containing the study creation date and time</returns>
        public string FormatSessionDate(string dateFormat, string timeFormat, string dateTimeSeperator)
        {
            if (string.IsNullOrEmpty(dateFormat) || string.IsNullOrEmpty(timeFormat) || string.IsNullOrEmpty(dateTimeSeperator))
            {
                return string.Empty;
            }

            DateTime localDate = CreationDateTimeUtc.ToLocalTime();
            return $"{localDate.ToString(dateFormat)}{dateTimeSeperator}{localDate.ToString(timeFormat)}";
        }

        /// <summary>
        ///     Adjusts study creation time to service time
        /// </summary>
        public void AdjustStudyCreationTimeToServiceTime()
        {
            // Creation is reset to the current machine's clock and time zone, and a new version is
            // stamped so the change can be seen as newer.
            CreationDateTimeUtc = DateTime.UtcNow;
            serializedCreationTimeZoneInfo = TimeZoneInfo.Local.ToSerializedString();
            IncrementVersion();
        }

        /// <summary>
        ///     Adjusts the versioning and ancestor history of this study
        /// </summary>
        /// <param name="originalStudy">original study on which this study was based</param>
        public void AdjustVersioning(CfmStudyInfo originalStudy)
        {
            // Update the ancestor history with the original study
            if (originalStudy.Ancestors == null)
            {
                // If originalStudy.CurrentVersion is null, the entry is stamped with the current
                // time and no data version guid.
                if (originalStudy.CurrentVersion != null)
                {
                    Ancestors = new[]
                    {
                        new CfmArchivingHistoryItem(
                            originalStudy.Guid,
                            originalStudy.StudyOrigin,
                            originalStudy.CurrentVersion.DataVersionDateTime,
                            originalStudy.CurrentVersion.DataVersionGuid)
                    };
                }
                else
                {
                    Ancestors = new[]
                    {
                        new CfmArchivingHistoryItem(
                            originalStudy.Guid,
                            originalStudy.StudyOrigin,
                            DateTime.UtcNow)
                    };
                }
            }
            else
            {
                // A new array one longer is built and the original's history is copied in, so the
                // original's Ancestors array is never changed. The original itself is appended
                // last, so the order runs from oldest to newest. This branch reads CurrentVersion
                // without a null check.
                Ancestors = new CfmArchivingHistoryItem[originalStudy.Ancestors.Length + 1];
                originalStudy.Ancestors.CopyTo(Ancestors, 0);
                Ancestors[Ancestors.Length - 1] = new CfmArchivingHistoryItem(
                    originalStudy.Guid,
                    originalStudy.StudyOrigin,
                    originalStudy.CurrentVersion.DataVersionDateTime,
                    originalStudy.CurrentVersion.DataVersionGuid);
            }
            // A derived study starts with no archive record, because the archive copies belong to
            // the study it was derived from.
            Archives = null;
        }

        /// <summary>
        ///     Increments timestamp
        /// </summary>
        public void IncrementVersion()
        {
            // The version is a new timestamp at the current UTC time; LastModified reads it back.
            CurrentVersion = new CfmArchivingHistoryTimeStamp(DateTime.UtcNow);
        }

        /// <summary>
        ///     Gets last modified date
        /// </summary>
        public DateTime LastModified
        {
            get
            {
                // This throws if CurrentVersion is null.
                return CurrentVersion.DataVersionDateTime;
            }
        }

        /// <summary>
        ///     Adds new archive target to the archive list of the study
        /// </summary>
        /// <param name="destinationArchive">destination study for the archive process</param>
        public void AddNewArchive(CfmStudyInfo destinationArchive)
        {
            var newArchiveTarget = new CfmArchivingHistoryItem(
                destinationArchive.Guid,
                destinationArchive.StudyOrigin,
                destinationArchive.CurrentVersion.DataVersionDateTime,
                destinationArchive.CurrentVersion.DataVersionGuid);

            // A null Archives means the study has never been archived; the first archive creates a
            // one-item array.
            if (Archives == null)
            {
                Archives = new[] { newArchiveTarget };
                return;
            }

            // A new array is built and assigned instead of writing into the old one, so a copy
            // that shares the old array is not changed.
            var tempArchives = new CfmArchivingHistoryItem[Archives.Length + 1];
            Archives.CopyTo(tempArchives, 0);
            tempArchives[tempArchives.Length - 1] = newArchiveTarget;
            Archives = tempArchives;
        }

        #endregion

        #region extra properties

        /// <summary>
        ///     Gets or sets a tag data with the study
        /// </summary>
        public object Tag { get; set; }

        #endregion
    }
}
