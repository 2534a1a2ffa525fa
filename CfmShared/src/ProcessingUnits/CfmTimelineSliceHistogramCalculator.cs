using System;
using System.Collections.Generic;
using RENTAVIA.Utilities.Histogram;
using RENTAVIA.Utilities;
using NLog;
using CfmShared.Data;

namespace CfmShared.ProcessingUnits
{
	/// <summary>
	/// This is the main class that manages the actual calculations for histograms. It is special calculator that slices
	/// incoming CFM data frames into CfmTimelines (timeslices) that hold all results for a specific time slice.
	/// </summary>
	internal class CfmTimelineSliceHistogramCalculator
	{
		#region Fields and Constructors

		/// <summary>
		/// Set to false before slice has been closed.
		/// </summary>
		public readonly bool IsFirstSlice;

		/// <summary>
		/// Static CTOR.
		/// </summary>
		static CfmTimelineSliceHistogramCalculator()
		{
		}

		/// <summary>
		/// Per channel internal data storage.
		/// </summary>
       private Dictionary<string, CfmTimelineStreamItemCalculator> cfmChannelDataCalculator = new Dictionary<string, CfmTimelineStreamItemCalculator>();

		/// <summary>
		/// IMPORTANT: This object is shared by all slices with the same configuration (it takes memory).
		/// </summary>
		private OlyCFMHistogram olyhis = new OlyCFMHistogram();

		/// <summary>
		/// CTOR.
		/// </summary>
		/// <param name="timelineDefinition"></param>
        public CfmTimelineSliceHistogramCalculator(Dictionary<string, string> timelineDefinition, bool isFirstSlice)
		{
			IsFirstSlice = isFirstSlice;

			foreach(KeyValuePair<string, string> kvp in timelineDefinition)
			{
                // Each slice gets a new calculator per stream, keyed by source name and given the
                // destination name as its stream ID.
                cfmChannelDataCalculator.Add(kvp.Key, new CfmTimelineStreamItemCalculator(kvp.Value));
			}
		}

        public CfmTimelineSliceHistogramCalculator(Dictionary<string, string> timelineDefinition, DateTime cfmStartTime)
            : this(timelineDefinition, false)
        {
            // A slice started mid-buffer gets its time frame straight away; the other constructor
            // leaves it unset until the first data arrives.
            this.SetTimeFrameFromCfmData(cfmStartTime);
        }
    
		#endregion
		#region Methods

		/// <summary>
		/// Sets the time frame for the slice.
		/// </summary>
		/// <remarks>
		/// The method Aligns the start time with the sample time interval and
		/// sets the duration for the slice.
		/// </remarks>
		public void SetTimeFrameFromCfmData(DateTime cfmStart)
		{
			if (TimeFrame != null)
			{
				// The time frame can be set only once per slice, which keeps the alignment fixed
				// after the first data.
				throw new ApplicationException("Attempt to reset time frame of CFM timeline slice.");
			}

			// The slice window is aligned to fixed boundaries, while each stream keeps the exact
			// start of its data.
			TimeFrame = CfmWellKnownData.GetAlignedTimeFrame(cfmStart);
			foreach (CfmTimelineStreamItemCalculator item in this.cfmChannelDataCalculator.Values)
			{
				item.CfmTimeFrame = new CfmTimeInterval(cfmStart, TimeSpan.Zero);
			}
		}

        public CfmTimeInterval TimeFrame { get; private set; }

		/// <summary>
		/// Gets all stream Ids in the slice.
		/// </summary>
		public IEnumerable<string> StreamIds
		{
			get { return cfmChannelDataCalculator.Keys; }
		}

		/// <summary>
		/// Get number of streams in the slice.
		/// </summary>
		public int NumberOfStreams
		{
			get { return cfmChannelDataCalculator.Count; }
		}

		/// <summary>
		/// Returns the calculator for a specific stream.
		/// </summary>
		/// <param name="viewId"></param>
		/// <returns></returns>
        public CfmTimelineStreamItemCalculator this[string viewId]
		{
			get { return cfmChannelDataCalculator[viewId]; }
			set { cfmChannelDataCalculator[viewId] = value; }
		}

		/// <summary>
		/// Calculates bucket and grayscale data and returns a CfmTimelineSlice that contains CFM histogram data along with the time frame.
		/// </summary>
		internal CfmTimelineSlice CalculateCfmHistograms(byte montageId)
		{
			CfmTimelineSlice result = null;

			if (TimeFrame != null)
			{
				CfmTimelineStreamItem[] items = new CfmTimelineStreamItem[cfmChannelDataCalculator.Count];

				int counter = 0;
                foreach (CfmTimelineStreamItemCalculator calculator in cfmChannelDataCalculator.Values)
				{
					// CalculateCfmHistogram releases each stream's raw sample list, so this method
					// can only run once per slice.
					items[counter++] = calculator.CalculateCfmHistogram(olyhis);
				}

				// The greyscale range and histogram size come from the shared histogram settings
				// so every slice is rendered on the same scale.
				result = new CfmTimelineSlice(IsFirstSlice, TimeFrame, items, olyhis.Init.GreyscaleMin, olyhis.Init.HistogramSize, montageId);
			}
			return result;
		}

		#endregion
	}
}
