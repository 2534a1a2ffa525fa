namespace CfmShared.Data
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A slice of impedance data over all monitored signals.
    /// </summary>
    [Serializable]
    public class CfmImpedanceSlice
    {
        /// <summary>
        /// Indiciates whether this slice is the first slice in a widget update.
        /// </summary>
        public readonly bool IsFirstSlice;

        /// <summary>
        /// Gets the time frame of this slice.
        /// </summary>
        public readonly CfmTimeInterval TimeFrame;

        /// <summary>
        /// The minimum value of the greyscale.
        /// </summary>
        public readonly UInt16 GreyscaleMin;

        /// <summary>
        /// The size of the histogram.
        /// </summary>
        public readonly UInt16 HistogramSize;

        /// <summary>
        /// Gets the set of stream ids.
        /// </summary>
        public IEnumerable<string> StreamIds
        {
            // Keys are the items' StreamId values from the constructor, even though the indexer
            // calls its parameter a view id.
            get { return cfmData.Keys; }
        }

        /// <summary>
        /// Gets the number of streams in this slice.
        /// </summary>
        public int NumberOfStreams
        {
            get { return cfmData.Count; }
        }

        /// <summary>
        /// Gets the stream item with the specified view id.
        /// </summary>
        /// <param name="streamId">View id to lookup.</param>
        /// <returns>Impedance data item; null if not found.</returns>
        public CfmImpedanceStreamItem this[string streamId]
        {
            // Returns null when the id is absent.
            get 
            {
                CfmImpedanceStreamItem item;
                cfmData.TryGetValue(streamId, out item);
                return item;
            }
            // Adds or replaces; unlike the constructor, a duplicate id does not throw.
            set { cfmData[streamId] = value; }
        }

        public CfmImpedanceSlice(bool isFirstSlice, CfmTimeInterval timeFrame, CfmImpedanceStreamItem[] streamItems, 
            ushort greyscaleMin, ushort histogramSize)
        {
            this.IsFirstSlice = isFirstSlice;
            this.TimeFrame = timeFrame;
            this.GreyscaleMin = greyscaleMin;
            this.HistogramSize = histogramSize;

            // A duplicate StreamId throws ArgumentException, and a null array throws too, so
            // construction fails.
            foreach (var item in streamItems)
            {
                cfmData.Add(item.StreamId, item);
            }
        }

        /// <summary>
        /// Internal collection of impedance data items.
        /// </summary>
        private Dictionary<string, CfmImpedanceStreamItem> cfmData = new Dictionary<string, CfmImpedanceStreamItem>();
    }
}
