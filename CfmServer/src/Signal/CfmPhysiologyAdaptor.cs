/*
 * Passes a data path's events on to its own subscribers with this adaptor as sender, renaming data
 * streams in between. When sampling starts, the configuration XML is parsed into a
 * source-to-destination name map, and each later data frame has its mapped streams renamed before
 * being forwarded. Stop events pass through unchanged.
 */
using System;
using System.Collections.Generic;
using CfmShared;
using CfmShared.Headbox;
using CfmShared.Data;
using System.Xml;
using NLog;

namespace CfmServer.Signal {
public class CfmPhysiologyAdaptor : ICfmDataPathEvents {
		#region private variables
	private ICfmDataPathEvents events;
	    private Dictionary<string, string> map = new Dictionary<string, string>();

		#endregion

        #region constructor
        public CfmPhysiologyAdaptor(ICfmDataPathEvents logicalHeadboxEvents)
        {
            events = logicalHeadboxEvents;
            events.SamplingDataStarted += new EventHandler<CfmEventArgsSamplingStarted>(events_SamplingDataStarted);
			events.SamplingDataArrived +=new EventHandler<CfmEventArgsDataFrame>(events_SamplingDataArrived);
            events.UnexpectedStopSampling +=new EventHandler<CfmEventArgsSamplingStarted>(events_UnexpectedStopSampling);
            events.SamplingDataStopped += new EventHandler<EventArgs>(events_SamplingDataStopped);
        }
		#endregion


		#region ICfmDataPathEvents Members
		public event EventHandler<CfmEventArgsSamplingStarted> SamplingDataStarted;
		private void events_SamplingDataStarted(object sender, CfmEventArgsSamplingStarted e)
        {
            // The map is rebuilt before the start is forwarded, so subscribers are told only once
            // the new map is in place.
            PrepareForSampling(e.SavedConfigurationId, e.DataPathConfigurationXml);

            if (null != SamplingDataStarted)
            {
                SamplingDataStarted(this, e);
            }
        }

		public event EventHandler<CfmEventArgsDataFrame> SamplingDataArrived;
		private void events_SamplingDataArrived(object sender, CfmEventArgsDataFrame e) {
			if (map == null) {
				throw new ApplicationException("CfmPhysiologyAdaptor mapping has not been set.");
			}

			// Matching names are gathered first and renamed in a second loop, so the payload is
			// not altered while its content is being enumerated. For example, a Channel with
			// source A and destination B renames stream A to B, and streams with no map entry keep
			// their names.
			List<string> ProcessedStreams = new List<string>();
			foreach (string StreamName in e.EventPayload.Content) {
				if (map.ContainsKey(StreamName)) {
					ProcessedStreams.Add(StreamName);
				}
			}

			foreach (string StreamName in ProcessedStreams) {
				e.EventPayload.RenameStreamBuffer(StreamName , map[StreamName]);
			}

            if (null != SamplingDataArrived)
            {
                SamplingDataArrived(this, e);
            }
		}

		public event EventHandler<CfmEventArgsSamplingStarted> UnexpectedStopSampling;
		private void events_UnexpectedStopSampling(object sender, CfmEventArgsSamplingStarted e)
		{
			if (null != UnexpectedStopSampling)
			{
				UnexpectedStopSampling(this, e);
			}
		}

		public event EventHandler<EventArgs> SamplingDataStopped;
		private void events_SamplingDataStopped(object sender, EventArgs e)
        {
            if (null != SamplingDataStopped)
            {
                SamplingDataStopped(this, e);
            }

        }
		#endregion
        #region private funcs

        public void PrepareForSampling(byte savedConfigurationId, string dataPathConfiguration)
        {
            XmlDocument doc = new XmlDocument();
            // A parse failure throws here, before Clear, so the previous map stays in force.
            doc.LoadXml(dataPathConfiguration);

            map.Clear();
            foreach (XmlNode node in doc.SelectNodes("DataPathConfiguration/SiteMatrix/*/Channel"))
            {
                // Each Channel under any child of SiteMatrix adds one entry. A repeated source
                // makes Dictionary.Add throw, and a missing source or destination attribute yields
                // null and so a NullReferenceException.
                map.Add(node.Attributes["source"].InnerText, node.Attributes["destination"].InnerText);
            }
        }

        #endregion
    }
}
