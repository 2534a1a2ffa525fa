/*
 * Turns configured EEG streams of each frame into CFM streams with one analyzer per channel.
 * PrepareForSampling maps each configured source stream id to a destination name and channel
 * index, then creates and opens that many analyzers. ProcessDataFrame runs each matching stream
 * through the analyzer at its index and, when any output is non-empty, raises DataProcessed once
 * with a new frame at the original frame time holding all of it. SamplingStopped closes and drops
 * the analyzers; a private lock keeps analysis, setup and teardown from overlapping.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using CfmShared.Data;
using CfmShared.Streams;

using RENTAVIA.CFM.Analyzers;



namespace CfmShared.ProcessingUnits
{
	internal class CfmProcessingUnitCfmDataStream : ICfmProcessingUnit
	{
		public static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

		internal class NameIndexPair
		{
			public readonly string Name;
			public readonly int Index;

			public NameIndexPair(string name, int index)
			{
				Name = name;
				Index = index;
			}
		}
		private Dictionary<string, NameIndexPair> eegNamesDictionary = new Dictionary<string, NameIndexPair>();

		private Object m_lock = new Object();
		private IAnalyzer[] m_Analyzer;

		public CfmProcessingUnitCfmDataStream() { }

		#region Implementation of ICfmProcessingUnit

		public ECfmProcessingUnitKind UnitKind { get { return ECfmProcessingUnitKind.Latent; } }
		public ECfmProcessingUnitType UnitType { get { return ECfmProcessingUnitType.Internal; } }

		public void ProcessDataFrame(CfmDataFrame frame)
		{
			CfmDataFrame results = null;

			foreach (CfmStream stream in frame)
			{
				NameIndexPair nameIndexPair;
				if (eegNamesDictionary.TryGetValue(stream.StreamId, out nameIndexPair))
				{
					// Configured sources must be CfmStreamEeg; another stream type under such an
					// id makes the cast throw.
					CfmStreamEeg cfmStreamEeg = (CfmStreamEeg)stream;
					double[] eegdata = cfmStreamEeg.GetInternalData<double>();
					double[] cfmdata;
					// DoAnalyze's boolean result is not checked; only the length of cfmdata
					// decides whether a stream is forwarded.
					DoAnalyze(nameIndexPair.Index, eegdata, out cfmdata);

					if (cfmdata.Length != 0)
					{
						if (results == null)
							results = new CfmDataFrame(frame.FrameTime);

						results.AddStreamBuffer(new CfmStreamCfm(nameIndexPair.Name, cfmdata));
					}
				}
			}

			// propagate results
			EventHandler<CfmEventArgsDataFrame> handler = DataProcessed;
			if (handler != null && results != null)
			{
				handler(this, new CfmEventArgsDataFrame(results));
			}
		}


		public event EventHandler<CfmEventArgsDataFrame> DataProcessed;

		public void PrepareForSampling(byte savedConfigurationId, System.Xml.XmlDocument configuration)
		{
			eegNamesDictionary.Clear();
			// Each Channel node needs source and destination attributes, and a repeated source
			// makes Dictionary.Add throw; the node's position becomes its analyzer's index.
			XmlNodeList channelNodes = configuration.SelectNodes("DataPathConfiguration/Processors/CfmProcessingUnitCfmDataStream/Channel");

			// add elements into name-translation dictionary
			for (int n = 0; n < channelNodes.Count; ++n)
				eegNamesDictionary.Add(channelNodes[n].Attributes["source"].InnerText, new NameIndexPair(channelNodes[n].Attributes["destination"].InnerText, n));

			InitAnalyzers(eegNamesDictionary.Count);
		}

		public void SamplingStopped()
		{
			DestroyAnalyzers();
		}
		#endregion


		private void InitAnalyzers(int count)
		{
			log.Debug("Init analyzers...");

			lock (m_lock)
			{
				// Analyzers are built only when the array is null; otherwise the existing ones are
				// reopened as they are.
				if (m_Analyzer == null)
				{
					m_Analyzer = new Analyzer[count];
					for (int n = 0; n < m_Analyzer.Length; ++n)
						m_Analyzer[n] = new Analyzer();
				}

				// Open each analyzer
				if (m_Analyzer != null)
					for (int n = 0; n < m_Analyzer.Length; ++n)
						m_Analyzer[n].Open(ANTYPE.CFMDATA_ANALYZER, null);
			}
		}

		private void DestroyAnalyzers()
		{
			log.Debug("Destroy analyzers...");

			lock (m_lock)
			{
				if (m_Analyzer != null)
				{
					for (int n = 0; n < m_Analyzer.Length; ++n)
					{
						m_Analyzer[n].Close();
						m_Analyzer[n] = null;
					}

					m_Analyzer = null;
				}
			}
		}

		private bool DoAnalyze(int idx, double[] eegdata, out double[] cfmdata)
		{
			lock (m_lock)
			{
				// Fallback output when no open analyzer exists at idx: one element of 0.0, so its
				// length is 1, not 0.
				cfmdata = new double[1];
				if (m_Analyzer != null && m_Analyzer[idx] != null && m_Analyzer[idx].IsOpen())
				{
					var dwNumLost = 0;
					return m_Analyzer[idx].ProcessData(0, eegdata, out cfmdata, IntPtr.Zero, ref dwNumLost);
				}
			}

			return false;
		}
	}
}
