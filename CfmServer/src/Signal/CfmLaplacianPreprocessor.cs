/*
 * Middle stage of the signal chain: it subscribes to the physiology adaptor's data-path events and
 * raises each one again to its own subscribers. When sampling starts, it loads the data path XML
 * into its Laplacian set. On each data frame it runs the Laplacian calculation on the frame's
 * payload, then passes the same event arguments on. Stop events pass through unchanged.
 */
using System;
using System.Xml;

using CfmShared;
using CfmShared.Data;
using CfmShared.Headbox;
using CfmShared.Laplacian;

namespace CfmServer.Signal
{
    class CfmLaplacianPreprocessor : ICfmDataPathEvents
    {
        private ICfmDataPathEvents events;

        private CfmLaplacianSet laplacianSet = new CfmLaplacianSet();

        public CfmLaplacianPreprocessor(ICfmDataPathEvents physiologyAdaptorEvents)
        {
            this.events = physiologyAdaptorEvents;

            this.events.SamplingDataStarted += new EventHandler<CfmEventArgsSamplingStarted>(events_SamplingDataStarted);
            this.events.SamplingDataArrived += new EventHandler<CfmEventArgsDataFrame>(events_SamplingDataArrived);
            this.events.UnexpectedStopSampling += new EventHandler<CfmEventArgsSamplingStarted>(events_UnexpectedStopSampling);
            this.events.SamplingDataStopped += new EventHandler<EventArgs>(events_SamplingDataStopped);
        }

        /// <summary>
        /// XmlDocument.LoadXml throws on malformed XML, and the exception then leaves the started
        /// handler before the event is forwarded.
        /// </summary>
        private void PrepareForSampling(byte savedConfigurationId, string dataPathConfiguration)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(dataPathConfiguration);
            this.laplacianSet.SetConfiguration(doc);
        }

        private void events_SamplingDataStarted(object sender, CfmEventArgsSamplingStarted e)
        {
            this.PrepareForSampling(e.SavedConfigurationId, e.DataPathConfigurationXml);

            // The handler is copied to a local before the null check, so an unsubscribe between
            // the check and the call cannot make it null.
            EventHandler<CfmEventArgsSamplingStarted> handler = this.SamplingDataStarted;
            if (handler != null)
                handler(this, e);
        }

        void events_SamplingDataArrived(object sender, CfmEventArgsDataFrame e)
        {
            // Runs before forwarding, and the same event arguments are passed on, so downstream
            // stages receive the payload after this call.
            this.laplacianSet.CalculateLaplacianFrame(e.EventPayload);

            EventHandler<CfmEventArgsDataFrame> handler = this.SamplingDataArrived;
            if (handler != null)
                handler(this, e);
        }

        private void events_UnexpectedStopSampling(object sender, CfmEventArgsSamplingStarted e)
        {
            EventHandler<CfmEventArgsSamplingStarted> handler = this.UnexpectedStopSampling;
            if (handler != null)
                handler(this, e);
        }

        private void events_SamplingDataStopped(object sender, EventArgs e)
        {
            EventHandler<EventArgs> handler = this.SamplingDataStopped;
            if (handler != null)
                handler(this, e);
        }

        #region ICfmDataPathEvents Members

        public event EventHandler<CfmEventArgsSamplingStarted> SamplingDataStarted;

        public event EventHandler<CfmEventArgsDataFrame> SamplingDataArrived;

        public event EventHandler<CfmEventArgsSamplingStarted> UnexpectedStopSampling;

        public event EventHandler<EventArgs> SamplingDataStopped;

        #endregion
    }
}
