/*
 * Buffers one stream's impedance samples for a slice and converts them once into a histogram item.
 * AddBuffer copies samples from the data start up to the buffer's end or the slice end;
 * CalculateHistogram passes them to OlyIMPHistogram, keeps the buckets and drops the list, after
 * which AddBuffer stores nothing.
 */
using System;
using System.Collections.Generic;

using CfmShared.Data;
using CfmShared.Streams;

using RENTAVIA.Utilities.Histogram;



namespace CfmShared.ProcessingUnits
{
	internal class CfmImpedanceStreamItemCalculator
	{
		public int NumberOfCfmSamples { get; private set; }

		private double[] bucketDataStorage;
		public double[] BucketData
		{
			get { return bucketDataStorage; }
		}

		private List<double> temporaryImpedanceDataStorage = new List<double>();

		public byte[] GetGrayscaleData(OlyIMPHistogram olyhis)
		{
			return olyhis.GetGrayscaledData(bucketDataStorage);
		}

		public CfmImpedanceStreamItemCalculator(string streamId)
		{
			IsEmpty = true;
			NumberOfCfmSamples = 0;
			CfmStreamId = streamId;
		}

		public Boolean IsEmpty { get; private set; }
		public string CfmStreamId { get; set; }
		public CfmTimeInterval CfmTimeFrame { get; set; }

		public DateTime AddBuffer(CfmStreamImpedance dataStream, DateTime frameStart, DateTime cfmDataStart, DateTime sliceEnd)
		{
			DateTime timeIterator = cfmDataStart;
			TimeSpan bufferPeriod = TimeSpan.FromSeconds(1.0 / dataStream.Frequency);

			// calculate start offset
			TimeSpan startOfs = cfmDataStart - frameStart; ;
			// Skips samples before cfmDataStart: at 256 Hz the period is 1/256 s, so data starting
			// 0.5 s into the frame begins at index 0.5 / (1/256) = 128.
			int bufferOffset = (int)(startOfs.TotalSeconds / bufferPeriod.TotalSeconds);

			// conversion of the timeframes
			int i = bufferOffset;

			while (i < dataStream.Count && timeIterator < sliceEnd)
			{
				if (dataStream != null && temporaryImpedanceDataStorage != null)
				{
					temporaryImpedanceDataStorage.Add(dataStream[i]);
					NumberOfCfmSamples++;
					IsEmpty = false;
				}

				++i;
				timeIterator += bufferPeriod;
			}

			// Time just past the last sample taken, or cfmDataStart if none; e.g. from 10.000 s at
			// 256 Hz with slice end 10.010 s, three samples are taken and about 10.0117 s is
			// returned.
			return timeIterator;
		}


		internal CfmImpedanceStreamItem CalculateHistogram(OlyIMPHistogram olyhis)
		{
			bucketDataStorage = olyhis.GetHistogramData(temporaryImpedanceDataStorage.ToArray(),true);
			NumberOfCfmSamples = temporaryImpedanceDataStorage.Count;
			temporaryImpedanceDataStorage = null;

			return new CfmImpedanceStreamItem(CfmStreamId, CfmTimeFrame, IsEmpty, NumberOfCfmSamples, GetGrayscaleData(olyhis));
		}
	}


}
