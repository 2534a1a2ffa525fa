/*
 * Serializes a timeline of CfmImpedanceSlice items, each holding per-channel grayscale impedance
 * data, as a continuous complex stream. WriteDataItem emits a slice header followed by one record
 * per channel through WriteChannelToStream. ReadDataItem must read the same fields in the same
 * order, rebuilding each channel with ReadChannelFromStream. The constructor sets the buffer
 * interval to the span the payload covers.
 */
using System;
using System.IO;


using CfmShared.Data;

namespace CfmShared.Streams
{
	[Serializable]
    [System.Runtime.Serialization.DataContract]
	public class CfmStreamImpedanceTimeline : CfmStreamTemplate<CfmImpedanceSlice>
	{
		public CfmStreamImpedanceTimeline(CfmImpedanceSlice[] payload)
			: base("TimelineImpedance", ECfmStreamNature.Continous, ECfmStreamComplexity.Complex, ECfmUnitsOfMeasure.ComplexData, 0.5, true, payload)
		{
			// A null or empty payload leaves BufferInterval as the base set it. Example: a first
			// slice starting at 10:00:00 and a last slice ending at 10:00:30 give 30 seconds.
			if (payload != null && payload.Length > 0)
			{
				this.BufferInterval = payload[payload.Length - 1].TimeFrame.End - payload[0].TimeFrame.Start;
			}
		}

		protected override void WriteDataItem(BinaryWriter binaryWriter, CfmImpedanceSlice dataItem)
		{
			binaryWriter.Write(dataItem.IsFirstSlice);
			// ReadDataItem reads this back as an Int32 channel count and then reads that many
			// channel records, so it must equal the number of StreamIds written below.
			binaryWriter.Write(dataItem.NumberOfStreams);
			binaryWriter.Write(dataItem.TimeFrame.Start.Ticks);
			binaryWriter.Write(dataItem.TimeFrame.Period.Ticks);
			// These are read back as two UInt16 values, so what is written here must match that
			// width.
			binaryWriter.Write(dataItem.GreyscaleMin);
			binaryWriter.Write(dataItem.HistogramSize);
			foreach (string streamId in dataItem.StreamIds)
			{
				var streamItem = dataItem[streamId];
				this.WriteChannelToStream(binaryWriter, streamItem);
			}
		}

		private void WriteChannelToStream(BinaryWriter binaryWriter, CfmImpedanceStreamItem streamItem)
		{
			// BinaryWriter length-prefixes the string, and ReadString relies on that prefix.
			binaryWriter.Write(streamItem.StreamId);
			binaryWriter.Write(streamItem.TimeFrame.Start.Ticks);
			binaryWriter.Write(streamItem.TimeFrame.Period.Ticks);
			binaryWriter.Write(streamItem.IsEmpty);
			binaryWriter.Write(streamItem.NumberOfSamples);
			// The byte count precedes the bytes so the reader knows how many to take.
			binaryWriter.Write(streamItem.GrayscaleData.Length);
			binaryWriter.Write(streamItem.GrayscaleData);
		}

		protected override bool ReadDataItem(BinaryReader binaryReader, out CfmImpedanceSlice dataItem)
		{
			bool isSuccess = false;
			dataItem = null;
			try
			{
				bool isFirstSlice = binaryReader.ReadBoolean();

				int channelCount = binaryReader.ReadInt32();

				var localDateTimeTicks = binaryReader.ReadInt64();
				// Rebuilt from raw ticks, so the DateTime comes back with Unspecified kind
				// whatever kind was written.
				var sliceStart = new DateTime(localDateTimeTicks);

				var timeSpanTicks = binaryReader.ReadInt64();
				var slicePeriod = new TimeSpan(timeSpanTicks);
				var timeFrame = new CfmTimeInterval(sliceStart, slicePeriod);

				ushort greyscaleMin = binaryReader.ReadUInt16();
				ushort histogramSize = binaryReader.ReadUInt16();

				CfmImpedanceStreamItem[] streamItemArray = new CfmImpedanceStreamItem[channelCount];

				for (int i = 0; i < channelCount; i++)
				{
					streamItemArray[i] = this.ReadChannelFromStream(binaryReader);
				}

				dataItem = new CfmImpedanceSlice(isFirstSlice, timeFrame, streamItemArray, greyscaleMin, histogramSize);
				isSuccess = true;
			}
			catch
			{
				// Any read or construction failure, including reaching the end of the stream,
				// returns false with dataItem null; the reader may already have advanced past part
				// of the slice.
				isSuccess = false;
			}
			return isSuccess;
		}

		private CfmImpedanceStreamItem ReadChannelFromStream(BinaryReader binaryReader)
		{
			string streamId = binaryReader.ReadString(); // NameInRawFile
			var localDateTimeTicks = binaryReader.ReadInt64();
			var sliceStart = new DateTime(localDateTimeTicks);
			var timeSpanTicks = binaryReader.ReadInt64();
			var itemPeriod = new TimeSpan(timeSpanTicks);
			var timeFrame = new CfmTimeInterval(sliceStart, itemPeriod);
			bool isEmpty = binaryReader.ReadBoolean();
			int numberOfSamples = binaryReader.ReadInt32();
			int grayscaleDataLength = binaryReader.ReadInt32();
			byte[] grayscaleData = binaryReader.ReadBytes(grayscaleDataLength);
			return new CfmImpedanceStreamItem(streamId, timeFrame, isEmpty, numberOfSamples, grayscaleData);
		}
	}
}
