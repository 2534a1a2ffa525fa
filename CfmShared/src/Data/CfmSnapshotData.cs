using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.Serialization;

namespace CfmShared.Data
{
    /// <summary>
    /// Provides a data structure that holds a snapshot of a Cfm graph that can be used for printing.
    /// </summary>
    [DataContract, System.Serializable]
    public class CfmSnapshotData
    {
        #region Fields

        /// <summary>
        /// The images cross serialization only through this private member, as PNG bytes per key.
        /// SnapshotImages carries no DataMember, and a Bitmap is not a data contract type.
        /// </summary>
        [DataMember]
        private Dictionary<ECfmSnapshotImageName, byte[]> serializedImages
        {
            get
            {
                // A null or empty image dictionary is written as null. On reading, the setter
                // turns that null back into an empty dictionary.
                if (snapshotImages == null || snapshotImages.Count == 0)
                    return null;

                Dictionary<ECfmSnapshotImageName, byte[]> serialValue = new Dictionary<ECfmSnapshotImageName, byte[]>();

                foreach (ECfmSnapshotImageName key in snapshotImages.Keys)
                {
                    // Null entries are kept as null so that the set of keys survives a round trip.
                    if (snapshotImages[key] != null)
                    {
                        using (MemoryStream stream = new MemoryStream())
                        {
                            // PNG is lossless, so the pixels come back unchanged after
                            // deserialization.
                            snapshotImages[key].Save(stream, ImageFormat.Png);
                            serialValue.Add(key, stream.ToArray());
                        }
                    }
                    else
                        serialValue.Add(key, null);
                }

                return serialValue;
            }
            set
            {
                // During deserialization field initializers do not run, so the dictionary can be
                // null here. Existing entries are dropped, not disposed.
                if (snapshotImages == null)
                    snapshotImages = new Dictionary<ECfmSnapshotImageName, Bitmap>();
                else
                    snapshotImages.Clear();

                if (value == null)
                    return;

                foreach (ECfmSnapshotImageName key in value.Keys)
                {
                    if (value[key] != null)
                    {
                        // A Bitmap built on a stream needs that stream for its whole lifetime.
                        // Copying it into a new Bitmap lets both the stream and the temporary
                        // bitmap be disposed here.
                        using (MemoryStream stream = new MemoryStream(value[key]))
                        using (Bitmap loaded = new Bitmap(stream))
                        {
                            snapshotImages.Add(key, new Bitmap(loaded));
                        }
                    }
                    else
                        snapshotImages.Add(key, null);
                }
            }
        }

        private PatientInformation patientInfo = new PatientInformation();

        private PatientInformation patientInfoDeidentified = new PatientInformation();

        private List<MarkerInformation> markerInfoList = new List<MarkerInformation>();

        private Dictionary<ECfmSnapshotImageName, Bitmap> snapshotImages = new Dictionary<ECfmSnapshotImageName, Bitmap>();
        #endregion //Fields

        #region Properties

        /// <summary>
        /// Gets or sets the Print date.
        /// </summary>
        [DataMember]
        public string PrintDate { get; set; }

        /// <summary>
        /// Gets or sets the name of the unit.
        /// </summary>
        [DataMember]
        public string UnitName { get; set; }

        /// <summary>
        /// Gets or sets the software version.
        /// </summary>        
        [DataMember]
        public string SoftwareVersion { get; set; }

        /// <summary>
        /// Patient information collection
        /// </summary>
        [DataMember(IsRequired = false)]
        public PatientInformation PatientInfo { get { return patientInfo; } set { patientInfo = value; } }

        /// <summary>
        /// Patient information collection (deidentified)
        /// </summary>
        [DataMember(IsRequired = false)]
        public PatientInformation PatientInfoDeidentified { get { return patientInfoDeidentified; } set { patientInfoDeidentified = value; } }

        /// <summary>
        /// Gets or sets the list of marker information.
        /// </summary>
        [DataMember]
        public List<MarkerInformation> MarkerInfoList { get { return markerInfoList; } set { markerInfoList = value; } }

        /// <summary>
        /// Gets or sets the width of the Cfm graph.
        /// </summary>
        [DataMember]
        public int CfmGraphWidth { get; set; }

        /// <summary>
        /// Total space requirement for recording
        /// </summary>
        [DataMember]
        public long RequiredSpace { get; set; }


        /// <summary>
        /// Gets or sets the position of the cursor in pixels.
        /// </summary>
        [DataMember]
        public int CaretPixelPosition { get; set; }

        /// <summary>
        /// Snapshot images
        /// </summary>
        public Dictionary<ECfmSnapshotImageName, Bitmap> SnapshotImages
        {
            // This property is not serialized itself; its content travels through
            // serializedImages.
            get { return snapshotImages; }
            // The setter replaces the whole dictionary, and the bitmaps already held are not
            // disposed here.
            set { snapshotImages = value; }
        }

