using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

using CfmShared.Streams;
using NLog;

namespace CfmShared.Data
{
    /// <summary>
    /// Contract that encompasses a series of data buffers for a period of time.
    /// </summary>
    [DataContract]
    [KnownType(typeof(CfmStreamLivePen))]
    [KnownType(typeof(CfmStreamCfmTimeline))]
    [KnownType(typeof(CfmStreamEeg))]
    [KnownType(typeof(CfmStreamImpedance))]
    [KnownType(typeof(CfmStreamImpedanceTimeline))]
    [KnownType(typeof(CfmStreamCfm))]
    [KnownType(typeof(CfmStreamMarkers))]
    [KnownType(typeof(CfmStreamSnapshots))]
    [KnownType(typeof(CfmStreamDetectorIBI))]
    [KnownType(typeof(CfmStreamDetectorNSZ))]
    [KnownType(typeof(CfmStreamDetectorBPC))]
    [KnownType(typeof(CfmStreamCompoundBPC))]
    [KnownType(typeof(CfmStreamDetectorHelper))]
    [KnownType(typeof(CfmStreamManualBpcEvent))]
    [KnownType(typeof(CfmStreamManualSeizureEvent))]
    [KnownType(typeof(CfmStreamExportRegion))]
    [KnownType(typeof(CfmStream))]
    [KnownType(typeof(CfmStreamLiveImpedance))]
    [KnownType(typeof(CfmStreamScoringEvent))]
    public class CfmDataFrame : IEnumerable<CfmStream>
    {
        /// <summary>
        /// Maximum sequence number supported by the server.
        /// </summary>
        public const UInt32 MAX_SEQUENCE_NUMBER = UInt32.MaxValue;

        /// <summary>
        /// Time of the frame.
        /// </summary>
        [DataMember(IsRequired = true)]
        private DateTime frameTime;

        /// <summary>
        /// Sequence number of this frame.
        /// </summary>
        [DataMember(IsRequired = false)]
        public UInt32 SequenceNumber { get; set; }

        /// <summary>
        /// The frame time is fixed here; it has no setter.
        /// </summary>
        public CfmDataFrame(DateTime frameTime)
        {
            this.frameTime = frameTime;
        }

        /// <summary>
        /// Time of the frame.
        /// </summary>
        public DateTime FrameTime
        {
            get { return frameTime; }
        }

        /// <summary>
        /// Gets the content identifiers.
        /// </summary>
        public IEnumerable<string> Content
        {
            // Live key view of the internal dictionary; it changes as buffers are added, removed
            // or renamed.
            get { return dataBuffers.Keys; }
        }

        /// <summary>
        /// Gets the stream buffer with the specified identifier.
        /// </summary>
        /// <param name="streamId">Stream identifier.</param>
        /// <returns>Stream buffer; null if not found.</returns>
        public CfmStream this[string streamId]
        {
            // Returns null instead of throwing when the id is absent.
            get
            {
                CfmStream buffer = null;
                dataBuffers.TryGetValue(streamId, out buffer);
                return buffer;
            }
        }

        /// <summary>
        /// Adds a stream buffer to this frame.
        /// </summary>
        /// <param name="buffer">Stream buffer.</param>
        public void AddStreamBuffer(CfmStream buffer)
        {
            // Keys must be unique; a second buffer with the same StreamId is dropped and the first
            // one kept. A null buffer throws NullReferenceException here, which is not caught.
            try
            {
                dataBuffers.Add(buffer.StreamId, buffer);
            }
            catch (ArgumentException arex)
            {
                // A duplicate stream id (e.g. two DetectorIBI streams) is logged and ignored.
                Logger Log = NLog.LogManager.GetCurrentClassLogger();
                Log.Debug("***AddStreamBuffer error: {0}. StreamID={1}.", arex.Message, buffer.StreamId);
            }
        }

        /// <summary>
        /// Removes the stream buffer with the given identifier.
        /// </summary>
        /// <param name="streamId">Stream identifier.</param>
        /// <returns>Stream buffer that was removed; null if it could not be removed.</returns>
        public CfmStream RemoveStreamBuffer(string streamId)
        {
            // Returns null and leaves the frame unchanged when the id is absent.
            CfmStream buffer;
            if (dataBuffers.TryGetValue(streamId, out buffer))
            {
                dataBuffers.Remove(streamId);
            }

            return buffer;
        }

        /// <summary>
        /// Rename the stream buffer with the given name.
        /// </summary>
        /// <param name="fromName">Stream buffer's original name.</param>
        /// <param name="toName">Stream buffer's new name.</param>
        public void RenameStreamBuffer(string fromName, string toName)
        {
            // The order matters: the old key is removed before StreamId changes, so the dictionary
            // key always matches the buffer's id. If toName is already used, Add throws after the
            // removal and the buffer drops out of the frame.
            CfmStream buffer;
            if (dataBuffers.TryGetValue(fromName, out buffer))
            {
                dataBuffers.Remove(fromName);
                buffer.StreamId = toName;
                dataBuffers.Add(buffer.StreamId, buffer);
            }
        }

        /// <summary>
        /// Gets the buffers in this data frame.
        /// </summary>
        /// <returns></returns>
        public IEnumerator<CfmStream> GetEnumerator()
        {
            // Enumeration order is the dictionary's order, not the time or the insertion order.
            // Changing the frame while enumerating it throws.
            foreach (var pair in dataBuffers)
            {
                yield return pair.Value;
            }
        }

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Stream buffers included in this frame.
        /// </summary>
        [DataMember(IsRequired = true)]
        private Dictionary<string, CfmStream> dataBuffers = new Dictionary<string, CfmStream>();
    }
}
