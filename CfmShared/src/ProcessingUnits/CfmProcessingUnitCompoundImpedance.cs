using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;
using NLog;
using CfmShared.Data;
using CfmShared.Streams;

namespace CfmShared.ProcessingUnits
{
	/// <summary>
	/// Impedance unit that currently supports only one type of impedance calculation - A-B impedance.
	/// </summary>
	internal class CfmProcessingUnitCompoundImpedance: ICfmProcessingUnit
	{
		/// <summary>
        /// Gets the log for the assembly.
		/// </summary>
		public static readonly Logger log = LogManager.GetCurrentClassLogger();
		protected List<ImpedanceCalculator> calculators = new List<ImpedanceCalculator>();

        public CfmProcessingUnitCompoundImpedance()
        { 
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
			get { return ECfmProcessingUnitType.Internal; }
		}

		/// <summary>
		/// Calculates the impedance for all defined target channels.
		/// </summary>
		/// <param name="source">The latest data frame.</param>
		public List<CfmStreamDouble> CalculateImpedance(CfmDataFrame source)
		{
			List<CfmStreamDouble> result = new List<CfmStreamDouble>();
			foreach (ImpedanceCalculator calculator in calculators)
			{
				CfmStreamDouble impedanceStream = calculator.CalculateImpedance(source);
                if (impedanceStream != null)
                {
                    result.Add(impedanceStream);
                }
			}
			return result;
		}

		/// <summary>
		/// Processes the data frame. The results can be automatically published or can be
		/// retrieved by other means, depending on the CFM processing unit type.
		/// </summary>
		/// <param name="frame">The data frame to be processed.</param>
		public void ProcessDataFrame(CfmDataFrame frame)
		{
			CfmDataFrame result = null;
            List<CfmStreamDouble> impedanceStreams = CalculateImpedance(frame);

            foreach (CfmStreamDouble impedanceStream in impedanceStreams)
            {
                if (result == null)
                {
                    result = new CfmDataFrame(frame.FrameTime);
                }
                result.AddStreamBuffer(impedanceStream);
            }

            EventHandler<CfmEventArgsDataFrame> tmpEvent = this.DataProcessed;
            // The event fires only when at least one calculator produced a stream, so frames with
            // no result are never sent.
            if ((tmpEvent != null) && (result != null))
			{
				tmpEvent(this, new CfmEventArgsDataFrame(result));
			}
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
		public void PrepareForSampling(byte savedConfigurationId, XmlDocument configuration)
		{
			calculators.Clear();

            // <Channel source="A" destination="Z">
            //      <SourceChannel source="OG-RP+" />
            //      <SourceChannel source="IP-RP+" />
            // </Channel>
            //
            
            XmlNodeList nodes = configuration.SelectNodes("DataPathConfiguration/Processors/CfmProcessingUnitCompoundImpedance/Channel");
            
            foreach(XmlNode node in nodes)
            {
                string destinationName = node.Attributes["destination"].InnerText;
                ImpedanceCalculator calculator = new ImpedanceCalculator(destinationName);

                // Source order in the XML does not matter, because the frame's stream order
                // decides which array slot each source fills.
                foreach (XmlNode sourceNode in node.SelectNodes("SourceChannel"))
                {
                    string sourceName = sourceNode.Attributes["source"].InnerText;
                    calculator.AddItem(sourceName);
                }

                this.calculators.Add(calculator);
            }
		}

		/// <summary>
		/// Lets the unit know that sampling stopped. This gives the unit a chance
		/// to let grid owner know that latent unit stopped sampling (DCFM or SGU)
		/// or do some clean-up of internal data buffers (generic ProcessingUnit).
		/// </summary>
		public void SamplingStopped()
		{
		}

		#endregion

        internal class ImpedanceCalculator
        {
            protected readonly string destinationStreamId;
            private List<string> impedanceDefinition = new List<string>();

            public ImpedanceCalculator(string destinationStreamId)
            {
                this.destinationStreamId = destinationStreamId;
            }

            /// <summary>
            /// Identification of the stream as it will be passed to sampling.
            /// </summary>
            public string DestinationStreamId
            {
                get { return this.destinationStreamId; }
            }

            public void AddItem(string sourceChannelName)
            {
                this.impedanceDefinition.Add(sourceChannelName);
            }

            public CfmStreamDouble CalculateImpedance(CfmDataFrame source)
            {
                CfmStreamDouble result = null;

                double[][] targetData = new double[this.impedanceDefinition.Count][];
                int channelCount = 0;
                CfmStreamDouble sourceStream = null;

                foreach (CfmStream stream in source)
                {
                    // Membership is tested with a linear Contains. A stream that appears twice in
                    // the frame fills two slots.
                    if (this.impedanceDefinition.Contains(stream.StreamId))
                    {
                        CfmStreamDouble dataStream = (CfmStreamDouble)stream;
                        if (sourceStream == null)
                        {
                            sourceStream = dataStream;
                        }

                        // Slots are new for every call, so this check always allocates the array.
                        if (targetData[channelCount] == null)
                        {
                            targetData[channelCount] = new double[dataStream.Count];
                        }

                        for (int i = 0; i < dataStream.Count; ++i)
                        {
                            targetData[channelCount][i] = dataStream[i];
                        }

                        ++channelCount;
                    }
                }

                // A result is produced only for exactly two configured sources that are both
                // present in the frame. Any other setup gives null.
                if (channelCount == this.impedanceDefinition.Count && targetData.Length == 2 && targetData[0] != null && targetData[1] != null)
                {
                    // The result length follows the first source. If the second source is shorter,
                    // indexing it throws.
                    double[] resultData = new double[targetData[0].Length];
                    for (int i = 0; i < resultData.Length; ++i)
                    {
                        // The combined value is the larger of the two impedances at each sample.
                        // For example, 3 and 7 give 7.
                        resultData[i] = Math.Max(targetData[0][i], targetData[1][i]);
                    }
                    if (sourceStream != null)
                    {
                        // The new stream copies the stream type and settings of the first matching
                        // source found in the frame.
                        result = (sourceStream).CreateEmptyInstance(this.destinationStreamId, resultData);
                    }
                }
                return result;
            }
        }
	}
}
