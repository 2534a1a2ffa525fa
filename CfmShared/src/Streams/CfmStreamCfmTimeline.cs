/*
 * A stream of timeline slices with a fixed binary layout. Each slice writes its header fields,
 * then one record per stream holding the id, time frame, empty flag, sample count and a
 * length-prefixed grayscale byte array. The constructor derives BufferInterval from the first
 * slice's start to the last slice's end. The writer and reader must agree on field order and
 * types, because nothing in the data marks where a field begins.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using CfmShared.Data;

namespace CfmShared.Streams
{
    [Serializable]
    [DataContract]
    public class CfmStreamCfmTimeline : CfmStreamTemplate<CfmTimelineSlice>
    {
        #region Public methods

        public CfmStreamCfmTimeline(CfmTimelineSlice[] payload)
            : base("TimelineCfm", ECfmStreamNature.Continous, ECfmStreamComplexity.Complex, ECfmUnitsOfMeasure.ComplexData, 0.5, true, payload)
        {
            // A null or empty payload leaves BufferInterval at its base value. Slices covering
            // 10:00:00 to 10:00:02 and 10:00:04 to 10:00:06 give 6 seconds.
            if (payload != null && payload.Length > 0)
            {
                BufferInterval = payload[payload.Length - 1].TimeFrame.End - payload[0].TimeFrame.Start;
            }
        }

        #endregion

        protected override void WriteDataItem(BinaryWriter binaryWriter, CfmTimelineSlice dataItem)
        {
            binaryWriter.Write(dataItem.IsFirstSlice);
            // The reader uses this count as the number of stream records, so it must equal the
            // number of StreamIds entries written by the loop below.
            binaryWriter.Write(dataItem.NumberOfStreams);
            binaryWriter.Write(dataItem.TimeFrame.Start.Ticks);
            // The time frame is stored as start ticks plus period ticks, and ReadDataItem rebuilds
            // it from the same start and span.
            binaryWriter.Write(dataItem.TimeFrame.Period.Ticks);
            // The reader reads these back as UInt16, UInt16 and Byte, so the properties must keep
            // those types for the written widths to match.
            binaryWriter.Write(dataItem.GreyscaleMin);
            binaryWriter.Write(dataItem.HistogramSize);
            binaryWriter.Write(dataItem.MontageId);

            foreach (String streamId in dataItem.StreamIds)
            {
                CfmTimelineStreamItem streamItem = dataItem[streamId];

                WriteChannelToStream(binaryWriter, streamItem);
            }
        }

        private void WriteChannelToStream(BinaryWriter binaryWriter, CfmTimelineStreamItem streamItem)
        {
            // BinaryWriter.Write(String) prefixes the text with its 7-bit encoded length, which
            // ReadString expects.
            binaryWriter.Write(streamItem.StreamId);
            binaryWriter.Write(streamItem.TimeFrame.Start.Ticks);
            binaryWriter.Write(streamItem.TimeFrame.Period.Ticks);
            binaryWriter.Write(streamItem.IsEmpty);
            binaryWriter.Write(streamItem.NumberOfSamples);

            // Write(Byte[]) writes only the bytes, so the explicit length before them is what the
            // reader uses to know how many to take.
            binaryWriter.Write(streamItem.GrayscaleData.Length);
            binaryWriter.Write(streamItem.GrayscaleData);
        }

        /// <summary>
        /// Returns false with dataItem null on any exception, such as a truncated stream or a
        /// negative count; the reader is then left at the point of failure.
        /// </summary>
        protected override Boolean ReadDataItem(BinaryReader binaryReader, out CfmTimelineSlice dataItem)
        {
            Boolean result = false;

            dataItem = null;

            try
            {
                Boolean isFirstSlice = binaryReader.ReadBoolean();
                Int32 numberOfStreams = binaryReader.ReadInt32();
                Int64 ticks = binaryReader.ReadInt64();
                DateTime timeStart = new DateTime(ticks);

                Int64 ticksSpan = binaryReader.ReadInt64();
                TimeSpan timeSpan = new TimeSpan(ticksSpan);
                CfmTimeInterval timeInterval = new CfmTimeInterval(timeStart, timeSpan);

                UInt16 grayScaleMin = binaryReader.ReadUInt16();
                UInt16 histSize = binaryReader.ReadUInt16();
                Byte montageId = binaryReader.ReadByte();

                CfmTimelineStreamItem[] streamItems = new CfmTimelineStreamItem[numberOfStreams];
                for (int i = 0; i < numberOfStreams; i++)
                {
                    CfmTimelineStreamItem streamItem = ReadChannelFromStream(binaryReader);
                    if (streamItem == null)
                    {
                        // Remaining slots in streamItems stay null if the loop stops early.
                        break;
                    }

                    streamItems[i] = streamItem;
                }

                dataItem = new CfmTimelineSlice(isFirstSlice, timeInterval, streamItems, grayScaleMin, histSize, montageId);

                result = true;
            }
            catch
            {
                result = false;
            }

            return result;
        }

        private CfmTimelineStreamItem ReadChannelFromStream(BinaryReader binaryReader)
        {
            String streamId = binaryReader.ReadString();

            Int64 ticks = binaryReader.ReadInt64();
            DateTime timeStart = new DateTime(ticks);
            Int64 ticksSpan = binaryReader.ReadInt64();
            TimeSpan timeSpan = new TimeSpan(ticksSpan);
            CfmTimeInterval timeFrame = new CfmTimeInterval(timeStart, timeSpan);

            Boolean isEmpty = binaryReader.ReadBoolean();
            Int32 numberOfSamples = binaryReader.ReadInt32();

            Int32 bufferSize = binaryReader.ReadInt32();
            // ReadBytes returns fewer bytes at end of stream instead of throwing, so a truncated
            // array is passed on as it is; a negative size throws and is caught by ReadDataItem.
            Byte[] data = binaryReader.ReadBytes(bufferSize);

            return new CfmTimelineStreamItem(streamId, timeFrame, isEmpty, numberOfSamples, data);
        }

    }
}
