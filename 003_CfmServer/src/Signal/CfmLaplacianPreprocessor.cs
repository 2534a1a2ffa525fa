using System;
using System.Xml;

using CfmShared;
using CfmShared.Data;
using CfmShared.Headbox;
using CfmShared.Laplacian;

namespace CfmServer.Signal
{
    /// <summary>
    /// Middle stage of the data path. It subscribes to the physiology adaptor and re-raises each of
    /// its events with itself as sender and the same event arguments.
    /// </summary>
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

        private void PrepareForSampling(byte savedConfigurationId, string dataPathConfiguration)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(dataPathConfiguration);
            this.laplacianSet.SetConfiguration(doc);
        }

        /// <summary>
        /// The configuration is applied before Started is forwarded, so frames arriving afterwards
        /// use it. Malformed XML makes LoadXml throw, and Started is then not forwarded.
        /// </summary>
        private void events_SamplingDataStarted(object sender, CfmEventArgsSamplingStarted e)
        {
            this.PrepareForSampling(e.SavedConfigurationId, e.DataPathConfigurationXml);

            // Copying the delegate first avoids a null call if the last handler unsubscribes
            // between the check and the call.
            EventHandler<CfmEventArgsSamplingStarted> lh_started = this.SamplingDataStarted;
            if (lh_started != null)
                lh_started(this, e);
        }

        void events_SamplingDataArrived(object sender, CfmEventArgsDataFrame e)
        {
            // The Laplacian calculation runs on every frame before the frame is forwarded, on the
            // same payload object.
            this.laplacianSet.CalculateLaplacianFrame(e.EventPayload);

            EventHandler<CfmEventArgsDataFrame> lh_arrived = this.SamplingDataArrived;
            if (lh_arrived != null)
                lh_arrived(this, e);
        }

        private void events_UnexpectedStopSampling(object sender, CfmEventArgsSamplingStarted e)
        {
            EventHandler<CfmEventArgsSamplingStarted> lh_unexpected = this.UnexpectedStopSampling;
            if (lh_unexpected != null)
                lh_unexpected(this, e);
        }

        /// <summary>
        /// Stopping leaves laplacianSet configured; the next Started replaces the configuration.
        /// </summary>
        private void events_SamplingDataStopped(object sender, EventArgs e)
        {
            EventHandler<EventArgs> lh_stopped = this.SamplingDataStopped;
            if (lh_stopped != null)
                lh_stopped(this, e);
        }

        #region ICfmDataPathEvents Members

        public event EventHandler<CfmEventArgsSamplingStarted> SamplingDataStarted;

        public event EventHandler<CfmEventArgsDataFrame> SamplingDataArrived;

        public event EventHandler<CfmEventArgsSamplingStarted> UnexpectedStopSampling;

        public event EventHandler<EventArgs> SamplingDataStopped;

        #endregion
    }
}
