/*
 * Carries a scoring event as a discrete stream item and stores its event data as a length-prefixed
 * BinaryFormatter blob. WriteData serializes EventData into memory, then writes the byte count
 * followed by the bytes. ReadData reads that layout back in the same order. Merge combines base
 * stream state and copies the incoming comment.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using CfmShared.Data;

namespace CfmShared.Streams
{
    [Serializable]
    [DataContract]
    public class CfmStreamScoringEvent : CfmStreamDiscrete
    {
        [DataMember]
        public DateTime CreationDateTime { get; private set; }

        public virtual CfmScoringEventData EventData
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        public CfmStreamScoringEvent(
            String streamId,
            CfmTimeInterval timeFrame,
            Int32 sliceId,
            CfmScoringEventData data,
            ECfmStreamUpdatePolicy policy) :
            base(streamId, timeFrame, sliceId, policy)
        {
            // Set at construction in UTC. WriteData below writes only EventData, not this
            // timestamp.
            CreationDateTime = DateTime.UtcNow;
            EventData = data;
        }

        public override void WriteData(BinaryWriter binaryWriter)
        {
            Byte[] buffer;

            using (var outputStream = new MemoryStream())
            {
                var bf = new BinaryFormatter();
                bf.Serialize(outputStream, EventData);

                outputStream.Flush();
                // The blob is serialized in full before writing, because its length must be known
                // for the prefix.
                buffer = outputStream.ToArray();
            }

            // The Int32 prefix tells ReadData how many bytes follow; a 120-byte blob is written as
            // 120, then those 120 bytes.
            binaryWriter.Write(buffer.Length);
            binaryWriter.Write(buffer);
        }

        protected override void ReadData(BinaryReader binaryReader)
        {
            var length = binaryReader.ReadInt32();
            var buffer = binaryReader.ReadBytes(length);

            using (var ms = new MemoryStream(buffer))
            {
                // The custom binder resolves type names during deserialization; writing needs no
                // binder.
                var bf = new BinaryFormatter { Binder = new CfmStreamSerializationBinder() };
                EventData = (CfmScoringEventData)bf.Deserialize(ms);
            }
        }

        public override void Merge(CfmStreamDiscrete stream)
        {
            // Base merge runs first. The comment is copied only when the incoming stream is a
            // scoring event; any other stream gets only the base merge.
            base.Merge(stream);

            //Sanity check for scoring event type compatibility.
            var scoringEvent = stream as CfmStreamScoringEvent;
            if (scoringEvent != null)
            {
                EventData.Comment = scoringEvent.EventData.Comment;
            }
        }
    }
}
