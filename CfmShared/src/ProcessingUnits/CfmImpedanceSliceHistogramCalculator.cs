/*
 * Gathers impedance samples per stream for one time slice and turns them into a CfmImpedanceSlice.
 * One CfmImpedanceStreamItemCalculator is built per timeline entry, keyed by the entry's key;
 * callers feed them through the indexer, the time frame is fixed once, and CalculateHistograms
 * asks each for its histogram through a single shared OlyIMPHistogram whose greyscale minimum and
 * size go into the result.
 */
using System;
using System.Collections.Generic;

using CfmShared.Data;
using CfmShared.Streams;

using RENTAVIA.Utilities.Histogram;



namespace CfmShared.ProcessingUnits
{
	internal class CfmImpedanceSliceHistogramCalculator
	{
		private OlyIMPHistogram olyhis = new OlyIMPHistogram();
		private Dictionary<string, CfmImpedanceStreamItemCalculator> cfmChannelDataCalculator = new Dictionary<string, CfmImpedanceStreamItemCalculator>();
		public readonly Boolean IsFirstSlice;

		public CfmImpedanceSliceHistogramCalculator(Dictionary<string, string> timelineDefinition, Boolean isFirstSlice)
		{
			IsFirstSlice = isFirstSlice;

			foreach (KeyValuePair<string, string> de in timelineDefinition)
			{
				cfmChannelDataCalculator.Add(de.Key, new CfmImpedanceStreamItemCalculator(de.Value));
			}
		}

		/// <summary>
		/// For a slice that continues after another: not first, with its time frame set straight
		/// from where the data begins.
		/// </summary>
		public CfmImpedanceSliceHistogramCalculator(Dictionary<string, string> timelineDefinition, DateTime cfmStartTime)
			: this(timelineDefinition, false)
		{
			SetTimeFrameFromCfmData(cfmStartTime);
		}

		/// <summary>
		/// Throws if already set, so a slice's frame is fixed once. The slice gets the aligned
		/// frame from CfmWellKnownData, while each stream gets one starting at the raw cfmStart
		/// with zero length.
		/// </summary>
		public void SetTimeFrameFromCfmData(DateTime cfmStart)
		{
			if (TimeFrame != null)
				throw new ApplicationException("Attempt to reset time frame of CFM timeline slice.");

			TimeFrame = CfmWellKnownData.GetAlignedTimeFrame(cfmStart);
			foreach (var item in cfmChannelDataCalculator.Values)
				item.CfmTimeFrame = new CfmTimeInterval(cfmStart, TimeSpan.Zero);

		}

		public CfmTimeInterval TimeFrame { get; private set; }

		public IEnumerable<string> StreamIds
		{
			get { return cfmChannelDataCalculator.Keys; }
		}

		public int NumberOfStreams
		{
			get { return cfmChannelDataCalculator.Count; }
		}

		public CfmImpedanceStreamItemCalculator this[string viewId]
		{
			get { return cfmChannelDataCalculator[viewId]; }
			set { cfmChannelDataCalculator[viewId] = value; }
		}

		internal CfmImpedanceSlice CalculateHistograms()
		{
			CfmImpedanceStreamItem[] listOfItems = new CfmImpedanceStreamItem[cfmChannelDataCalculator.Count];
			int n = 0;
			foreach (CfmImpedanceStreamItemCalculator willGetData in cfmChannelDataCalculator.Values)
			{
				listOfItems[n++] = willGetData.CalculateHistogram(olyhis);
			}

			return new CfmImpedanceSlice(IsFirstSlice, TimeFrame, listOfItems, olyhis.Init.GreyscaleMin, olyhis.Init.HistogramSize);
		}
	}


}
