/*
 * Feeds the configured EEG channels of each incoming data frame into an IBI detector and raises
 * each detected event as a single-stream result frame through DataProcessed. PrepareForSampling
 * reads the settings and, when the detector is enabled, calls GetChannels. GetChannels maps
 * channel sources to detector indices, derives the matching impedance stream names and opens the
 * detector. SamplingStopped closes it. ProcessDataFrame runs detection before it stores the
 * frame's impedance values, so detection on a frame sees impedances captured from earlier frames.
 * Access to the detector object is serialized on m_lock, while the dictionaries and ImpedanceData
 * are shared without it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security;
using System.Xml;
using NLog;
using CfmShared.Streams;
using CfmShared.Data;
using CfmShared.SharedSettings;
using RENTAVIA.CFM.Analyzers;


namespace CfmShared.ProcessingUnits
{
	[SuppressMessage("ReSharper", "InconsistentNaming")]
	internal class CfmProcessingUnitDetectorIBI : ICfmProcessingUnit
	{
		#region Private fields
		protected static readonly Logger log = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Guards creating, using and closing m_Detector, so DoDetect never runs alongside Open or
		/// Close on another thread.
		/// </summary>
		private object m_lock = new object();
		/// <summary>
		/// Starts true and is recomputed by PrepareForSampling. Before that, frames still reach
		/// ProcessData, but with empty dictionaries and no detector DoDetect returns false and
		/// nothing is fired.
		/// </summary>
		private bool EnableIBIDetector = true;
		/// <summary>
		/// Maps an EEG stream id (a Channel node's source attribute) to its index in the detector's
		/// channel array, numbered in configuration order from 0.
		/// </summary>
		private Dictionary<string, int> eegNamesDictionary = new Dictionary<string, int>();
		/// <summary>
		/// Holds the same indices as eegNamesDictionary, keyed by the impedance stream id derived
		/// from each EEG source.
		/// </summary>
		private Dictionary<string, int> impNamesDictionary = new Dictionary<string, int>();
		private bool IgnoreImpedanceValuesForIBI;
		private IDetector m_Detector = null;
		/// <summary>
		/// Holds the latest impedance per channel index and is handed to the detector by reference
		/// on every call. It stays null until SetCorrespondingImpedanceChannels allocates it.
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
		/// Wraps one event stream in a new frame stamped with cfmDataTime. Copying the handler to a
		/// local first keeps the null check and the call on the same delegate even if subscribers
		/// change in between.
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
		/// <summary>
		/// The order matters: detection runs first, so this frame's impedances only reach the
		/// detector on the next frame.
		/// </summary>
		public void ProcessDataFrame(CfmDataFrame frame)
		{
			if (EnableIBIDetector)
			{
				ProcessData(frame);
				ProcessImpedance(frame);
			}
		}

		public void ProcessData(CfmDataFrame frame)
		{
			// One slot per configured channel, filled at the index stored in eegNamesDictionary.
			double[][] data = new double[eegNamesDictionary.Count][];

			int streamChannel;
			foreach (CfmStream stream in frame)
			{
				if (eegNamesDictionary.TryGetValue(stream.StreamId, out streamChannel))
				{
					// The cast throws InvalidCastException if a stream whose id matches a
					// configured source is not a CfmStreamEeg.
					var streamEeg = (CfmStreamEeg)stream;
					double[] eegSamples = streamEeg.GetInternalData<double>();
					// The samples are copied into a new array, so the detector receives this array
					// rather than the one returned by GetInternalData.
					data[streamChannel] = new double[eegSamples.Length];
					for (int j = 0; j < eegSamples.Length; j++)
					{
						data[streamChannel][j] = eegSamples[j];
					}
				}
			}

			// Detection needs every configured channel. If, for example, 4 channels are configured
			// and the frame carries only 3 of them, the whole frame is skipped and nothing is
			// fired.
			for (int i = 0; i < data.Length; i++) 
				if (data[i] == null) 
					return;

			DETECTOR_EVENT[] detectorOutput;
			// The frame time is passed as a UTC file time, in 100-ns ticks. Because of
			// short-circuiting, detectorOutput.Length is only read when DoDetect returned true.
			if (DoDetect(frame.FrameTime.ToFileTimeUtc(), data, ImpedanceData, out detectorOutput) && detectorOutput.Length > 0)
			{
				for (int eventNumber = 0; eventNumber < detectorOutput.Length; eventNumber++)
				{					
					// Start is the event's begin and the duration is end minus begin; begin and
					// end 20,000,000 ticks apart give a 2-second interval.
					CfmTimeInterval interval = new CfmTimeInterval(DateTime.FromFileTimeUtc(detectorOutput[eventNumber].begin), 
						DateTime.FromFileTimeUtc(detectorOutput[eventNumber].end) - DateTime.FromFileTimeUtc(detectorOutput[eventNumber].begin));

					// Translates the detector's channel indices back to source names by scanning
					// eegNamesDictionary. Indices with no match are dropped, and the names keep
					// the order of chan.
					List<string> channels = new List<string>();
					for (int i = 0; i < detectorOutput[eventNumber].chan.Length; i++)					
						foreach (var eegName in eegNamesDictionary)
							if (detectorOutput[eventNumber].chan[i] == eegName.Value)
								channels.Add(eegName.Key);

					// Only IBI_END becomes an IBI stream; every other event type is sent as a
					// helper stream. Both kinds are stamped with the frame time, not the event
					// begin.
					if (detectorOutput[eventNumber].type == EVENT_TYPE.IBI_END)
					{
						CfmDetectorIBIData res = new CfmDetectorIBIData(channels.ToArray(), detectorOutput[eventNumber].data, detectorOutput[eventNumber].type);
						CfmStreamDetectorIBI clinicalEvent = new CfmStreamDetectorIBI(interval, -1, res);
						FireResult(frame.FrameTime, clinicalEvent);
					}
					else
					{
						CfmDetectorHelperData helperData = new CfmDetectorHelperData(channels.ToArray(), detectorOutput[eventNumber].data, detectorOutput[eventNumber].type);
						CfmStreamDetectorHelper helperEvent = new CfmStreamDetectorHelper(interval, -1, helperData);
						FireResult(frame.FrameTime, helperEvent);
					}					
				}
			}
		}

		private void ProcessImpedance(CfmDataFrame frame)
		{
			int streamChannel;
			foreach (CfmStream stream in frame)
			{
				if (impNamesDictionary.TryGetValue(stream.StreamId, out streamChannel))
				{
					CfmStreamDouble streamImp = (CfmStreamDouble)stream;
					if (!IgnoreImpedanceValuesForIBI)
					{
						// Only the first sample of the impedance stream is kept.
						ImpedanceData[streamChannel] = streamImp.GetInternalData<double>()[0];
					}
					else
					{
						// With impedance checking off, zero is stored, so the detector still gets
						// one value per channel.
						ImpedanceData[streamChannel] = 0;
					}
				}
			}
		}
		#endregion

		[ExcludeFromCodeCoverage]
		public void PrepareForSampling(byte savedConfigurationId, XmlDocument configuration)
		{
			// Impedance is ignored if the user disabled the check or the debug fake-impedance
			// setting is on.
			IgnoreImpedanceValuesForIBI = !CommonUserSettings.EnableIBIImpedanceChecking || CommonDebugSettings.DebugFakeImpedance;
			// && binds tighter than ||, so the debug flag alone enables the detector; otherwise
			// both the global activation and the user setting are needed.
			EnableIBIDetector = CommonDebugSettings.DebugEnableIBIDetector || CommonGlobalSettings.ActivatedIBIDetector && CommonUserSettings.EnableIBIDetector;
			if (EnableIBIDetector)
			{
				GetChannels(savedConfigurationId, configuration);
			}
		}

		[ExcludeFromCodeCoverage]
		public void GetChannels(byte savedConfigurationId, XmlDocument configuration)
		{
			// Throws if the frequency node or its value attribute is missing. Double.Parse uses
			// the current culture.
			XmlNode frequencyNode = configuration.SelectSingleNode("DataPathConfiguration/SamplingFrequency/Frequency");
			double SamplingFrequency = Double.Parse(frequencyNode.Attributes["value"].InnerText);

			eegNamesDictionary.Clear();
			XmlNodeList sourceNodeCollection = configuration.SelectNodes("DataPathConfiguration/Processors/CfmProcessingUnitDetectorIBI/Channel");

			CHANNEL_STRUCT[] channel_struct = new CHANNEL_STRUCT[sourceNodeCollection.Count];

			List<string> channelNames = new List<string>();
			for (int i = 0; i < sourceNodeCollection.Count; i++)
			{
				// Add throws ArgumentException if two Channel nodes share a source, so sources
				// must be unique.
				eegNamesDictionary.Add(sourceNodeCollection[i].Attributes["source"].InnerText, i);
				channel_struct[i].frequency = SamplingFrequency;
				channel_struct[i].chtype = 0;
				channel_struct[i].status = 1;
				channel_struct[i].identification = Detector.StrToByteArray(sourceNodeCollection[i].Attributes["source"].InnerText);
				channelNames.Add(sourceNodeCollection[i].Attributes["source"].InnerText);				
			}

			// Settings are reloaded so the parameters below read current values.
			CommonUserSettings.Reload();
			PARAM_STRUCT[] paramStruct = new PARAM_STRUCT[6];

			paramStruct[0].id = (int)PARAM_STRUCT.ENUM_PARAM.PARAM_KOS_IMP;
			paramStruct[0].value = (int)CommonUserSettings.ImpedanceCautionTreshold;
			paramStruct[1].id = (int)PARAM_STRUCT.ENUM_PARAM.PARAM_KOS_LINE_FREQ;
			paramStruct[1].value = CommonUserSettings.DetectorLineFrequency;
			paramStruct[2].id = (int)PARAM_STRUCT.ENUM_PARAM.PARAM_IBIDET_IBI_DUR;
			paramStruct[2].value = (int)CommonUserSettings.IBIDetectorIBIDuration;
			paramStruct[3].id = (int)PARAM_STRUCT.ENUM_PARAM.PARAM_IBIDET_MAX_IBI_AMP;
			paramStruct[3].value = (int)CommonUserSettings.IBIDetectorMaxIBIAmp;
			paramStruct[4].id = (int)PARAM_STRUCT.ENUM_PARAM.PARAM_IBIDET_MIN_BURST_AMP;
			paramStruct[4].value = (int)CommonUserSettings.IBIDetectorMinBurstAmp;
			paramStruct[5].id = (int)PARAM_STRUCT.ENUM_PARAM.PARAM_IBIDET_MIN_BURST_DUR;
			// The minimum burst duration is scaled by 10 before truncation, so 1.25 becomes 12.
			paramStruct[5].value = (int)(CommonUserSettings.IBIDetectorMinBurstDuration*10);

			// Must run after eegNamesDictionary is filled, because impedance names and indices are
			// derived from it.
			SetCorrespondingImpedanceChannels();
			InitDetector(channel_struct, paramStruct);

			string channelsInit = "";
			for (int i = 0; i < channelNames.Count; i++)
			{
				channelsInit += string.Format("{0} ",channelNames.ElementAt(i));
			}
			log.Debug("Init IBI detector.Channels: {0}.", channelsInit);
		}

		/// <summary>
		/// Builds the impedance lookup from the EEG lookup and sizes ImpedanceData to match.
		/// Replace changes every "Eeg" in a source, so "XEeg1" becomes "XImpedance1", with the same
		/// index.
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
			lock (m_lock)
			{
				m_Detector = new Detector();
				m_Detector.Open(ANTYPE.IBIDATA_DETECTOR, channel_struct, param_struct);
			}
		}

		private void DestroyDetector()
		{
			log.Debug("Destroy IBI detector");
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
				// Preset to a one-element array so the out value is non-null even when no open
				// detector exists; in that case false is returned and ProcessData ignores it.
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
