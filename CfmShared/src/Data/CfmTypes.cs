/*
 * Holds the per-stream timeline items for one time interval, plus grey-scale and montage settings,
 * in a serializable container. The slice constructor indexes each stream item by its StreamId, and
 * the indexer then serves lookups by id, returning null for an unknown id instead of throwing.
 */
namespace CfmShared.Data
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    ///     Slice of the timeline holding the cfm stream items by stream id,
    ///     to be used when sending data to a remote client
    /// </summary>
    [Serializable]
    public class CfmTimelineSlice
    {
        public readonly CfmTimeInterval TimeFrame;
        public readonly bool IsFirstSlice;
        public readonly ushort GreyscaleMin;
        public readonly ushort HistogramSize;
        public readonly byte MontageId;
        private Dictionary<string, CfmTimelineStreamItem> cfmData = new Dictionary<string, CfmTimelineStreamItem>();

        public CfmTimelineSlice(bool isFirstSlice, CfmTimeInterval timeFrame, CfmTimelineStreamItem[] streamItems,
            ushort greyscaleMin, ushort histogramSize, byte montageId)
        {
            IsFirstSlice = isFirstSlice;
            TimeFrame = timeFrame;
            GreyscaleMin = greyscaleMin;
            HistogramSize = histogramSize;
            MontageId = montageId;
           
            foreach (CfmTimelineStreamItem item in streamItems)
            {
                // Dictionary.Add throws ArgumentException when two items share a StreamId, and
                // ArgumentNullException when a StreamId is null.
                cfmData.Add(item.StreamId, item);
            }
        }

        public IEnumerable<string> StreamIds
        {
            // Keys is a live view of the dictionary, so enumerating it while the indexer setter
            // adds an item throws InvalidOperationException.
            get { return cfmData.Keys; }
        }

        public int NumberOfStreams
        {
            get { return cfmData.Count; }
        }


        public CfmTimelineStreamItem this[string streamId]
        {
            get
            {
                CfmTimelineStreamItem result = null;
                // TryGetValue leaves result null when the id is absent, but a null streamId still
                // throws ArgumentNullException.
                cfmData.TryGetValue(streamId, out result);
                return result;
            }
            set
            {
                // The setter adds the item or replaces an existing one. The key is streamId and is
                // not checked against value.StreamId.
                cfmData[streamId] = value;
            }
        }
    }


    [Serializable]
    public class CfmTimelineStreamItem
    {
        public readonly string StreamId;
        public readonly bool IsEmpty;
        public readonly CfmTimeInterval TimeFrame;
        public readonly int NumberOfSamples;
        /// <summary>
        /// The constructor stores the caller's array reference, so readonly protects only the
        /// field, and later changes to that array's bytes show through.
        /// </summary>
        public readonly byte[] GrayscaleData;

        public CfmTimelineStreamItem(string streamId, CfmTimeInterval timeFrame, bool isEmpty,
            int numberOfSamples, byte[] greyscaleData)
        {
            StreamId = streamId;
            TimeFrame = timeFrame;
            IsEmpty = isEmpty;
            NumberOfSamples = numberOfSamples;
            GrayscaleData = greyscaleData;
        }
    }
}
