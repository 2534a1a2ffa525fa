/*
 * Splits incoming CFM streams into consecutive time slices, builds a histogram slice for each and
 * forwards it through DataProcessed. PrepareForSampling reads source-to-destination stream pairs
 * from the configuration and starts a first-slice calculator. ProcessDataFrame picks the
 * configured streams out of each frame, checks they agree in length and period, and feeds their
 * samples to the current calculator, splitting a frame that crosses the slice end. FireResult
 * emits each finished slice, adds start-of-recording and detector markers after the first one, and
 * advances a persisted recording-time counter; SamplingStopped fires the last slice and drops the
 * calculator.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

using CfmShared;
using CfmShared.Data;
using CfmShared.Monitoring;
using CfmShared.Streams;


namespace CfmShared.ProcessingUnits
{
	internal class CfmProcessingUnitCfmTimeline : ICfmProcessingUnit
	{
		/// <summary>
		/// Source stream id to destination name; the keys decide which streams are read from each
		/// frame, and the whole map is handed to every new slice calculator.
		/// </summary>
		private Dictionary<string, string> timelineStreams = new Dictionary<string, string>();
		private static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
		private readonly CfmPerformanceCounterRecordingTime recordingTimeCounter = new CfmPerformanceCounterRecordingTime();
		/// <summary>
		/// Null before PrepareForSampling and after SamplingStopped; ProcessDataFrame ignores
		/// frames while it is null.
		/// </summary>
		private CfmTimelineSliceHistogramCalculator currentSliceHistogramCalculator;
		/// <summary>
		/// Culture used for every resource string in marker names and descriptions.
		/// </summary>
		private readonly CultureInfo messageCulture;
		/// <summary>
		/// Kept from PrepareForSampling and passed to CalculateCfmHistograms for every slice of the
		/// run.
		/// </summary>
		private byte savedConfigurationId;

		public CfmProcessingUnitCfmTimeline(CultureInfo messageCulture)
		{
			this.messageCulture = messageCulture;
			// The counter instance is created once here, before any slice can be fired, because
			// FireResult increments through recordingTimeCounter.Instance.
			recordingTimeCounter.CreateInstance(false);
		}

		private void FireResult()
		{
			// A null result is logged and dropped; the method returns before the recording-time
			// counter is advanced, so an omitted slice adds no time.
			CfmTimelineSlice resultOfSlice = currentSliceHistogramCalculator.CalculateCfmHistograms(savedConfigurationId);
			if (resultOfSlice == null)
			{
				log.Error("Attempt to propagate empty CFM timeline slice. Slice omitted");
				return;
			}

			CfmDataFrame resultFrame = new CfmDataFrame(resultOfSlice.TimeFrame.Start);
			log.Trace("------Frame ToForward Time: " + resultFrame.FrameTime.ToLongTimeString() + " NumberOfSamples :" + resultOfSlice["CrossCfmHistogram"].NumberOfSamples);
			// The slice goes out alone in its own frame stamped with the slice start, ahead of any
			// markers.
			FireResultFrame(new CfmStreamCfmTimeline(new CfmTimelineSlice[] { resultOfSlice }), resultOfSlice.TimeFrame);

			// Markers are emitted only with the first slice of a run, each in a separate frame at
			// the slice start; the recording marker always comes first, then one per activated
			// detector in the order RecogniZe, BPC, IBI.
			if (resultOfSlice.IsFirstSlice)
			{
				var recordingMarkerText = Properties.Resources.ResourceManager.GetString("MarkerNameStartOfRecording", messageCulture);

				var recordingMarkerDesc = CompileRecordingMarkerDescription();
				var recordingMarker = new CfmStreamMarkers(
						resultOfSlice.TimeFrame, int.MaxValue,
						new CfmMarkerData(recordingMarkerText, recordingMarkerDesc));
				FireResultFrame(recordingMarker, resultOfSlice.TimeFrame);

				if (SharedSettings.CommonGlobalSettings.ActivatedNSZDetector)
				{
					var recogniZeMarkerText = Properties.Resources.ResourceManager.GetString("MarkerNameRecogniZe", messageCulture);
					var recogniZeMarkerDesc = CompileRecogniZeMarkerDescription();
					var recogniZeMarker = new CfmStreamMarkers(
							resultOfSlice.TimeFrame, int.MaxValue,
							new CfmMarkerData(recogniZeMarkerText, recogniZeMarkerDesc));
					FireResultFrame(recogniZeMarker, resultOfSlice.TimeFrame);
				}

				if (SharedSettings.CommonGlobalSettings.ActivatedBPCDetector)
				{
					var bpcMarkerText = Properties.Resources.ResourceManager.GetString("MarkerNameBPC", messageCulture);
					var bpcMarkerDesc = CompileBPCMarkerDescription();
					var bpcMarker = new CfmStreamMarkers(
						resultOfSlice.TimeFrame, int.MaxValue,
						new CfmMarkerData(bpcMarkerText, bpcMarkerDesc));
					FireResultFrame(bpcMarker, resultOfSlice.TimeFrame);
				}
				if (SharedSettings.CommonGlobalSettings.ActivatedIBIDetector)
				{
					var ibiMarkerText = Properties.Resources.ResourceManager.GetString("MarkerNameIBI", messageCulture);
					var ibiMarkerDesc = CompileIBIMarkerDescription();
					var ibiMarker = new CfmStreamMarkers(
						resultOfSlice.TimeFrame, int.MaxValue,
						new CfmMarkerData(ibiMarkerText, ibiMarkerDesc));
					FireResultFrame(ibiMarker, resultOfSlice.TimeFrame);
				}
			}

			// update recording time performance counter
			recordingTimeCounter.Instance.IncrementBy(resultOfSlice.TimeFrame.Period.Ticks);
			// The increment above is in ticks, so a 10 s slice adds 100,000,000 (10 × 10,000,000);
			// persisting after every slice keeps the stored total in step with emitted slices.
			recordingTimeCounter.Persist();
		}

		/// <summary>
		/// Takes the filter mode from user settings when user control of filtering is on, otherwise
		/// from debug settings; mode 0 yields an empty description and mode 3 yields "XB(3)".
		/// </summary>
		private string CompileRecordingMarkerDescription()
		{
			var description = string.Empty;
			// Indicate the state of filtering
			int filter = 0;
			if (SharedSettings.CommonGlobalSettings.EnableUserControlOfFiltering)
			{
				filter = SharedSettings.CommonUserSettings.EegFilterAlgorithm;
			}
			else
			{
				filter = SharedSettings.CommonDebugSettings.DebugEegFilterAlgorithm;
			}
			if (filter != 0)
				//Indicate that XBand filtering is active and the "mode"
				description = string.Format("XB({0})", filter);
			return description;
		}

		private string CompileRecogniZeMarkerDescription()
		{
			var description = string.Empty;
			// The localized format receives three arguments: detector state label, threshold text
			// and impedance setting.
			var formatString = Properties.Resources.ResourceManager.GetString("RecogniZeMarkerDescFormat", messageCulture);

			string detectorEnabled;
			if (SharedSettings.CommonUserSettings.EnableNSZDetector)
				detectorEnabled = Properties.Resources.ResourceManager.GetString("RecogniZeEnabledLabel", messageCulture);
			else
				detectorEnabled = Properties.Resources.ResourceManager.GetString("RecogniZeDisabledLabel", messageCulture);

			string threshold;
			// Sensitivity 0 to 2 maps to localized threshold descriptions, 3 to a fixed amplitude
			// text, and any other value to "***".
			switch (SharedSettings.CommonUserSettings.NSZDetectorSensitivity)
			{
				case 0:
					threshold = Properties.Resources.ResourceManager.GetString("DefaultDetectionThresholdDesc", messageCulture);
					break;
				case 1:
					threshold = Properties.Resources.ResourceManager.GetString("MediumDetectionThresholdDesc", messageCulture);
					break;
				case 2:
					threshold = Properties.Resources.ResourceManager.GetString("LowDetectionThresholdDesc", messageCulture);
					break;

				case 3:
					threshold = "25.0 µV p-p";
					break;

				default:
					threshold = "***";
					break;
			}

			string impedanceEnabled;
			// The caution threshold is cast to int, which truncates, so 12.7 is shown as "12";
			// with checking off the disabled label is shown instead.
			if (SharedSettings.CommonUserSettings.EnableNSZImpedanceChecking)
				impedanceEnabled = string.Format("{0}", (int)SharedSettings.CommonUserSettings.ImpedanceCautionTreshold);
			else
				impedanceEnabled = Properties.Resources.ResourceManager.GetString("RecogniZeDisabledLabel", messageCulture);

			description = string.Format(formatString, detectorEnabled, threshold, impedanceEnabled);

			return description;
		}

		/// <summary>
		/// Same pattern as the RecogniZe description with two format arguments, detector state and
		/// impedance setting, reusing the RecogniZe enabled and disabled labels.
		/// </summary>
		private string CompileBPCMarkerDescription()
		{
			var description = string.Empty;
			var formatString = Properties.Resources.ResourceManager.GetString("BPCMarkerDescFormat", messageCulture);

			string detectorEnabled;
			if (SharedSettings.CommonUserSettings.EnableBPCDetector)
				detectorEnabled = Properties.Resources.ResourceManager.GetString("RecogniZeEnabledLabel", messageCulture);
			else
				detectorEnabled = Properties.Resources.ResourceManager.GetString("RecogniZeDisabledLabel", messageCulture);

			string impedanceEnabled;
			if (SharedSettings.CommonUserSettings.EnableBPCImpedanceChecking)
				impedanceEnabled = string.Format("{0}", (int)SharedSettings.CommonUserSettings.ImpedanceCautionTreshold);
			else
				impedanceEnabled = Properties.Resources.ResourceManager.GetString("RecogniZeDisabledLabel", messageCulture);

			description = string.Format(formatString, detectorEnabled, impedanceEnabled);

			return description;
		}

		/// <summary>
		/// Same pattern with a third argument packing four IBI settings into one bracketed text.
		/// </summary>
		private string CompileIBIMarkerDescription()
		{
			var description = string.Empty;
			var formatString = Properties.Resources.ResourceManager.GetString("IBIMarkerDescFormat", messageCulture);

			string detectorEnabled;
			if (SharedSettings.CommonUserSettings.EnableIBIDetector)
				detectorEnabled = Properties.Resources.ResourceManager.GetString("RecogniZeEnabledLabel", messageCulture);
			else
				detectorEnabled = Properties.Resources.ResourceManager.GetString("RecogniZeDisabledLabel", messageCulture);

			string impedanceEnabled;
			if (SharedSettings.CommonUserSettings.EnableIBIImpedanceChecking)
				impedanceEnabled = string.Format("{0}", (int)SharedSettings.CommonUserSettings.ImpedanceCautionTreshold);
			else
				impedanceEnabled = Properties.Resources.ResourceManager.GetString("RecogniZeDisabledLabel", messageCulture);

			string IBIIndicationThreshold = string.Empty;
			double _IBIDuration = SharedSettings.CommonUserSettings.IBIDetectorIBIDuration;
			double _maxIBIAmp = SharedSettings.CommonUserSettings.IBIDetectorMaxIBIAmp;
			double _minBurstAmp = SharedSettings.CommonUserSettings.IBIDetectorMinBurstAmp;
			double _minBurstDuration = SharedSettings.CommonUserSettings.IBIDetectorMinBurstDuration;
			// string.Format here uses the current thread culture, not messageCulture, so 2, 10.5,
			// 25 and 0.5 become "(2|10.5|25|0.5)" under an invariant-style culture but
			// "(2|10,5|25|0,5)" under one with a decimal comma.
			IBIIndicationThreshold = string.Format("({0}|{1}|{2}|{3})", _IBIDuration, _maxIBIAmp, _minBurstAmp, _minBurstDuration);

			description = string.Format(formatString, detectorEnabled, impedanceEnabled, IBIIndicationThreshold);

			return description;
		}

		/// <summary>
		/// Wraps one stream in a new frame at timeFrame.Start and raises DataProcessed
		/// synchronously; with no subscribers the frame is dropped. The handler is copied to a
		/// local so an unsubscribe between the check and the call cannot leave it null.
		/// </summary>
		private void FireResultFrame(CfmStream stream, CfmTimeInterval timeFrame)
		{
			CfmDataFrame resultFrame = new CfmDataFrame(timeFrame.Start);
			resultFrame.AddStreamBuffer(stream);
			EventHandler<CfmEventArgsDataFrame> handler = DataProcessed;
			if (handler != null)
			{
				handler(this, new CfmEventArgsDataFrame(resultFrame));
			}
		}

		#region ICfmProcessingUnit Members

		public ECfmProcessingUnitKind UnitKind
		{
			get { return ECfmProcessingUnitKind.Latent; }
		}

		public ECfmProcessingUnitType UnitType
		{
			get { return ECfmProcessingUnitType.External; }
		}

		/// <summary>
		/// Frames are ignored while there is no calculator, and also when none of the configured
		/// streams appears in them.
		/// </summary>
		public void ProcessDataFrame(CfmDataFrame frame)
		{
			if (currentSliceHistogramCalculator != null)
			{
				TimeSpan framePeriod;
				Dictionary<string, CfmStream> streamsOfInterest = GetStreamsOfInterest(frame, out framePeriod);

				//Calculate histograms if there is at lease one stream with data
				if (streamsOfInterest.Count > 0)
				{
					CalculateHistograms(frame, framePeriod, streamsOfInterest);
				}
			}
		}

		/// <summary>
		/// The first frame with data fixes the time frame of a calculator that has none. Example
		/// with a slice ending at 10:00:10 and a 1 s period: a frame at 10:00:08 ends at 10:00:09
		/// and goes wholly into this slice; one at 10:00:09 ends exactly at the slice end, so the
		/// slice is fired and a new one starts unset until the next frame; one at 10:00:09.5 is
		/// added up to the end, the slice fired, and the rest fed into a slice starting where
		/// copying stopped.
		/// </summary>
		private void CalculateHistograms(CfmDataFrame frame, TimeSpan framePeriod, Dictionary<string, CfmStream> streamsOfInterest)
		{
			if (currentSliceHistogramCalculator.TimeFrame == null)
			{
				currentSliceHistogramCalculator.SetTimeFrameFromCfmData(frame.FrameTime);
			}

			DateTime frameEnd = frame.FrameTime + framePeriod;
			DateTime sliceEnd = currentSliceHistogramCalculator.TimeFrame.Start + currentSliceHistogramCalculator.TimeFrame.Period;

			// frame is totaly inside slice
			if (frameEnd < sliceEnd)
			{
				AddBuffersToCurrentSlice(streamsOfInterest, frame.FrameTime, frame.FrameTime, sliceEnd);
			}
			// we reached the end of slice
			else if (frameEnd == sliceEnd)
			{
				AddBuffersToCurrentSlice(streamsOfInterest, frame.FrameTime, frame.FrameTime, sliceEnd);
				FireResult();
				currentSliceHistogramCalculator = new CfmTimelineSliceHistogramCalculator(timelineStreams, false);
			}
			// we should proceed to next slice
			else
			{
				DateTime eegCfmDataStart = AddBuffersToCurrentSlice(streamsOfInterest, frame.FrameTime, frame.FrameTime, sliceEnd);

				FireResult();
				currentSliceHistogramCalculator = new CfmTimelineSliceHistogramCalculator(timelineStreams, eegCfmDataStart);

				// use frame to propagate the rest of it to next slice
				AddBuffersToCurrentSlice(streamsOfInterest, frame.FrameTime, eegCfmDataStart, currentSliceHistogramCalculator.TimeFrame.Start + currentSliceHistogramCalculator.TimeFrame.Period);
			}
		}

		/// <summary>
		/// Feeds every stream its samples and returns the end time reported by the last one;
		/// ProcessDataFrame only calls in with at least one stream, so DateTime.MinValue comes back
		/// only if that guard changes. GetStreamsOfInterest has checked that all streams share
		/// length and period.
		/// </summary>
		private DateTime AddBuffersToCurrentSlice(Dictionary<string, CfmStream> streamsOfInterest, DateTime frameStart, DateTime eegDataStartInBuffer, DateTime sliceEnd)
		{
			DateTime result = DateTime.MinValue;
			foreach (var item in streamsOfInterest)
			{
				result = currentSliceHistogramCalculator[item.Key].AddBuffer((CfmStreamCfm)item.Value, frameStart, eegDataStartInBuffer, sliceEnd);
			}
			return result;
		}

		/// <summary>
		/// Collects the configured streams present in the frame, keyed by source id, and reports
		/// their common buffer interval through period, which stays TimeSpan.MaxValue when none is
		/// present.
		/// </summary>
		private Dictionary<string, CfmStream> GetStreamsOfInterest(CfmDataFrame frame, out TimeSpan period)
		{
			Dictionary<string, CfmStream> streamsOfInterest = new Dictionary<string, CfmStream>();

			int frameSizeOfBoundCfmBufferStreams = 0;
			period = TimeSpan.MaxValue;

			// retrieve channels from the bunch
			foreach (KeyValuePair<string, string> de in timelineStreams)
			{
				// Absent streams are skipped by the null check; a stream of another type under a
				// configured id makes the cast throw.
				CfmStreamCfm stream = (CfmStreamCfm)frame[de.Key];
				if (stream != null)
				{
					if (!streamsOfInterest.ContainsKey(de.Key))
					{
						if (streamsOfInterest.Count > 0)
						{
							// The first stream found sets the expected sample count; if it has 32
							// samples, a later one with 31 throws ApplicationException.
							if (stream.Count != frameSizeOfBoundCfmBufferStreams)
							{
								throw new ApplicationException("Cfm datastreams in the same bunch can not have different length. " + de.Key);
							}
						}
						else
							frameSizeOfBoundCfmBufferStreams = stream.Count;

						streamsOfInterest.Add(de.Key, stream);

						if (period != TimeSpan.MaxValue)
						{
							// Likewise the first stream's BufferInterval becomes the frame period,
							// and any mismatch throws.
							if (stream.BufferInterval != period)
								throw new ApplicationException("CFM data buffers can not have differment time periods");
						}
						else
							period = stream.BufferInterval;
					}
					else
						throw new ApplicationException("The frame can not contain repeating streams. " + de.Key);
				}
			}

			return streamsOfInterest;
		}

		#endregion

		/// <summary>
		/// Raised once per emitted frame, for slice frames and marker frames alike.
		/// </summary>
		public event EventHandler<CfmEventArgsDataFrame> DataProcessed;

		/// <summary>
		/// Resets the stream map and starts a fresh first-slice calculator, replacing any slice in
		/// progress without firing it; a repeated source attribute makes Dictionary.Add throw.
		/// </summary>
		public void PrepareForSampling(byte savedConfigurationId, System.Xml.XmlDocument configuration)
		{
			timelineStreams.Clear();
			this.savedConfigurationId = savedConfigurationId;

			XmlNodeList nl = configuration.SelectNodes("DataPathConfiguration/Processors/CfmProcessingUnitCfmTimeline/Channel");
			foreach (XmlNode node in nl)
			{
				timelineStreams.Add(node.Attributes["source"].InnerText, node.Attributes["destination"].InnerText);
			}

			currentSliceHistogramCalculator = new CfmTimelineSliceHistogramCalculator(timelineStreams, true);
		}

		/// <summary>
		/// Fires whatever the current slice holds before dropping the calculator; it uses the
		/// calculator without a null check, so PrepareForSampling must have run first.
		/// </summary>
		public void SamplingStopped()
		{
			FireResult();

			// destroy current slice histograms calculator
			currentSliceHistogramCalculator = null;
		}
	}
}
