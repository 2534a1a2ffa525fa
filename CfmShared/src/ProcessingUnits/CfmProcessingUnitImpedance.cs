using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using CfmShared.Data;
using CfmShared.Streams;
using System.Xml;

namespace CfmShared.ProcessingUnits
{
	/// <summary>
	/// Calculates histograms of impedance values in time slices.
	/// </summary>
	internal class CfmProcessingUnitImpedance: ICfmProcessingUnit
	{
		/// <summary>
		/// CFM data defines the streams that should be processed and into what timelines the data
		/// should be converted. Dictionary key is the stream name, value is the target timeline name.
		/// </summary>
		private Dictionary<string, string> timelineStreams = new Dictionary<string, string>();

		/// <summary>
		/// CFM data histogram calculator.
		/// </summary>
		private CfmImpedanceSliceHistogramCalculator currentSliceImpedanceCalculator;

		/// <summary>
		/// Initializes a new instance of the <see cref="CfmProcessingUnitImpedance"/> class.
		/// </summary>
		public CfmProcessingUnitImpedance()
		{
		}

		/// <summary>
		/// Calculates and publishes the result.
		/// </summary>
		private void FireResult()
		{
			// Fire the result, if it exists.
			CfmImpedanceSlice completeSlice = currentSliceImpedanceCalculator.CalculateHistograms();
			// CalculateHistograms returns null or a slice without a time frame when nothing was
			// collected, so no empty frame is ever published.
			if ((completeSlice != null) && (completeSlice.TimeFrame != null))
			{
				// The published frame is stamped with the slice start rather than the frame time
				// that closed the slice.
				CfmDataFrame frame = new CfmDataFrame(completeSlice.TimeFrame.Start);
				frame.AddStreamBuffer(new CfmStreamImpedanceTimeline(new CfmImpedanceSlice[] { completeSlice }));

				// Send the data.
				EventHandler<CfmEventArgsDataFrame> tmpEvent = this.DataProcessed;
				// The delegate is copied first so a handler removed on another thread between the
				// check and the call cannot cause a null call.
				if (tmpEvent != null)
				{
					tmpEvent(this, new CfmEventArgsDataFrame(frame));
				}
			}
		}

		#region ICfmProcessingUnit Members

		/// <summary>
		/// Gets the processing unit kind.
		/// </summary>
		/// <value>The processing unit kind.</value>
		public ECfmProcessingUnitKind UnitKind
		{
			get { return ECfmProcessingUnitKind.Latent; }
		}

		/// <summary>
		/// Gets the processing unit type.
		/// </summary>
		/// <value>The processing unit type.</value>
		public ECfmProcessingUnitType UnitType
		{
			get { return ECfmProcessingUnitType.External; }
		}

		/// <summary>
		/// Processes the data frame. The results can be automatically published or can be
		/// retrieved by other means, depending on the CFM processing unit type.
		/// </summary>
		/// <param name="frame">The data frame to be processed.</param>
		public void ProcessDataFrame(CfmDataFrame frame)
		{
			// A null calculator means PrepareForSampling has not run yet or SamplingStopped has
			// already run, so frames are dropped.
			if (this.currentSliceImpedanceCalculator != null)
			{
				TimeSpan period;
				Dictionary<string, CfmStream> streamsOfInterest = GetStreamsOfInterest(frame, out period);

				// A frame holding none of the configured streams leaves the slice untouched, which
				// also keeps its time frame unset.
				if (streamsOfInterest.Count > 0)
				{
					CalculateHistograms(frame, period, streamsOfInterest);
				}
			}
		}

