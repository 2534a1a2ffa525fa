/*
 * Connects headbox data-path events to a list of processing units and republishes them to its own
 * subscribers. On sampling start it parses the configuration XML and asks the subclass for units.
 * It then subscribes to each unit's DataProcessed, prepares each unit, and only afterwards raises
 * SamplingDataStarted. Every frame, from the headbox or from a unit, goes first to Immediate units
 * and then to subscribers, unless an Internal unit sent it. Latent units see it last, and a unit
 * never receives its own frame back. Results from External units go only to subscribers. Stop
 * events reach the units before subscribers.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;
using CfmShared.ProcessingUnits;
using CfmShared.Data;
using CfmShared.Streams;

namespace CfmShared.Processor
{
    // Main Processor class
    public abstract class CfmProcessor : CfmShared.Headbox.ICfmDataPathEvents {

        private CfmShared.Headbox.ICfmDataPathEvents events;
        /// <summary>
        /// Replaced on every sampling start; list order is also the order in which units of the
        /// same kind receive frames.
        /// </summary>
        private List<ICfmProcessingUnit> processingUnits = new List<ICfmProcessingUnit>();
        private CultureInfo messageCulture;

        /// <summary>
        /// All four headbox events are subscribed immediately, so dataEvents must not be null.
        /// </summary>
        public CfmProcessor(CfmShared.Headbox.ICfmDataPathEvents dataEvents, CultureInfo messageCulture) {
            this.messageCulture = messageCulture;

            events = dataEvents;
            events.SamplingDataStarted += events_SamplingDataStarted;
            events.SamplingDataArrived += events_SamplingDataArrived;
            events.UnexpectedStopSampling += events_UnexpectedStopSampling;
            events.SamplingDataStopped += events_SamplingDataStopped;
        }

        /// <summary>
        /// Called once per sampling start; the returned list replaces the previous units.
        /// </summary>
        protected abstract List<ICfmProcessingUnit> CreateProcessingUnits(XmlDocument dataPathConfiguration, CultureInfo uiCulture);

        private void processingUnit_DataProcessed(object sender, CfmEventArgsDataFrame e) {
            // Event 'DataProcessed' is fired when a processing unit has finished processing a
            // data packet (CfmDataFrame).
            var unitType = (sender as ICfmProcessingUnit).UnitType;

            // External results reach only subscribers. Internal and Both results re-enter full
            // routing with the unit as sender, and any other type is dropped.
            if(unitType == ECfmProcessingUnitType.External)
                FireSamplingDataArrived(e);
            else if (unitType == ECfmProcessingUnitType.Internal || unitType == ECfmProcessingUnitType.Both)
                events_SamplingDataArrived(sender, e);
        }

        #region Headbox events

        private void events_SamplingDataStarted(object sender, CfmEventArgsSamplingStarted e) {
            // Create an XmlDocument
            var dataPathConfiguration = new XmlDocument();
            // Malformed XML throws XmlException here, before any unit is prepared or
            // SamplingDataStarted is raised.
            dataPathConfiguration.LoadXml(e.DataPathConfigurationXml);
            PrepareForSampling(e.SavedConfigurationId, dataPathConfiguration);
            var localEventObject = SamplingDataStarted;
            if (localEventObject != null) {
                localEventObject(this, e);
            }
        }

        private void events_SamplingDataArrived(object sender, CfmEventArgsDataFrame e) {

            // Immediate units see each frame before it is published, Latent units after; the sender
            // never gets back its own frame.
            foreach (var proc in processingUnits)
            {
                if (proc.UnitKind == ECfmProcessingUnitKind.Immediate)
                {
                    if (sender != proc)
                        proc.ProcessDataFrame(e.EventPayload);
                    
                }
            }

            // Headbox frames come from a sender that is not a unit, so pUnit is null and they are
            // always published.
            var pUnit = sender as ICfmProcessingUnit;

            // Frames from Internal units are kept away from subscribers, while results from Both
            // units are published and also fed to other units.
            if (!(pUnit != null && pUnit.UnitType == ECfmProcessingUnitType.Internal))
                FireSamplingDataArrived(e);

            // Units fire DataProcessed synchronously from ProcessDataFrame, so this method
            // re-enters itself with each result before the loop moves on. For example, a detector
            // result reaches the compound unit, whose External result is then published.
            foreach (var proc in processingUnits)
            {
                if (proc.UnitKind == ECfmProcessingUnitKind.Latent)
                {
                    if (sender != proc)
                        proc.ProcessDataFrame(e.EventPayload);
                    
                }
            }
            
        }
        /// <summary>
        /// Raised with the processor as sender, so subscribers never see which unit produced the
        /// frame.
        /// </summary>
        private void FireSamplingDataArrived(CfmEventArgsDataFrame e)
        {
            var localEventObject = SamplingDataArrived;
            if (localEventObject != null)
            {
                localEventObject(this, e);
            }
        }

        private void events_UnexpectedStopSampling(object sender, CfmEventArgsSamplingStarted e) {

            // Units are stopped before subscribers hear about the stop.
            NotifySamplingStopped();
            var localEventObject = UnexpectedStopSampling;
            if (localEventObject != null) {
                localEventObject(this, e);
            }
        }

        private void events_SamplingDataStopped(object sender, EventArgs e) {

            NotifySamplingStopped();
            var localEventObject = SamplingDataStopped;
            if (localEventObject != null) {
                localEventObject(this, e);
            }
        }

        #endregion

        #region CfmProcessor event handling

        public event EventHandler<CfmEventArgsSamplingStarted> SamplingDataStarted;

        public event EventHandler<CfmEventArgsDataFrame> SamplingDataArrived;

        public event EventHandler<CfmEventArgsSamplingStarted> UnexpectedStopSampling;

        public event EventHandler<EventArgs> SamplingDataStopped;

        #endregion


        private void PrepareForSampling(byte savedConfigurationId, XmlDocument dataPathConfiguration) {

            processingUnits.Clear();
            // The new units replace the old ones, and handlers are attached before any
            // preparation, so results fired during PrepareForSampling are already routed.
            processingUnits = CreateProcessingUnits(dataPathConfiguration, messageCulture);
            foreach (var unit in processingUnits)
            {
                unit.DataProcessed += processingUnit_DataProcessed;
            }
            // Units are prepared in list order, after every subscription is in place.
            foreach (var unit in processingUnits) {
                unit.PrepareForSampling(savedConfigurationId, dataPathConfiguration);
            }
        }

        private void NotifySamplingStopped() {
            // Tell the processing modules that the headbox has stopped sampling.
            foreach (var unit in processingUnits) {
                unit.SamplingStopped();
            }
        }
    }

    public class CfmProcessorClientSide : CfmProcessor 
    {
        public CfmProcessorClientSide(CfmShared.Headbox.ICfmDataPathEvents dataEvents, CultureInfo messageCulture)
            : base(dataEvents, messageCulture) {
        }

        // Creates the processing units
        protected override List<ICfmProcessingUnit> CreateProcessingUnits(XmlDocument dataPathConfiguration, CultureInfo messageCulture) {

            // With no units, headbox frames are published unchanged.
            return new List<ICfmProcessingUnit>();
        }
    }

    public class CfmProcessorServerSide : CfmProcessor {

        public CfmProcessorServerSide(CfmShared.Headbox.ICfmDataPathEvents dataEvents, CultureInfo messageCulture)
            : base(dataEvents, messageCulture) {
        }

        // Creates the processing units
        protected override List<ICfmProcessingUnit> CreateProcessingUnits(XmlDocument dataPathConfiguration, CultureInfo messageCulture) {

            // List order sets frame order within each kind. The compound unit depends on the
            // detector unit's Internal results being routed to it.
            var ret = new List<ICfmProcessingUnit>();

            ret.Add(new CfmProcessingUnitDetectorIBI());
            ret.Add(new CfmProcessingUnitDetectorNSZ());
            ret.Add(new CfmProcessingUnitCfmDataStream());
            ret.Add(new CfmProcessingUnitDetectorBPC());
            ret.Add(new CfmProcessingUnitCompoundBPC());
            ret.Add(new CfmProcessingUnitCfmTimeline(messageCulture));
            ret.Add(new CfmProcessingUnitLiveImpedance());
            ret.Add(new CfmProcessingUnitCompoundImpedance());
            ret.Add(new CfmProcessingUnitImpedance());
            ret.Add(new CfmProcessingUnitLivePen<CfmStreamCfm>("CfmProcessingUnitCfmTimeline"));
            ret.Add(new CfmProcessingUnitLivePen<CfmStreamImpedance>("CfmProcessingUnitImpedance"));

            return ret;
        }


    }
}
