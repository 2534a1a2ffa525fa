using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;
using CfmShared.Data;
using CfmShared.Streams;

namespace CfmShared.ProcessingUnits
{
	/// <summary>
	/// A simple class that informs the Configuration tool of the current pen position
	/// and overwrites the calculated device pen position. It is assumed that the target
	/// processor deals with data distribution in live modes of the application. If such processor
	/// doesn't exist the result is ignored (and the user gets an error message in the log.)
	/// </summary>
	internal class CfmProcessingUnitLivePen<SourceBuffer>
		: ICfmProcessingUnit
		where SourceBuffer : CfmStreamTemplate<double>
	{
        /// <summary>
		/// Gets the log for the assembly.
		/// </summary>
        protected static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The name of the processor that will received the processed pen offsets.
        /// </summary>
        private string targetProcessor;

		/// <summary>
		/// CFM data defines the streams that should be processed and into what timelines the data
		/// should be converted. Dictionary key is the stream name, value is the target timeline name.
		/// </summary>
		protected List<string> timelineStreams = new List<string>();

		/// <summary>
		/// The last time the pen was send to the UI.
		/// </summary>
		protected DateTime lastPenUpdateFrameTime = DateTime.MinValue;

		/// <summary>
		/// The time delay for the last pen update.
		/// </summary>
		protected double penUpdateInterval = 0.2; // seconds

		/// <summary>
		/// Initializes a new instance of the <see cref="CfmProcessingUnitLivePen{SourceBuffer}"/> class.
		/// </summary>
        public CfmProcessingUnitLivePen(string targetProcessor)
		{
            // The name selects the XML configuration section in PrepareForSampling and is also
            // stamped on every pen entry.
            this.targetProcessor = targetProcessor;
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
			// Frames that arrive out of order give a negative span, so they are skipped until time
			// passes the last update again.
			TimeSpan timeSinceLastFrame = frame.FrameTime - this.lastPenUpdateFrameTime;

			// A potential optimization bug: if somebody calls this with
			// frames that have the time set incorrectly by mistake (for
			// instance in the future) we will not update the time for
			// some time in the future.

			// Update pen only every penUpdateInterval seconds.
			if (timeSinceLastFrame.TotalSeconds >= this.penUpdateInterval)
			{
				// Let all the channels in the frame update their pen values.
				List<CfmLivePenData> penList = new List<CfmLivePenData>();

				SourceBuffer stream;
				foreach (string channelName in timelineStreams)
				{
					// The cast throws if the named stream exists with a type other than
					// SourceBuffer.
					stream = (SourceBuffer)frame[channelName];

					if (stream != null && stream.Count > 0)
					{
                        // Only the first sample of each buffer is reported; the rest of the buffer
                        // is ignored.
                        penList.Add(new CfmLivePenData(this.targetProcessor, channelName, stream[0]));
					}
				}

				// Send the pen values to the sampling tool if there are any.
				if (penList.Count > 0)
				{
					// Fire the result to the interested parties.
					CfmStreamLivePen penStream = new CfmStreamLivePen("LivePen", penList.ToArray());
					FireResult(frame.FrameTime, penStream);

					// Store the time stamp of the current frame update
					this.lastPenUpdateFrameTime = frame.FrameTime;
				}
			}
		}

		/// <summary>
		/// Creates the data frame with histogram stream and fires 'DataProcessed' event.
		/// </summary>
		/// <param name="cfmDataTime"></param>
		/// <param name="timeline"></param>
		protected void FireResult(DateTime cfmDataTime, CfmStreamLivePen buffer)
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
			lastPenUpdateFrameTime = DateTime.MinValue;
			timelineStreams.Clear();

			// We only respond to unipolar streams.
            string xpath = string.Format("DataPathConfiguration/Processors/{0}/Channel",targetProcessor);
			XmlNodeList nodes = configuration.SelectNodes(xpath);
			foreach (XmlNode node in nodes)
			{
				timelineStreams.Add(node.Attributes["source"].InnerText);
			}
		}

		/// <summary>
		/// Lets the unit know that sampling stopped. This gives the unit a chance
		/// to let grid owner know that latent unit stopped sampling (DCFM or SGU)
		/// or do some clean-up of internal data buffers (generic ProcessingUnit).
		/// </summary>
		public void SamplingStopped()
		{
            // Let all the channels in the frame update their pen values.
            List<CfmLivePenData> penList = new List<CfmLivePenData>();

            foreach (string channelName in timelineStreams)
            {
                // The value -1 is sent per configured channel so the UI can clear its pen values
                // after stopping.
                penList.Add(new CfmLivePenData(targetProcessor, channelName, -1));
            }

            // Send the pen values to the sampling tool if there are any.
            if (penList.Count > 0)
            {
                // Fire the result to the interested parties.
                CfmStreamLivePen stream = new CfmStreamLivePen("LivePen", penList.ToArray());
                FireResult(DateTime.Now, stream);
            }
		}

		#endregion
	}
}
