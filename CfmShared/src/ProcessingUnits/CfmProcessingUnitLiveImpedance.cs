using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using CfmShared.Data;
using CfmShared.Streams;
using System.Xml;

namespace CfmShared.ProcessingUnits
{
	/// <summary>
	/// A simple class that informs the Configuration tool of the current impedance.
	/// The information is sent to the target processor which deals with data distribution
	/// in live modes of the application. If such processor doesn't exist the result is ignored
	/// (and the user gets an error message in the log.)
	/// </summary>
	internal class CfmProcessingUnitLiveImpedance : ICfmProcessingUnit
	{
        /// <summary>
		/// Gets the log for the assembly.
		/// </summary>
        protected static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

		/// <summary>
		/// CFM data defines the streams that should be processed and into what timelines the data
		/// should be converted. Dictionary key is the stream name, value is the target timeline name.
		/// </summary>
		private Dictionary<string, int> impedanceNamesDictionary = new Dictionary<string,int>();

		/// <summary>
		/// Holds live impedance data that is sent back to the configuration tool.
		/// </summary>
		private double[] impedanceData;

		/// <summary>
		/// The last time we have sent data to the UI.
		/// </summary>
		protected DateTime lastUpdateFrameTime = DateTime.MinValue;

		/// <summary>
		/// The time delay for the last frame update.
		/// </summary>
		protected double updateInterval = 0.2; // seconds

		/// <summary>
		/// Initializes a new instance of the <see cref="CfmProcessingUnitLiveImpedance"/> class.
		/// </summary>
		public CfmProcessingUnitLiveImpedance()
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
			get { return ECfmProcessingUnitType.External; }
		}

		/// <summary>
		/// Processes the data frame.
		/// </summary>
		public void ProcessDataFrame(CfmDataFrame frame)
		{
			// Against MinValue the difference is huge, so the first frame after PrepareForSampling
			// always sends an update.
			TimeSpan timeSinceLastFrame = frame.FrameTime - this.lastUpdateFrameTime;

			// Always update impedance of received streams
			List<CfmLiveImpedanceData> impedanceList = new List<CfmLiveImpedanceData>();

			int i;
			CfmStreamImpedance	impStream;
			foreach (CfmStream stream in frame)
			{
				// The index links the stream name to its slot in impedanceData, given in
				// configuration order.
				if (this.impedanceNamesDictionary.TryGetValue(stream.StreamId, out i) && stream is CfmStreamImpedance) 
				{
					impStream = (CfmStreamImpedance)stream;
		
					// Calculate the mean value of all the stream data and make the average mean of all it's histogram(s):
					//
					// 1) Calculate the mean in this stream
					// 2) Add it to the previous mean impedance value
					// 3) Divide by the number of streams to get the average impedance in the frame
					//
					double[] impedanceSamples = impStream.GetInternalData<double>();
					// An empty buffer would give 0/0, which is NaN, so it is skipped to keep NaN
					// out of every later average for that slot.
					if (impedanceSamples.Length == 0)
					{
						continue;
					}
					double averageImpedance = 0;
					for(int j=0; j<impedanceSamples.Length; j++)
					{
						averageImpedance += impedanceSamples[j];
					}
					averageImpedance /= impedanceSamples.Length;
					// This is an exponential average with weight one half, not a true mean. For
					// example, a stored 0 and a buffer mean of 100 give 50, and the next 100 gives
					// 75.
					averageImpedance = (averageImpedance + impedanceData[i])/2;		// Overall average

					// The average is updated for every frame, even the throttled ones, so values
					// keep smoothing between UI updates.
					impedanceData[i] = averageImpedance;

					// Update the Impedance Monitor view only every updateInterval seconds to not overload the solver
					if (timeSinceLastFrame.TotalSeconds >= this.updateInterval)
					{
						// Either all matching streams in a frame are sent or none are, because the
						// interval is checked against one shared timestamp.
						impedanceList.Add(new CfmLiveImpedanceData(stream.StreamId, averageImpedance));
					}
				}
			}

			// Send the updated impedance to the configuration transform tool
			if (impedanceList.Count > 0)
			{
				// Fire the result to the interested parties.
				CfmStreamLiveImpedance stream = new CfmStreamLiveImpedance("LiveImpedance", impedanceList.ToArray());
				FireResult(frame.FrameTime, stream);

				// Store the time stamp of the current frame update
				this.lastUpdateFrameTime = frame.FrameTime;
			}
		}

		/// <summary>
		/// Creates the data frame with histogram stream and fires 'DataProcessed' event.
		/// </summary>
		/// <param name="cfmDataTime"></param>
		/// <param name="timeline"></param>
		protected void FireResult(DateTime cfmDataTime, CfmStreamLiveImpedance buffer)
		{
			CfmDataFrame result = new CfmDataFrame(cfmDataTime);
			result.AddStreamBuffer(buffer);

			EventHandler<CfmEventArgsDataFrame> tmpEvent = this.DataProcessed;
			if (tmpEvent != null)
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
			// Reset the last frame time so this object will respond as soon as
			// the first data frame is acquired.
			lastUpdateFrameTime = DateTime.MinValue;
			impedanceNamesDictionary.Clear();

			// Get all Unipolar channels from the CFM data
			XmlNodeList nodes = configuration.SelectNodes("DataPathConfiguration/Processors/CfmProcessingUnitLiveImpedance/Channel");
			for (int i = 0; i < nodes.Count; i++)
			{
				// Duplicate source names make Add throw. The index i is the node position, so
				// impedanceData is sized by the unique count.
				impedanceNamesDictionary.Add(nodes[i].Attributes["source"].InnerText, i);
			}

			// Create the impedance array and set it to zero
			this.impedanceData = new double[impedanceNamesDictionary.Count];
			for(int i = 0; i < this.impedanceData.Length; i++)
			{
				// New double arrays are already zero, so this loop only makes the starting value
				// of the running average explicit.
				this.impedanceData[i] = 0;
			}
		}

		/// <summary>
		/// Lets the unit know that sampling stopped. This gives the unit a chance
		/// to let grid owner know that latent unit stopped sampling (DCFM or SGU)
		/// or do some clean-up of internal data buffers (generic ProcessingUnit).
		/// </summary>
		public void SamplingStopped()
		{
			// Reset all of the impedance data streams to a negative value
			List<CfmLiveImpedanceData> impedanceList = new List<CfmLiveImpedanceData>();
			foreach (KeyValuePair<string, int> item in this.impedanceNamesDictionary)
			{
				// The value -1 is sent per channel to show that no live value is available once
				// sampling stops.
				impedanceList.Add(new CfmLiveImpedanceData(item.Key, -1));
			}

			// Fire the result to the interested parties.
			if (impedanceList.Count > 0)
			{
				CfmStreamLiveImpedance stream = new CfmStreamLiveImpedance("LiveImpedance", impedanceList.ToArray());
				// DateTime.Now is used because there is no frame time at stop. This mixes local
				// clock time with the frame timestamps.
				FireResult(DateTime.Now, stream);
			}
		}

		#endregion
	}
}
