namespace CfmShared.Data
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Contains the information about a file with stream data.
    /// </summary>
    [DataContract]
    public class CfmDataStreamFileInfo
    {
        /// <summary>
        /// Gets the full file path.
        /// </summary>
        [DataMember(IsRequired = true)]
        public readonly string FullFilePath;

        /// <summary>
        /// Gets the time interval of the data in the file.
        /// </summary>
        [DataMember(IsRequired = true)]
        public readonly CfmTimeInterval FileTimeInterval;

        /// <summary>
        /// Both values are stored as given, with no validation.
        /// </summary>
        public CfmDataStreamFileInfo(string fullFilePath, CfmTimeInterval fileTimeInterval)
        {
            this.FullFilePath = fullFilePath;
            this.FileTimeInterval = fileTimeInterval;
        }
    }

    /// <summary>
    /// Contains information about an item in a stream.
    /// </summary>
    [DataContract]
    public class CfmDataStreamContentItemInfo
    {
        /// <summary>
        /// Gets the stream id.
        /// </summary>
        [DataMember(IsRequired = true)]
        public readonly string StreamId;

        /// <summary>
        /// Gets the stream files.
        /// </summary>
        [DataMember(IsRequired = true)]
        public readonly CfmDataStreamFileInfo[] StreamFiles;

        /// <summary>
        /// The array is stored by reference; readonly stops reassignment but not changes to its
        /// elements.
        /// </summary>
        public CfmDataStreamContentItemInfo(string streamId, CfmDataStreamFileInfo[] streamFiles)
        {
            this.StreamId = streamId;
            this.StreamFiles = streamFiles;
        }
    }
}