		/// <summary>
		/// Processes the streams of interest.
		/// </summary>
		/// <param name="frame">The data frame message that is currently being processed.</param>
		/// <param name="framePeriod">Duration of the CFM channel buffers.</param>
		/// <param name="streamsOfInterest">The streams that should be processed.</param>
		/// <remarks>
		/// <para>This method takes care of the slicing logic - it checks if the sent buffers
		/// should be divided between two different timeline slices or fits a single slice entirely.
		/// </para>
		/// </remarks>
		private void CalculateHistograms(CfmDataFrame frame, TimeSpan framePeriod, Dictionary<string, CfmStream> streamsOfInterest)
		{
			// Align current with the CFM frame time.
			if (this.currentSliceImpedanceCalculator.TimeFrame == null)
			{
				// The first slice takes its time frame from the first frame that carries
				// configured streams, not from when sampling started.
				this.currentSliceImpedanceCalculator.SetTimeFrameFromCfmData(frame.FrameTime);
			}

			// For ease of coding, assing this variables.
			DateTime frameStart = frame.FrameTime;
			// The frame's data span is frame time plus the common buffer interval checked in
			// GetStreamsOfInterest.
			DateTime bufferEnd = frame.FrameTime.Add(framePeriod);
			DateTime sliceStart = this.currentSliceImpedanceCalculator.TimeFrame.Start;
			DateTime sliceEnd = sliceStart.Add(this.currentSliceImpedanceCalculator.TimeFrame.Period);

			// The draw buffer fits into the current processor entirely.
			if (bufferEnd < sliceEnd)
			{
				// The frame end falls strictly inside the slice, so the whole buffer goes in and
				// the slice stays open.
				AddBuffersToCurrentSlice(streamsOfInterest, frame.FrameTime, frame.FrameTime, sliceEnd);
				return;
			}

			// The data fits into the current slice exactly.
			if (bufferEnd == sliceEnd)
			{
				// The slice is published as soon as the frame ends exactly on its boundary; the
				// next slice has no time frame and aligns to the next frame.
				AddBuffersToCurrentSlice(streamsOfInterest, frame.FrameTime, frame.FrameTime, sliceEnd);
				FireResult();
				currentSliceImpedanceCalculator = new CfmImpedanceSliceHistogramCalculator(this.timelineStreams, false);
				return;
			}

			// The data contains some samples for the nect time slice so we need to
			// divide the incoming buffer between to different time slices.
			DateTime bufferEndForCurrentSlice = AddBuffersToCurrentSlice(streamsOfInterest, frame.FrameTime, frame.FrameTime, sliceEnd);
			// The slice is published before the calculator is replaced, because FireResult reads
			// the current calculator.
			FireResult();
			// The new slice starts at the time where the first part stopped, so the leftover
			// samples fall into it and not into a fresh alignment.
			currentSliceImpedanceCalculator = new CfmImpedanceSliceHistogramCalculator(this.timelineStreams, bufferEndForCurrentSlice);

			// Continues with the second half of the buffer.
			AddBuffersToCurrentSlice(
				streamsOfInterest,
				frame.FrameTime,
				bufferEndForCurrentSlice,
				this.currentSliceImpedanceCalculator.TimeFrame.Start.Add(this.currentSliceImpedanceCalculator.TimeFrame.Period));
		}

		/// <summary>
		/// Adds the buffers to current histogram calculator.
		/// </summary>
		/// <param name="streamsOfInterest">List of data streams that we want to deliver to the current calculator.</param>
		/// <param name="frameStart">Timestamp indicating the beginning of the incoming CFM data frame.</param>
		/// <param name="cfmDataStart">Timestamp indicating the beginning of the CFM samples in the frame.</param>
		/// <param name="sliceEnd">Timestamp indicating the end of the destination time slice.</param>
		/// <returns>End of the last added buffer.</returns>
		private DateTime AddBuffersToCurrentSlice(Dictionary<string, CfmStream> streamsOfInterest,
			DateTime frameStart, DateTime cfmDataStart, DateTime sliceEnd)
		{
			// MinValue is returned when there are no streams; callers only reach here with at
			// least one stream.
			DateTime result = DateTime.MinValue;
			foreach (KeyValuePair<string, CfmStream> streamInfo in streamsOfInterest)
			{
				// Every stream returns an end time, but only the last stream's value is kept.
				// Equal counts and intervals are enforced earlier, so the streams end at the same
				// time.
				result = this.currentSliceImpedanceCalculator[streamInfo.Key].AddBuffer((CfmStreamImpedance)streamInfo.Value,
					frameStart, cfmDataStart, sliceEnd);
			}
			return result;
		}

