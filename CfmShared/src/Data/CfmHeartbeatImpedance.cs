/*
 * Holds small payload types: a display-name and URI pair, EventArgs subclasses that each carry
 * read-only values set in their constructor, and a data-contract hierarchy of scoring events.
 * CfmScoringEventData holds channels, source, event type and comment. The export-region, manual
 * BPC and manual seizure subclasses add nothing beyond their type. The two detector subclasses fix
 * the source to Bedside and add a data string and an analyzer event type.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace CfmShared.Data
{
    /// <summary>
    /// ToString returns DisplayName, so anything that formats this object as text shows the display
    /// name instead of the URI.
    /// </summary>
    public class CfmConfigurationElementLocation
    {
        public readonly String DisplayName;
        public readonly String UriString;


        public CfmConfigurationElementLocation(String displayName, String uriString)
        {
            DisplayName = displayName;
            UriString = uriString;
        }


        public override String ToString()
        {
            return DisplayName;
        }
    }

    public class CfmEventArgsNumberOfExternalConnectionsChanged : EventArgs
    {
        public readonly int NewNumber;

        public CfmEventArgsNumberOfExternalConnectionsChanged(int newNumber)
        {
            NewNumber = newNumber;
        }
    }


    /// <summary>
    /// Marked Serializable, as CfmAlertItem is, so binary serialization of these arguments can
    /// include the alert payload.
    /// </summary>
    [Serializable]
    public class CfmEventArgsAlert : EventArgs
    {
        public readonly CfmAlertItem EventPayload;

        public CfmEventArgsAlert(CfmAlertItem eventPayload)
        {
            EventPayload = eventPayload;
        }
    }


    public class CfmEventArgsLocationInfo : EventArgs
    {
        public readonly CfmLocationInfo LocationInfo;

        public CfmEventArgsLocationInfo(CfmLocationInfo locationInfo)
        {
            LocationInfo = locationInfo;
        }
    }

    public class CfmEventArgsLocationMediumState : EventArgs
    {
        public readonly ECfmLocationMediumState MediumState;

        public CfmEventArgsLocationMediumState(ECfmLocationMediumState mediumState)
        {
            MediumState = mediumState;
        }
    }

    /// <summary>
    /// Carries the same configuration id and Data-Path XML pair that CfmAlertItem.OnSamplingStarted
    /// takes.
    /// </summary>
    public class CfmEventArgsSamplingStarted : EventArgs
    {
        public readonly byte SavedConfigurationId;
        public readonly String DataPathConfigurationXml;

        public CfmEventArgsSamplingStarted(byte savedConfigurationId, String dataPathConfigurationXml)
        {
            SavedConfigurationId = savedConfigurationId;
            DataPathConfigurationXml = dataPathConfigurationXml;
        }
    
    }

    /// <summary>
    /// The array reference is stored as given, so later changes to the caller's array show through
    /// this field.
    /// </summary>
    public class CfmEventArgsStudiesList : EventArgs
    {
        public readonly CfmStudyInfo[] StudiesList;

        public CfmEventArgsStudiesList(CfmStudyInfo[] studiesList)
        {
            StudiesList = studiesList;
        }
    }

    /// <summary>
    /// Holds the names of the streams whose buffers were committed; the array is stored by
    /// reference.
    /// </summary>
    public class CfmEventArgsBuffersCommited : EventArgs
    {
        public readonly String[] CommitedForStreams;

        public CfmEventArgsBuffersCommited(String[] commitedForStreams)
        {
            CommitedForStreams = commitedForStreams;
        }
    }


    /// <summary>
    /// The four properties are virtual wrappers over private fields; because the data contract is
    /// on the properties, those are what get serialized.
    /// </summary>
    [Serializable]
    [DataContract]
    public class CfmScoringEventData
    {
        #region Private data members

        private ECfmScoringEventType eventType;

        private string comment;

        private string[] channels;

        private ECfmEventSource eventLocation;

        #endregion

        #region Public data members
        /// <summary>
        /// Kind of event.
        /// </summary>
        [DataMember]
        public virtual ECfmScoringEventType EventType
        {
            set
            {
                eventType = value;
            }

            get
            {
                return eventType;
            }
        }

        /// <summary>
        /// Comments that is already exist or to be saved.
        /// </summary>
        [DataMember]
        public virtual string Comment
        {
            set
            {
                comment = value;
            }

            get
            {
                return comment;
            }
        }

        /// <summary>
        /// Channels used by this event.
        /// </summary>
        [DataMember]
        public virtual string[] Channels
        {
            get
            {
                return channels;
            }
            // The setter is private, but DataContractSerializer can still assign it during
            // deserialization.
            private set
            {
                channels = value;
            }
        }

        /// <summary>
        /// Location of event: Bedside or Local.
        /// </summary>
        [DataMember]
        public virtual ECfmEventSource EventLocation
        {
            set
            {
                eventLocation = value;
            }

            get
            {
                return eventLocation;
            }
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="channels">Channels used by this event.</param>
        /// <param name="location">Location of event: Bedside or Local.</param>
        /// <param name="type">Event type, automatic or manual.</param>
        /// <param name="comment"></param>
        public CfmScoringEventData(string[] channels, ECfmEventSource location, ECfmScoringEventType type, string comment)
        {
            // Channels is kept by reference, so changes to the caller's array after construction
            // change the event.
            this.eventType = type;
            this.comment = comment;

            this.channels = channels;
            this.eventLocation = location;
        }
        #endregion
    }


    /// <summary>
    /// Adds no members; the type alone tells an export region apart from other scoring events.
    /// </summary>
    [Serializable]
    [DataContract]
    public class CfmExportRegionData : CfmScoringEventData
    {
        public CfmExportRegionData(string[] channels, ECfmEventSource location, ECfmScoringEventType type, string comment)
            : base(channels, location, type, comment)
        {
        }
    }

    [Serializable]
    [DataContract]
    public class CfmManualBpcEventData : CfmScoringEventData
    {
        public CfmManualBpcEventData(string[] channels, ECfmEventSource location, ECfmScoringEventType type, string comment)
            : base(channels, location, type, comment)
        {
        }
    }

    [Serializable]
    [DataContract]
    public class CfmManualSeizureEventData : CfmScoringEventData
    {
        public CfmManualSeizureEventData(string[] channels, ECfmEventSource location, ECfmScoringEventType type, string comment)
            : base(channels, location, type, comment)
        {
        }
    }

    /// <summary>
    /// Serializable only, with no data contract; each instance pairs one stream id with its value.
    /// </summary>
    [Serializable]
    public class CfmLiveImpedanceData
    {
        public String StreamId { get; private set; }
        public Double Value { get; private set; }

        public CfmLiveImpedanceData(String streamId, double value)
        {
            StreamId = streamId;
            Value = value;
        }
    }

    /**
     * Detector event data reported from the bedside.
     */
    [Serializable]
    [DataContract]
    public class CfmDetectorBPCData: CfmScoringEventData
    {
        [DataMember]
        public String Data { get; private set; }

        [DataMember]
        public RENTAVIA.CFM.Analyzers.EVENT_TYPE InternalType { get; private set; }

        /// <summary>
        /// The source is always Bedside and the comment empty; the event type is given by the
        /// caller, with the analyzer type stored beside it.
        /// </summary>
        public CfmDetectorBPCData(String[] channels, ECfmScoringEventType eventType, String data, RENTAVIA.CFM.Analyzers.EVENT_TYPE internalType)
            : base(channels, ECfmEventSource.Bedside, eventType, string.Empty)
        {
            Data = data;
            InternalType = internalType;
        }
    }

    [Serializable]
    [DataContract]
    public class CfmDetectorHelperData : CfmScoringEventData
    {
        [DataMember]
        public String Data { get; private set; }

        [DataMember]
        public RENTAVIA.CFM.Analyzers.EVENT_TYPE InternalType { get; private set; }

        /// <summary>
        /// Like CfmDetectorBPCData, but the event type is always Automatic_Helper and only the
        /// analyzer type varies.
        /// </summary>
        public CfmDetectorHelperData(String[] channels, String data, RENTAVIA.CFM.Analyzers.EVENT_TYPE type)
            : base(channels, ECfmEventSource.Bedside, ECfmScoringEventType.Automatic_Helper, string.Empty)
        {
            Data = data;
            InternalType = type;
        }
    }
}
