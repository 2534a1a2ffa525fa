using System;
using System.Collections.Generic;
using RENTAVIA.Utilities.Histogram;
using System.IO;
using RENTAVIA.Utilities;
using CfmShared.Data;
using CfmShared.Streams;

namespace CfmShared.ProcessingUnits
{
	/// <summary>
	/// This internal class that encapsulate the calculation of histogram for one single stream for a single slice.
	/// </summary>
	/// <remarks>
	/// This class would not exist except for memory optimization.
	/// </remarks>
	internal class CfmTimelineStreamItemCalculator
	{
		#region Constructors and Properties

		/// <summary>
		/// This is how many samples were actually processed when CalculateCfmHistogram() was called.
		/// </summary>
		public int NumberOfCfmSamples { get; private set; }

		/// <summary>
		/// This is the bucket data after OlyCFMHistogram() has been called.
		/// </summary>
		public double[] BucketData { get { return bucketDataStorage; } }

		/// <summary>
		/// Returns grayscale data (after OlyCFMHistogram().
		/// </summary>
		/// <returns></returns>
		public byte[] GetGrayscaleData(OlyCFMHistogram olyhis)
		{
			return olyhis.GetGrayscaledData(this.bucketDataStorage);
		}

		/// <summary>
		/// This is the raw CFM dataf. This is because we need to caommunicate this to the Converter class to
		/// be able to draw the EEG data. Otherwise we would not need to store and pass this.
		/// </summary>
		private List<double> temporaryCfmDataStorage = new List<double>();

		/// <summary>
		/// All the packed bucket data.
		/// </summary>
		private double[] bucketDataStorage;

		/// <summary>
		/// CTOR
		/// </summary>
		/// <param name="streamId"></param>
		public CfmTimelineStreamItemCalculator(string streamId)
		{
			IsEmpty = true;
			NumberOfCfmSamples = 0;
			CfmStreamId = streamId;
		}

		/// <summary>
		/// Returns if the channel was empty during the analyzed period.
		/// </summary>
		public bool IsEmpty { get; private set; }

		/// <summary>
		/// Stream ID.
		/// </summary>
		public string CfmStreamId { get; set; }

		/// <summary>
		/// Time during which the stream was covering the CFM Data.
		/// </summary>
		public CfmTimeInterval CfmTimeFrame { get; set; }

		#endregion
		#region Methods

		/// <summary>
		/// Adds a buffer and returns the data before the frame end.
		/// </summary>
		/// <param name="dataStream">The stream from which to take samples.</param>
        /// <param name="frameStart">The start time of the frame</param>
		/// <param name="cfmDataStart">The start time of the CFM buffer</param>
		/// <param name="sliceEnd">The end time of the slice</param>
		/// <returns>Start timestamp of samples that are still left in the slice buffer.</returns>
        public DateTime AddBuffer(CfmStreamCfm dataStream, DateTime frameStart, DateTime cfmDataStart, DateTime sliceEnd)
		{
			DateTime result = cfmDataStart;
			// For example, a frequency of 250 gives 4 ms per sample. An integer Frequency would
			// make 1/Frequency integer division, which gives 0 for any rate above 1.
			TimeSpan sampleInterval = TimeSpan.FromSeconds(1/dataStream.Frequency);

			// It should be just subtracting from int64
			TimeSpan bufferTime = cfmDataStart-frameStart;
			// This is the sample index where the data starts. For example, a 40 ms offset at 4 ms
			// per sample gives index 10. The value is truncated, not rounded.
			int bufferPosition = (int)(bufferTime.TotalSeconds/sampleInterval.TotalSeconds);

			// After CalculateCfmHistogram the storage is null, so later buffers are dropped
			// without adding samples.
			if (temporaryCfmDataStorage != null)
			{
				// Copying stops at the buffer end or at the slice end, whichever comes first. The
				// returned time is where the next slice should continue.
				for (int i = bufferPosition; (i < dataStream.Count) && (result < sliceEnd); i++)
				{
					temporaryCfmDataStorage.Add(dataStream[i]);
					++NumberOfCfmSamples;
					IsEmpty = false;
					result += sampleInterval;
				}
			}
			return result;
		}

		/// <summary>
		/// Does the work (histogram calculation), releases the memory and returns the CfmTimeline that we provide to the renderer.
		/// IMPORTANT: This class should be destroyed after this method is called.
		/// </summary>
		/// <returns></returns>
		internal CfmShared.Data.CfmTimelineStreamItem CalculateCfmHistogram(OlyCFMHistogram olyhis)
		{
			bucketDataStorage = olyhis.GetHistogramData(temporaryCfmDataStorage.ToArray(), true);
			// The count is set again from the list, and it matches the running count from
			// AddBuffer.
			NumberOfCfmSamples = temporaryCfmDataStorage.Count;

			// Release all unused resources.
			temporaryCfmDataStorage = null;

			return new CfmShared.Data.CfmTimelineStreamItem(CfmStreamId, CfmTimeFrame, IsEmpty, NumberOfCfmSamples, GetGrayscaleData(olyhis));
		}

		#endregion
	}
}
