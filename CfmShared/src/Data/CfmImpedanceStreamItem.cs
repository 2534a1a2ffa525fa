namespace CfmShared.Data
{
    using System;

    /// <summary>
    /// Impedance data of a single stream.
    /// </summary>
    [Serializable]
    public class CfmImpedanceStreamItem
    {
        /// <summary>
        /// Gets the stream id.
        /// </summary>
        public readonly string StreamId;

        /// <summary>
        /// Indicates whether the slice is empty.
        /// </summary>
        public readonly bool IsEmpty;

        /// <summary>
        /// Gets the time range of this slice.
        /// </summary>
        public readonly CfmTimeInterval TimeFrame;

        /// <summary>
        /// Size of the data.
        /// </summary>
        public readonly int NumberOfSamples;

        /// <summary>
        /// The greyscale data of the impedance.
        /// </summary>
        public readonly byte[] GrayscaleData;

        /// <summary>
        /// The byte array is stored by reference, and NumberOfSamples is not checked against its
        /// length.
        /// </summary>
        public CfmImpedanceStreamItem(string streamId, CfmTimeInterval timeFrame, bool isEmpty, 
            int numberOfSamples, byte[] greyscaleData)
        {
            this.StreamId = streamId;
            this.TimeFrame = timeFrame;
            this.IsEmpty = isEmpty;

            this.NumberOfSamples = numberOfSamples;
            this.GrayscaleData = greyscaleData;
        }
    }
}
