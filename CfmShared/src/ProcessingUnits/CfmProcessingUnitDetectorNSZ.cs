/*
 * Feeds configured EEG channels into an NSZ detector and turns its output into clinical event
 * streams per channel, raised through DataProcessed. Each channel has a slot in demultiplexedSlots
 * holding its open clinical event. A start fires a stream with a one-slice interval and stores it
 * in the slot. While the slot is open, ResendEventsOnNewSlice lengthens that stream by one slice
 * and re-fires it as a heartbeat. An end fires the stored stream with its final duration and
 * clears the slot. Setup, impedance handling and detector locking follow the same sequence as the
 * other detector units: PrepareForSampling, GetChannels, then SamplingStopped.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Xml;
using NLog;
using CfmShared.Streams;
using CfmShared.Data;
using CfmShared.SharedSettings;
using RENTAVIA.CFM.Analyzers;

namespace CfmShared.ProcessingUnits
{
	[SuppressMessage("ReSharper", "InconsistentNaming")]
	internal class CfmProcessingUnitDetectorNSZ : ICfmProcessingUnit
	{
		#region Private classes

		/// <summary>
		/// Tracks one open clinical event. EventStartTime is the detector's begin time and
		/// FrameOriginationTime is the frame in which the start arrived. EventStream is the same
		/// object later mutated and re-fired for heartbeats and the end.
		/// </summary>
		private class DemulteplexedSlot
		{
			public DemulteplexedSlot(DateTime eventStartTime, DateTime frameOriginationTime, CfmStreamDetectorNSZ eventStream)
			{
				EventStartTime = eventStartTime;
				FrameOriginationTime = frameOriginationTime;
				EventStream = eventStream;
			}
			public DateTime EventStartTime { get; set; }
			public DateTime FrameOriginationTime { get; set; }
			public CfmStreamDetectorNSZ EventStream { get; set; }
		}

		#endregion

		private const double START_EVENT_CUTOFF_SECONDS = 15;

		#region Private fields
		protected static readonly Logger log = LogManager.GetCurrentClassLogger();

		private object m_lock = new object();
		private bool EnableNSZDetector = true;
		/// <summary>
		/// Keyed by EEG source name; a null value means no clinical event is open on that channel.
		/// GetChannels adds a key for every configured channel, which lets ProcessEvent use the
		/// indexer directly.
		/// </summary>
		private Dictionary<string, CfmProcessingUnitDetectorNSZ.DemulteplexedSlot> demultiplexedSlots = new Dictionary<string, CfmProcessingUnitDetectorNSZ.DemulteplexedSlot>();
		/// <summary>
		/// Maps an EEG stream id to its index in the detector's channel array, numbered in
		/// configuration order from 0.
		/// </summary>
		private Dictionary<string, int> eegNamesDictionary = new Dictionary<string, int>();
		/// <summary>
		/// Holds the same indices keyed by the impedance stream id derived from each EEG source.
		/// </summary>
		private Dictionary<string, int> impNamesDictionary = new Dictionary<string, int>();
		private bool IgnoreImpedanceValuesForNSZ;
		private IDetector m_Detector = null;
		/// <summary>
		/// Holds the latest impedance per channel index and is passed to the detector by reference;
		/// it stays null until SetCorrespondingImpedanceChannels runs.
		/// </summary>
		private double[] ImpedanceData = null;
		#endregion

		#region Public properties
		public ECfmProcessingUnitKind UnitKind
		{
			get { return ECfmProcessingUnitKind.Latent; }
		}

		public ECfmProcessingUnitType UnitType
		{
			get { return ECfmProcessingUnitType.Both; }
		}
		#endregion

		#region Events
		public event EventHandler<CfmEventArgsDataFrame> DataProcessed;
		#endregion

		#region Protected methods
		/// <summary>
		/// Wraps one event stream in a new frame stamped with cfmDataTime and raises it on a local
		/// copy of the handler.
		/// </summary>
		protected void FireResult(DateTime cfmDataTime, CfmStreamScoringEvent buffer)
		{
			CfmDataFrame resultFrame = new CfmDataFrame(cfmDataTime);
			resultFrame.AddStreamBuffer(buffer);
			EventHandler<CfmEventArgsDataFrame> handler = DataProcessed;
			if (handler != null)
			{
				handler(this, new CfmEventArgsDataFrame(resultFrame));
			}
		}
		#endregion

		#region Public methods
		public void ProcessDataFrame(CfmDataFrame frame)
		{
			// Detection runs before impedances are stored, so the detector sees impedances from
			// earlier frames.
			if (EnableNSZDetector)
			{
				ProcessData(frame);
				ProcessImpedance(frame);
			}
		}

		public void ProcessData(CfmDataFrame frame)
		{
			// One slot per configured channel. The samples are copied, and the frame is dropped
			// below if any configured channel is missing.
			double[][] data = new double[eegNamesDictionary.Count][];

			int streamChannel;
			foreach (CfmStream stream in frame)
			{
				if (eegNamesDictionary.TryGetValue(stream.StreamId, out streamChannel))
				{
					var streamEeg = (CfmStreamEeg)stream;
					double[] eegSamples = streamEeg.GetInternalData<double>();
					data[streamChannel] = new double[eegSamples.Length];
					for (int j = 0; j < eegSamples.Length; j++)
					{
						data[streamChannel][j] = eegSamples[j];
					}
				}
			}

			for (int i = 0; i < data.Length; i++) 
				if (data[i] == null) 
					return;

			DETECTOR_EVENT[] detectorOutput;
			// When DoDetect returns true but reports no events, nothing is fired and open slots
			// are not re-sent on this frame.
			if (DoDetect(frame.FrameTime.ToFileTimeUtc(), data, ImpedanceData, out detectorOutput))
			{
				if (detectorOutput.Length > 0)
				{
					for (int eventNumber = 0; eventNumber < detectorOutput.Length; eventNumber++)
					{
						// Each event is handled first and then logged at Trace level with its
						// type, subtype, times and raw channel indices.
						ProcessEvent(detectorOutput[eventNumber], frame.FrameTime);
						StringBuilder sb = new StringBuilder("Channels: ");
						foreach (uint channel in detectorOutput[eventNumber].chan)
						{
							sb.Append(channel);
							sb.Append(" ");
						}
						string eventDescription =
							string.Format(
								"Detectro NSZ ---- Event type: {0}; subtype: {1}; Start: {2}; End: {3}; {4}",
								detectorOutput[eventNumber].type, detectorOutput[eventNumber].subt,
								DateTime.FromFileTimeUtc(detectorOutput[eventNumber].begin),
								DateTime.FromFileTimeUtc(detectorOutput[eventNumber].end), sb.ToString());
						log.Trace(eventDescription);
					}
				}
			}
			else
			{
				// Only a false result from DoDetect, including the case of no open detector,
				// re-sends open events here.
				ResendEventsOnNewSlice(frame.FrameTime);
			}
		}
		/// <summary>
		/// Re-fires each open event whose elapsed time since its origination frame exceeds its
		/// current period, first adding one slice. With slice length L and period L, a frame 1.5L
		/// after origination gives period 2L; a frame at 2L fires nothing; one at 2.5L gives 3L.
		/// The period grows by at most one slice per call.
		/// </summary>
		private void ResendEventsOnNewSlice(DateTime frameDateTime)
		{
			foreach (var slot in demultiplexedSlots)
			{
				if (slot.Value != null)
				{
					TimeSpan sliceDiff = frameDateTime - slot.Value.FrameOriginationTime;
					if (sliceDiff > slot.Value.EventStream.TimeInterval.Period)
					{
						slot.Value.EventStream.SetInterval(slot.Value.EventStream.TimeInterval.Period + TimeSpan.FromSeconds(CfmWellKnownData.CFM_SLICE_LENGTH_SEC));
						slot.Value.EventStream.CurrentTrigger = CfmStreamDetectorNSZ.EventTrigger.StartOrHartbeat;
						FireResult(slot.Value.EventStartTime, slot.Value.EventStream);
					}
				}
			}
		}

		/// <summary>
		/// Each channel listed in the event is handled separately, so a multi-channel event yields
		/// one stream or slot update per channel.
		/// </summary>
		private void ProcessEvent(DETECTOR_EVENT detectorEvent, DateTime frameTime)
		{
			for(int i = 0; i < detectorEvent.chan.Length; i++)
			{
				DateTime eventBeginTime = DateTime.FromFileTimeUtc(detectorEvent.begin);
				TimeSpan eventDuration = DateTime.FromFileTimeUtc(detectorEvent.end) - DateTime.FromFileTimeUtc(detectorEvent.begin);
				CfmTimeInterval interval = new CfmTimeInterval(DateTime.FromFileTimeUtc(detectorEvent.begin), eventDuration);
				string channel = GetChannelNameFromNumber(detectorEvent.chan[i]);
				// An unknown index stops processing of all remaining channels of this event, not
				// just this one.
				if (channel == null)
				{
					log.Error("Couldn't find corresponding channel name");
					return;
				}

				// An end with no open slot is fired as a standalone End stream at the frame time.
				if (detectorEvent.type == EVENT_TYPE.CLINICAL_END && demultiplexedSlots[channel] == null)
				{
					CfmDetectorNSZData res = new CfmDetectorNSZData(new[] { channel }, detectorEvent.data, detectorEvent.type);
					CfmStreamDetectorNSZ clinicalEvent = new CfmStreamDetectorNSZ(interval, -1, res);
					clinicalEvent.CurrentTrigger = CfmStreamDetectorNSZ.EventTrigger.End;
					FireResult(frameTime, clinicalEvent);
				}
				else if (detectorEvent.type == EVENT_TYPE.CLINICAL_END && demultiplexedSlots[channel] != null)
				{
					// An end on an open slot reuses the stored stream, sets its duration to the
					// detector's, and fires it at its own start time. The slot is then cleared so
					// the next start opens a new one.
					CfmStreamDetectorNSZ clinicalEvent = demultiplexedSlots[channel].EventStream;
					clinicalEvent.SetInterval(eventDuration);
					clinicalEvent.CurrentTrigger = CfmStreamDetectorNSZ.EventTrigger.End;
					FireResult(clinicalEvent.TimeInterval.Start, clinicalEvent);
					demultiplexedSlots[channel] = null;									
				}
				else if (detectorEvent.type == EVENT_TYPE.CLINICAL_START && demultiplexedSlots[channel] == null)
				{
							// A start on a free slot gets a one-slice interval from its begin and
							// is stored together with the frame time that ResendEventsOnNewSlice
							// measures from. It is fired at the event begin.
							CfmDetectorNSZData res = new CfmDetectorNSZData(new[] { channel }, detectorEvent.data, detectorEvent.type);
							CfmTimeInterval slotInterval = new CfmTimeInterval(eventBeginTime, TimeSpan.FromSeconds(CfmWellKnownData.CFM_SLICE_LENGTH_SEC));
							CfmStreamDetectorNSZ clinicalEvent = new CfmStreamDetectorNSZ(slotInterval, -1, res);
							demultiplexedSlots[channel] = new DemulteplexedSlot(eventBeginTime, frameTime, clinicalEvent);
							clinicalEvent.CurrentTrigger = CfmStreamDetectorNSZ.EventTrigger.StartOrHartbeat;
							FireResult(eventBeginTime, clinicalEvent);					
				}
				else if (detectorEvent.type == EVENT_TYPE.CLINICAL_START && demultiplexedSlots[channel] != null)
				{
					// A repeated start on an open channel creates nothing new; it only runs the
					// heartbeat check, which covers all open slots, not just this channel.
					ResendEventsOnNewSlice(frameTime);
				}
				else
				{
					// Any other event type is sent as a helper stream stamped with the frame time.
					CfmDetectorHelperData helperData = new CfmDetectorHelperData(new[] { channel }, detectorEvent.data, detectorEvent.type);
					CfmStreamDetectorHelper helperEvent = new CfmStreamDetectorHelper(interval, -1, helperData);
					FireResult(frameTime, helperEvent);
				}
			}
		}

		/// <summary>
		/// Reverse lookup by linear scan of eegNamesDictionary. It returns the first name with that
		/// index, or null when none matches.
		/// </summary>
		private string GetChannelNameFromNumber(uint channelNumber)
		{
			string channel = null;
			foreach (var keyValuePair in eegNamesDictionary)
			{
				if (keyValuePair.Value == channelNumber)
				{
					channel = keyValuePair.Key;
					break;
				}
			}
			return channel;
		}
		
		

		private void ProcessImpedance(CfmDataFrame frame)
		{
			int streamChannel;
			foreach (CfmStream stream in frame)
			{
				if (impNamesDictionary.TryGetValue(stream.StreamId, out streamChannel))
				{
					CfmStreamDouble streamImp = (CfmStreamDouble)stream;
					// Only the first impedance sample is kept; zero is stored when impedance
					// checking is off.
					if (!IgnoreImpedanceValuesForNSZ)
					{
						ImpedanceData[streamChannel] = streamImp.GetInternalData<double>()[0];
					}
					else
					{
						ImpedanceData[streamChannel] = 0;
					}
				}
			}
		}
		#endregion

		[ExcludeFromCodeCoverage]
		public void PrepareForSampling(byte savedConfigurationId, XmlDocument configuration)
		{
			// Impedance is ignored if the user disabled NSZ impedance checking or the debug
			// fake-impedance setting is on.
			IgnoreImpedanceValuesForNSZ = !CommonUserSettings.EnableNSZImpedanceChecking || CommonDebugSettings.DebugFakeImpedance;
			// && binds tighter than ||, so the debug flag alone enables the detector; otherwise
			// both the global activation and the user setting are needed.
			EnableNSZDetector = CommonDebugSettings.DebugEnableNSZDetector || CommonGlobalSettings.ActivatedNSZDetector && CommonUserSettings.EnableNSZDetector;
			if (EnableNSZDetector)
			{
				GetChannels(savedConfigurationId, configuration);
			}
		}

		[ExcludeFromCodeCoverage]
		public void GetChannels(byte savedConfigurationId, XmlDocument configuration)
		{
			XmlNode frequencyNode = configuration.SelectSingleNode("DataPathConfiguration/SamplingFrequency/Frequency");
			double SamplingFrequency = Double.Parse(frequencyNode.Attributes["value"].InnerText);

			eegNamesDictionary.Clear();
			// Clearing here discards any clinical event still open from an earlier session;
			// nothing is fired for it.
			demultiplexedSlots.Clear();

			XmlNodeList sourceNodeCollection = configuration.SelectNodes("DataPathConfiguration/Processors/CfmProcessingUnitDetectorNSZ/Channel");

			CHANNEL_STRUCT[] channel_struct = new CHANNEL_STRUCT[sourceNodeCollection.Count];

			List<string> channelNames = new List<string>();
			for (int i = 0; i < sourceNodeCollection.Count; i++)
			{
				string channelName = sourceNodeCollection[i].Attributes["source"].InnerText;
				// Add throws ArgumentException on a duplicate source, in both dictionaries.
				eegNamesDictionary.Add(channelName, i);
				demultiplexedSlots.Add(channelName, null);
				channel_struct[i].frequency = SamplingFrequency;
				channel_struct[i].chtype = 0;
				channel_struct[i].status = 1;
				channel_struct[i].identification = Detector.StrToByteArray(sourceNodeCollection[i].Attributes["source"].InnerText);
				channelNames.Add(sourceNodeCollection[i].Attributes["source"].InnerText);				
			}

			// Settings are reloaded so sensitivity, impedance threshold and line frequency are
			// current.
			CommonUserSettings.Reload();
			PARAM_STRUCT[] paramStruct = new PARAM_STRUCT[3];

			paramStruct[0].id = (int)PARAM_STRUCT.ENUM_PARAM.PARAM_NSZDET_SENSITIVITY;
			paramStruct[0].value = CommonUserSettings.NSZDetectorSensitivity;
			paramStruct[1].id = (int)PARAM_STRUCT.ENUM_PARAM.PARAM_KOS_IMP;
			paramStruct[1].value = (int)CommonUserSettings.ImpedanceCautionTreshold;
			paramStruct[2].id = (int)PARAM_STRUCT.ENUM_PARAM.PARAM_KOS_LINE_FREQ;
			paramStruct[2].value = CommonUserSettings.DetectorLineFrequency;
			// Must follow the channel loop, because impedance names and indices come from
			// eegNamesDictionary.
			SetCorrespondingImpedanceChannels();
			InitDetector(channel_struct, paramStruct);

			string channelsInit = "";
			for (int i = 0; i < channelNames.Count; i++)
			{
				channelsInit += string.Format("{0} ", channelNames.ElementAt(i));
			}
			log.Debug("Init NSZ detector.Channels: {0}.", channelsInit);
		}

		/// <summary>
		/// Builds the impedance lookup from the EEG lookup and sizes ImpedanceData to match. Every
		/// "Eeg" in a source is replaced, so "XEeg1" maps to "XImpedance1" with the same index.
		/// </summary>
		private void SetCorrespondingImpedanceChannels()
		{
			impNamesDictionary.Clear();
			foreach (var channel in eegNamesDictionary)
			{
				impNamesDictionary.Add(channel.Key.Replace("Eeg", "Impedance"), channel.Value);
			}

			ImpedanceData = new double[impNamesDictionary.Count];
		}

		[ExcludeFromCodeCoverage]
		public void SamplingStopped()
		{
			DestroyDetector();
		}

		#region Detector methods
		/// <summary>
		/// Init Detector object 
		/// </summary>
		/// <param name="channel_struct">description of each channel</param>
		/// <param name="param_struct">detector parameters</param>
		private void InitDetector(CHANNEL_STRUCT[] channel_struct, PARAM_STRUCT[] param_struct)
		{
			// Serialized with DoDetect and DestroyDetector, so the detector is not in use while it
			// is being replaced.
			lock (m_lock)
			{
				m_Detector = new Detector();
				m_Detector.Open(ANTYPE.NSZDATA_DETECTOR, channel_struct, param_struct);
			}
		}

		private void DestroyDetector()
		{
			log.Debug("Destroy NSZ detector");
			lock (m_lock)
			{
				if (m_Detector != null)
				{
					m_Detector.Close();
					m_Detector = null;
				}
			}
		}

		/// <summary>
		/// Processing EEG data with the detector
		/// </summary>
		/// <param name="timestamp">timestamp as UTC file time</param>
		/// <param name="data">array of data for each channel</param>
		/// <param name="impedance">impedance value for each channel</param>
		/// <param name="detect">array of detected events</param>
		/// <returns>detection result</returns>
		private bool DoDetect(Int64 timestamp, double[][] data, double[] impedance, out DETECTOR_EVENT[] detect)
		{
			lock (m_lock)
			{
				// Preset so the out value is non-null when no open detector exists; false is
				// returned then, which sends ProcessData to ResendEventsOnNewSlice.
				detect = new DETECTOR_EVENT[1];
				if (m_Detector != null && m_Detector.IsOpen())
				{
					return m_Detector.ProcessData(timestamp, data, impedance, out detect);
				}
			}
			return false;
		}
		#endregion
	}
}
