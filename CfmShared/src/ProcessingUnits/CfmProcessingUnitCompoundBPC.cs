/*
 * Turns the detector events arriving in each frame into one growing compound event per configured
 * channel. PrepareForSampling reads channel and event source names from the configuration XML and
 * allocates one slot per channel. ProcessDataFrame then takes every stream whose id is a
 * configured event source and looks up its first channel. It either starts a new compound event in
 * that channel's slot or stretches the stored one to the new event's end. Each handled event is
 * fired through DataProcessed, and the slots persist across frames until the next
 * PrepareForSampling.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using CfmShared.Data;
using CfmShared.Streams;
using NLog;

namespace CfmShared.ProcessingUnits
{
    class CfmProcessingUnitCompoundBPC : ICfmProcessingUnit
    {
        /// <summary>
        /// One slot per Channel node, indexed by the node's position in the configuration; each
        /// slot holds the compound event currently being built for that channel. It is rebuilt by
        /// GetChannels.
        /// </summary>
        private CfmStreamCompoundBPC[] newEvents;

        /// <summary>
        /// Maps a channel source name to its slot index in newEvents.
        /// </summary>
        private Dictionary<string, int> cfmNamesDictionary = new Dictionary<string, int>();
        /// <summary>
        /// Stream ids treated as incoming events; only key membership is checked when routing, the
        /// stored index is not read.
        /// </summary>
        private Dictionary<string, int> evtNamesDictionary = new Dictionary<string, int>();
        
        #region Processing unit parameters

        /// <summary>
        /// Latent: CfmProcessor hands this unit each frame only after the frame has been published
        /// to subscribers.
        /// </summary>
        public ECfmProcessingUnitKind UnitKind
        {
            get { return ECfmProcessingUnitKind.Latent; }
        }
        
        /// <summary>
        /// Because the unit reports External, CfmProcessor passes its results only to
        /// SamplingDataArrived subscribers and does not feed them to the other units.
        /// </summary>
        public ECfmProcessingUnitType UnitType
        {
            //return External for set CFM current display to BPC result frame instead of orig CFM
            //return Internal otherwise
            get { return ECfmProcessingUnitType.External; }
        }

        #endregion

        #region Events

        /*
         * Event is fired when local process is complete
         */
        public event EventHandler<CfmEventArgsDataFrame> DataProcessed;

        /*
        * Method for event invocation
        */
        protected void FireResult(DateTime cfmDataTime, CfmStreamCompoundBPC buffer)
        {
            // Each result gets its own frame, stamped with the time of the frame that triggered it
            // rather than the event's interval.
            var frame = new CfmDataFrame(cfmDataTime);
            frame.AddStreamBuffer(buffer);
            // Copying the delegate to a local avoids a null call if the last handler is removed
            // between the check and the invocation.
            EventHandler<CfmEventArgsDataFrame> processedEvent = DataProcessed;
            if (processedEvent != null)
            {
                processedEvent(this, new CfmEventArgsDataFrame(frame));
            }
        }
        #endregion

        #region Processing unit methods

        public void ProcessDataFrame(CfmDataFrame frame)
        {
            ProcessEvents(frame);
        }

        private object m_lock = new Object();

        private void ProcessEvents(CfmDataFrame frame)
        {
            foreach (CfmStream stream in frame)
            {
                int ind;
                int detInd;

                if (evtNamesDictionary.TryGetValue(stream.StreamId, out ind))
                {
                    // Streams listed as Event sources must be CfmStreamDetectorBPC; any other
                    // stream type throws InvalidCastException here.
                    var cfmStreamEvent = (CfmStreamDetectorBPC)stream;
                    if (cfmStreamEvent != null)
                    {
                        // Only the event's first channel chooses the slot; events whose first
                        // channel is not a configured Channel source are dropped.
                        if (cfmNamesDictionary.TryGetValue(cfmStreamEvent.DetectorData.Channels[0], out detInd))
                        {
                            if (newEvents != null)
                            {
                                if (detInd < newEvents.Length)
                                {
                                    // A new compound event starts when the slot is empty or the
                                    // event type differs from the stored one. For example, a slot
                                    // holding a BurstSuppression event that receives an
                                    // Isoelectric event is replaced.
                                    if (newEvents[detInd] == null ||
                                        newEvents[detInd].EventData.EventType != cfmStreamEvent.DetectorData.EventType)
                                    {
                                        newEvents[detInd] = new CfmStreamCompoundBPC(
                                            cfmStreamEvent.TimeInterval,
                                            -1,
                                            cfmStreamEvent.DetectorData
                                            );
                                    }
                                    else
                                    {
                                        // Same type: the stored event is stretched from its own
                                        // start to the new event's end. A stored start of 10:00:00
                                        // and a new end of 10:00:30 give 30 s. Its update policy
                                        // is then set to Merge.
                                        newEvents[detInd].Interval = cfmStreamEvent.TimeInterval.End -
                                                                     newEvents[detInd].TimeInterval.Start;
                                        newEvents[detInd].UpdatePolicy = ECfmStreamUpdatePolicy.Merge;
                                    }
                                    // The slot's stream object itself is fired, so the same
                                    // instance is sent again after every merge.
                                    FireResult(frame.FrameTime, newEvents[detInd]);
                                }
                            }
                        }
                    }
                }
            }
        }

        #region initialize
    
        /// <summary>
        /// GetChannels discards all slots, so calling this again drops any compound events in
        /// progress.
        /// </summary>
        public void PrepareForSampling(byte savedConfigurationId, XmlDocument configuration)
        {
            GetChannels(savedConfigurationId, configuration);
            GetDetectors(savedConfigurationId, configuration);
        }

        private void GetChannels(byte savedConfigurationId, XmlDocument configuration)
        {
            newEvents = null;

            cfmNamesDictionary.Clear();
            var nodeChannels = configuration.SelectNodes("DataPathConfiguration/Processors/CfmProcessingUnitCompoundBPC/Channel");
            for (var i = 0; i < nodeChannels.Count; i++)
            {
                // A duplicate source name makes Dictionary.Add throw ArgumentException.
                cfmNamesDictionary.Add(nodeChannels[i].Attributes["source"].InnerText, i);
            }
            // With no Channel nodes the array is empty, so the detInd bound check rejects every
            // event.
            newEvents = new CfmStreamCompoundBPC[nodeChannels.Count];
        }

        private void GetDetectors(byte savedConfigurationId, XmlDocument configuration)
        {
            evtNamesDictionary.Clear();
            var nodeEvents = configuration.SelectNodes("DataPathConfiguration/Processors/CfmProcessingUnitCompoundBPC/Event");
            for (var i = 0; i < nodeEvents.Count; i++)
            {
                evtNamesDictionary.Add(nodeEvents[i].Attributes["source"].InnerText, i);
            }
        }

        #endregion

        /// <summary>
        /// Nothing is released here; the slots stay until the next PrepareForSampling.
        /// </summary>
        public void SamplingStopped()
        {
        }

        #endregion
        
        // ReSharper disable once InconsistentNaming
        protected static readonly Logger log = LogManager.GetCurrentClassLogger();

    }
}