		/// <summary>
		/// Gets the streams of interest from a data frame.
		/// </summary>
		/// <param name="frame">The data frame.</param>
		/// <param name="period">The CFM stream buffer time period.</param>
		/// <returns></returns>
		private Dictionary<string, CfmStream> GetStreamsOfInterest(CfmDataFrame frame, out TimeSpan period)
		{
			// Every stream in the result has the same sample count and buffer interval; otherwise
			// an ApplicationException ends processing of the frame.
			Dictionary<string, CfmStream> result = new Dictionary<string, CfmStream>();
			int numberOfBuffers = 0;
			// MaxValue marks "no period yet", and it stays that way when no configured stream is
			// present.
			period = TimeSpan.MaxValue;

			foreach (KeyValuePair<string, string> timeLineInfo in timelineStreams)
			{
				// The cast throws if a configured source name maps to a stream of another type in
				// the frame.
				CfmStreamImpedance tmpStream = (CfmStreamImpedance)frame[timeLineInfo.Key];
				if (tmpStream != null)
				{
					// Because keys come from the dictionary and are unique, this branch only fails
					// when the same key shows up again, and that cannot happen here.
					if (!result.ContainsKey(timeLineInfo.Key))
					{
						// Either the counts should match so let's check if this is the first time
						// we add a buffer to the dictionary.
						if (result.Count > 0)
						{
							if (tmpStream.Count != numberOfBuffers)
							{
								throw new ApplicationException("The frame can not contain buffers of different sizes. " + timeLineInfo.Key);
							}
						}
						else
						{
							numberOfBuffers = tmpStream.Count;
						}
						result.Add(timeLineInfo.Key, tmpStream);

						// Continue until all channels are processed.
						if (period != TimeSpan.MaxValue)
						{
							if (tmpStream.BufferInterval != period)
							{
								throw new ApplicationException("Impedance data buffers can not have different time periods");
							}
						}
						else
						{
							period = tmpStream.BufferInterval;
						}
					}
					else
					{
						throw new ApplicationException("The frame can not contain multiple instances of the same channel. " + timeLineInfo.Key);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Occurs when new data frame has been processed.
		/// </summary>
		public event EventHandler<CfmEventArgsDataFrame> DataProcessed;

		/// <summary>
		/// Prepares the unit to handle data sampling - sampling configuration
		/// is provided so the CFM unit knows where to look for the streams it
		/// needs to process.
		/// </summary>
		/// <remarks>This method is used to load all necessary configuration data into the object.</remarks>
		public void PrepareForSampling(byte savedConfigurationId, XmlDocument configuration)
		{
			// Clear the timize for new settings
			timelineStreams.Clear();

			// Load the processor configuration to demux and slice the CFM data.
			XmlNodeList timelineNodes = configuration.SelectNodes("DataPathConfiguration/Processors/CfmProcessingUnitImpedance/Channel");
			foreach (XmlNode node in timelineNodes)
			{
				// A duplicate source attribute makes Add throw, and a missing source or
				// destination attribute throws a NullReferenceException.
				timelineStreams.Add(node.Attributes["source"].InnerText, node.Attributes["destination"].InnerText);
			}

			// Initi the slice calculator.
			this.currentSliceImpedanceCalculator = new CfmImpedanceSliceHistogramCalculator(this.timelineStreams, true);
		}

		/// <summary>
		/// Lets the unit know that sampling stopped. This gives the unit a chance
		/// to let grid owner know that latent unit stopped sampling (DCFM or SGU)
		/// or do some clean-up of internal data buffers (generic ProcessingUnit).
		/// </summary>
		public void SamplingStopped()
		{
			// Send the last data slice - there will most probably be fewer hits than the
			// minimum hit count so this gives user a chance to see all slices.
			FireResult();
			// Setting the calculator to null makes ProcessDataFrame ignore frames until the next
			// PrepareForSampling.
			this.currentSliceImpedanceCalculator = null;
		}

		#endregion
	}
}