        #endregion //Properties

        #region Methods

        /// <summary>
        /// Adds the image or replaces the one under the same name. A replaced bitmap is not
        /// disposed here, and a null image is stored as a null entry.
        /// </summary>
        public void SetImage(ECfmSnapshotImageName imageName, Bitmap image)
        {
            if (snapshotImages.ContainsKey(imageName))
                snapshotImages[imageName] = image;
            else
                snapshotImages.Add(imageName, image);
        }

        /// <summary>
        /// clears this object return to a nothing state
        /// </summary>
        public void Clear()
        {
            // Numbers go back to zero and strings to empty, not null.
            CaretPixelPosition = 0;
            CfmGraphWidth = 0;
            RequiredSpace = 0;
            PrintDate = string.Empty;
            UnitName = string.Empty;
            SoftwareVersion = string.Empty;
            // The same patient objects are kept and only their fields are emptied.
            PatientInfo.Clear();
            PatientInfoDeidentified.Clear();

            // MarkerInfoList can be null because its setter accepts any value.
            if (MarkerInfoList != null)
                MarkerInfoList.Clear();

            // Disposes every held bitmap, so callers must not keep using images taken from
            // SnapshotImages after Clear.
            ClearSnapshotImageList();
        }

        /// <summary>
        /// Clears image list
        /// </summary>
        private void ClearSnapshotImageList()
        {
            // The dictionary is not changed inside this loop, so enumerating its keys stays valid
            // while each bitmap is disposed.
            foreach (ECfmSnapshotImageName key in snapshotImages.Keys)
            {
                System.Drawing.Image image = snapshotImages[key];
                if (image != null)
                    image.Dispose();
            }
            // Entries are removed only after all bitmaps have been disposed.
            snapshotImages.Clear();
        }
        #endregion //Methods

        /// <summary>
        /// Provides a data structure that holds a snapshot of a Cfm graph's patient information that can be used for printing.
        /// </summary>
        [DataContract, System.Serializable]
        public class PatientInformation
        {
            /// <summary>
            /// Gets or sets the name of the patient.
            /// </summary>
            [DataMember]
            public string PatientName { get; set; }

            /// <summary>
            /// Gets or sets the Date Time of Birth.
            /// </summary>
            [DataMember]
            public string DateTimeOfBirth { get; set; }

            /// <summary>
            /// Gets or sets the patient Id.
            /// </summary>
            [DataMember]
            public string PatientId { get; set; }

            /// <summary>
            /// Gets or sets the current weight.
            /// </summary>
            [DataMember]
            public string CurrentWeight { get; set; }

            /// <summary>
            /// Gets or sets the gender.
            /// </summary>
            [DataMember]
            public string Gender { get; set; }

            /// <summary>
            /// Gets or sets the gestational age.
            /// </summary>
            [DataMember]
            public string GestationalAge { get; set; }

            /// <summary>
            /// Gets or sets the study id.
            /// </summary>
            [DataMember]
            public string StudyId { get; set; }

            /// <summary>
            /// Get or sets the session date.
            /// </summary>
            [DataMember]
            public string SessionDate { get; set; }

            /// <summary>
            /// Gets or sets the clinician initials.
            /// </summary>
            [DataMember]
            public string ClinicianInitials { get; set; }

            /// <summary>
            /// Gets or sets the comment.
            /// </summary>
            [DataMember]
            public string Comment { get; set; }

            /// <summary>
            /// Clears the values of this instance.
            /// </summary>
            public void Clear()
            {
                // Every field becomes an empty string rather than null.
                PatientName = string.Empty;
                DateTimeOfBirth = string.Empty;
                PatientId = string.Empty;
                CurrentWeight = string.Empty;
                Gender = string.Empty;
                GestationalAge = string.Empty;
                StudyId = string.Empty;
                SessionDate = string.Empty;
                ClinicianInitials = string.Empty;
                Comment = string.Empty;
            }
        }

        /// <summary>
        /// Provides a data structure that holds a snapshot of a Cfm graph's marker information that can be used for printing.
        /// </summary>
        [DataContract, System.Serializable]
        public class MarkerInformation
        {
            /// <summary>
            /// Gets or sets the first line of information.
            /// </summary>
            [DataMember]
            public string Line1 { get; set; }

            /// <summary>
            /// Gets or sets the second line of information.
            /// </summary>
            [DataMember]
            public string Line2 { get; set; }

            /// <summary>
            /// Clears the values of this instance.
            /// </summary>
            public void Clear()
            {
                Line1 = string.Empty;
                Line2 = string.Empty;
            }
        }
    }
}
