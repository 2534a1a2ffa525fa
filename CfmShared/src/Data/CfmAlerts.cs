/*
 * Models alerts that a processing loop drives through a fixed lifecycle: OnSamplingStarted once,
 * ProcessDataFrame for each live frame, then OnSamplingStopped, where each call returns whether
 * the alert's visible state changed. The abstract base holds the alert's identity, category and
 * level. The data-contract attributes and the KnownType list let all six subclasses be sent as the
 * base type. Archivist, operation-mode and storage-quota alerts get their level from the caller
 * and ignore the lifecycle. The BPC-transition, newborn-seizure and signal-quality alerts work out
 * their level from named streams in each frame, and the two clinical ones read chime and blinking
 * switches from shared user settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.IO;
using CfmShared.Streams;


namespace CfmShared.Data
{
    /// <summary>
    /// Base class for alert items processed by Archivist, Windows service and (optionally) Chart.
    /// </summary>
    [Serializable]
    [KnownType(typeof(CfmAlertItemArchivist))]
    [KnownType(typeof(CfmAlertItemNewbornSeizure))]
    [KnownType(typeof(CfmAlertItemBpcTransition))]
    [KnownType(typeof(CfmAlertItemStorageQuota))]
    [KnownType(typeof(CfmAlertItemOperationMode))]
    [KnownType(typeof(CfmAlertItemSignalQuality))]
    [DataContract]
    public abstract class CfmAlertItem
    {
        #region Constructors.
        /// <summary>
        /// Every alert starts at Unknown level; subclasses that take a level in their constructor
        /// overwrite it right after this runs.
        /// </summary>
        public CfmAlertItem(string alertId, ECfmAlertCategory alertCategory)
        {
            this.AlertId = alertId;
            this.AlertCategory = alertCategory;
            this.AlertLevel = ECfmAlertLevel.Unknown;
        }
        #endregion


        #region Public data members.
        /// <summary>
        /// Unique identifier of alert.
        /// </summary>
        [DataMember(IsRequired = true)]
        public string AlertId { get; protected set; }

        /// <summary>
        /// Category of alert.
        /// </summary>
        [DataMember(IsRequired = true)]
        public readonly ECfmAlertCategory AlertCategory;

        /// <summary>
        /// Severity level of alert.
        /// </summary>
        [DataMember(IsRequired = true)]
        public ECfmAlertLevel AlertLevel { get; set; }

        /// <summary>
        /// Short storage efficient display string. Only one detail per alert is allowed.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string AlertDetailDescription { get; protected set; }


        // common
        /// <summary>
        /// Disposition of alert.
        /// </summary>
        public ECfmAlertDisposition AlertDisposition
        {
            get;
            set;
        }

        /// <summary>
        /// Like AlertDisposition, this property has no DataMember attribute, so a
        /// DataContractSerializer round trip leaves it at its default value.
        /// </summary>
        public ECfmAlertLevel CategoryLatch
        {
            get;
            set;
        }
        #endregion


        #region Public methods.

        /// <summary>
        /// Defaults to true; the two clinical alerts override this and GetBlinkingEnabled with
        /// switches read from shared user settings.
        /// </summary>
        public virtual bool GetChimeEnabled()
        {
            return true;
        }

        public virtual bool GetBlinkingEnabled()
        {
            return true;
        }

        /// <summary>
        /// Localized alert name.
        /// </summary>
        public abstract string GetName();

        /// <summary>
        /// Localized alert description.
        /// </summary>
        public abstract string GetDescription();

        /// <summary>
        /// Localized alert detail description.
        /// </summary>
        public abstract string GetDetailDescription();


        /// <summary>
        /// Invoked when sampling/review has been started.
        /// </summary>
        /// <param name="savedConfigurationId">Configuration identifier.</param>
        /// <param name="configurationXml">Xml form of Data-Path configuration settings.</param>
        public abstract bool OnSamplingStarted(byte savedConfigurationId, string configurationXml);

        /// <summary>
        /// Processes one live frame.
        /// </summary>
        /// <param name="frame"></param>
        /// <returns></returns>
        public abstract bool ProcessDataFrame(CfmDataFrame frame);

        /// <summary>
        /// Invoked when sampling/review has been stopped.
        /// </summary>
        public abstract bool OnSamplingStopped();

        #endregion
    };



    /// <summary>
    /// Processing unit internal state alert.
    /// </summary>
    [Serializable]
    [DataContract]
    public class CfmAlertItemArchivist : CfmAlertItem
    {
        /// <summary>
        /// Selects which localized text GetDescription returns.
        /// </summary>
        [DataMember(IsRequired = true)]
        public ECfmArchivistAlertReason Reason { get; protected set; }

        /// <summary>
        /// Free text that GetDescription appends in parentheses for most reasons.
        /// </summary>
        [DataMember(IsRequired = true)]
        public string AlertInfo { get; protected set; }

        /// <summary>
        /// The alertId parameter fills Reason, not AlertId; every instance carries the id Archivist
        /// and category SystemStatus, and its level comes from the caller.
        /// </summary>
        public CfmAlertItemArchivist(ECfmAlertLevel level, ECfmArchivistAlertReason alertId, string alertInfo)
            : base("Archivist", ECfmAlertCategory.SystemStatus)
        {
            this.AlertLevel = level;
            this.Reason = alertId;
            this.AlertInfo = alertInfo;
        }

        public override string GetName()
        {
            return CfmShared.Properties.Resources.AlertArchivistName;
        }

        public override string GetDescription()
        {
            string str = string.Empty;
            // Most reasons give the localized reason text followed by AlertInfo in parentheses, so
            // info "X" gives "<text> (X)"; ArchivingError leaves the info out, and NoAlert or any
            // unlisted value gives a fixed marker string.
            switch (Reason)
            {
                case ECfmArchivistAlertReason.NoAlert:
                    str = "???????";
                    break;
                case ECfmArchivistAlertReason.SourceError:
                    str = CfmShared.Properties.Resources.AlertArchivistReasonSourceError + " (" + this.AlertInfo + ")";
                    break;
                case ECfmArchivistAlertReason.DestinationError:
                    str = CfmShared.Properties.Resources.AlertArchivistReasonDestinationError + " (" + this.AlertInfo + ")";
                    break;
                case ECfmArchivistAlertReason.DestinationMediumNotReady:
                    str = CfmShared.Properties.Resources.AlertArchivistReasonDestinationMediumNotReady + " (" + this.AlertInfo + ")";
                    break;
                case ECfmArchivistAlertReason.ArchivingError:
                    str = CfmShared.Properties.Resources.AlertArchivistReasonArchivingError;
                    break;
                case ECfmArchivistAlertReason.InsufficientDestinationSpace:
                    str = CfmShared.Properties.Resources.AlertArchivistReasonInsufficientDestinationSpace + " (" + this.AlertInfo + ")";
                    break;
                default:
                    str = "!!!???????!!!";
                    break;
            };


            return str;
        }

        public override string GetDetailDescription()
        {
            return string.Empty;
        }

        /// <summary>
        /// The copy is built through the constructor, so its AlertDisposition and CategoryLatch
        /// start at their defaults rather than being carried over.
        /// </summary>
        public CfmAlertItemArchivist Copy()
        {
            return new CfmAlertItemArchivist(this.AlertLevel, this.Reason, this.AlertInfo);
        }

        /// <summary>
        /// Archivist alerts are not driven by frames: all three lifecycle calls return false and
        /// change nothing.
        /// </summary>
        public override bool OnSamplingStarted(byte savedConfigurationId, string configurationXml)
        {
            return false;
        }

        public override bool ProcessDataFrame(CfmDataFrame frame)
        {
            return false;
        }

        public override bool OnSamplingStopped()
        {
            return false;
        }
    };


    /// <summary>
    /// Tracks the last BPC detector event on each channel and raises Caution when a channel's event
    /// type changes to a type other than Automatic_Unscorable, falling back to Information
    /// otherwise.
    /// </summary>
    [Serializable]
    [DataContract]
    public class CfmAlertItemBpcTransition : CfmAlertItem
    {
        #region Private data members.
        /// <summary>
        /// One entry per channel: the last detector event seen on it, whether that event counted as
        /// a transition, and the level the transition implied.
        /// </summary>
        private class CfmBpcChannelAlerts
        {
            public bool transitionDetected;             // true, if transition occurred
            public ECfmAlertLevel alertLevel;           // alert level detected
            public CfmStreamCompoundBPC detectorEvent;  // detector event details

            public CfmBpcChannelAlerts(ECfmAlertLevel alertLevel, bool transitionDetected, CfmStreamCompoundBPC detectorEvent)
            {
                this.alertLevel = alertLevel;
                this.detectorEvent = detectorEvent;
                this.transitionDetected = transitionDetected;
            }
        }
        /// <summary>
        /// Keyed by channel name and cleared at both sampling start and stop, so no channel history
        /// carries over between sessions.
        /// </summary>
        private Dictionary<String, CfmBpcChannelAlerts> BpcChannelAlerts = new Dictionary<String, CfmBpcChannelAlerts>();

        /// <summary>
        /// Set only once by the static constructor when the type is first used, so later changes to
        /// the user settings are not seen by this class.
        /// </summary>
        private static bool isChimeEnabled;
        private static bool isBlinkingEnabled;

        static CfmAlertItemBpcTransition()
        {
            // The chime needs both BPC switches on, while blinking needs only the alerts switch.
            isChimeEnabled = SharedSettings.CommonUserSettings.EnableBPCClinicalAlertChime && SharedSettings.CommonUserSettings.EnableBPCClinicalAlerts;
            isBlinkingEnabled = SharedSettings.CommonUserSettings.EnableBPCClinicalAlerts;
        }
        #endregion

        /// <summary>
        /// Level stays Unknown until OnSamplingStarted sets Information.
        /// </summary>
        public CfmAlertItemBpcTransition()
            : base("BpcTransition", ECfmAlertCategory.Clinical)
        {
        }

        public override string GetName()
        {
            return CfmShared.Properties.Resources.AlertBpcTransitionName;
        }

        public override string GetDescription()
        {
            return CfmShared.Properties.Resources.AlertBpcTransitionDescription;
        }

        /// <summary>
        /// Returns the event type name of the last transition, "None" after a change to
        /// Automatic_Unscorable, and empty after start or stop.
        /// </summary>
        public override string GetDetailDescription()
        {
            return AlertDetailDescription;
        }

        /// <summary>
        /// Starts from Information with no channel history and publishes "None" as the last
        /// detected transition.
        /// </summary>
        public override bool OnSamplingStarted(byte savedConfigurationId, string configurationXml)
        {
            AlertLevel = ECfmAlertLevel.Information;
            AlertDetailDescription = string.Empty;
            BpcChannelAlerts.Clear();
            SharedSettings.CommonUserSettings.LastBpcTransitionDetected = ECfmScoringEventType.None.ToString();
            return true;
        }

        public override bool ProcessDataFrame(CfmDataFrame frame)
        {
            bool isOperationSetupChanged = false;

            // Frames without a CompoundBPC stream leave the alert unchanged and return false.
            CfmStreamCompoundBPC evt = (CfmStreamCompoundBPC)frame["CompoundBPC"];


            if(evt != null)
            {
                // The level goes through a local because a property cannot be passed as a ref
                // argument.
                ECfmAlertLevel alertLevel = AlertLevel;
                isOperationSetupChanged = ProcessBpcTransition(evt, ref alertLevel);
                AlertLevel = alertLevel;
            }

            return isOperationSetupChanged;
        }

        /// <summary>
        /// This routine stores last bpc transition events for all channels in the system and checks wheter a transition occurred. Alert level
        /// and detail description are updated upon transitions.
        /// </summary>
        /// <param name="detectorEvent"></param>
        /// <param name="alertLevel">alert level has been set to information by caller (if needed), you can change it, if required, to any alert level otherwise.</param>
        /// <returns>true, if transition detected.</returns>
        private bool ProcessBpcTransition(CfmStreamCompoundBPC detectorEvent, ref ECfmAlertLevel alertLevel)
        {
            // The first pass compares each listed channel's new event type with its stored one and
            // replaces the entry. The second pass works out the result from all stored entries.
            bool transitionDetected = false;
            // newAlertLevel stays Unknown unless a transition sets it, so a channel stored without a
            // transition carries level Unknown.
            ECfmAlertLevel newAlertLevel = ECfmAlertLevel.Unknown;


            /**
             * Check all channels for transition. A new channel is stored without transition.
             */
            foreach (String ch in detectorEvent.DetectorData.Channels)
            {
                // Channel exists.
                if (BpcChannelAlerts.ContainsKey(ch))
                {
                    CfmBpcChannelAlerts alert = null;
                    BpcChannelAlerts.TryGetValue(ch, out alert);

                    // A transition means the event type differs from the one stored for this
                    // channel; the same type again is not a transition.
                    if (alert != null && alert.detectorEvent.DetectorData.EventType != detectorEvent.DetectorData.EventType)
                    {
                        transitionDetected = true;

                        // A change into Automatic_Unscorable gives Information and records "None"
                        // as the detail.
                        if (detectorEvent.DetectorData.EventType == ECfmScoringEventType.Automatic_Unscorable)
                        {
                            newAlertLevel = ECfmAlertLevel.Information;
                            AlertDetailDescription = ECfmScoringEventType.None.ToString();
                        }
                        else
                        {
                            // A change from Automatic_Unscorable to a BPC type still sets Caution
                            // and the detail, but the entry is stored unflagged, so the second
                            // pass does not raise it.
                            if (alert.detectorEvent.DetectorData.EventType == ECfmScoringEventType.Automatic_Unscorable)
                            {
                                // exception here: Unscorable -> BPC in not considered as a transition
                                transitionDetected = false;
                            }


                            newAlertLevel = ECfmAlertLevel.Caution;
                            AlertDetailDescription = detectorEvent.DetectorData.EventType.ToString();
                        }
                        // The shared setting follows the detail on every type change, including
                        // the change from Unscorable to BPC.
                        SharedSettings.CommonUserSettings.LastBpcTransitionDetected = AlertDetailDescription;
                    }

                    // Overwriting the entry also clears a flag left by an earlier event, so a
                    // channel counts as in transition only for the event that changed it.
                    BpcChannelAlerts[ch] = new CfmBpcChannelAlerts(newAlertLevel, transitionDetected, detectorEvent);

                }
                // New channel found in event.
                else
                {
                    // Only the first channel seen in a session publishes its event type, or "None"
                    // for Unscorable, as the starting value; new channels are never flagged.
                    if (BpcChannelAlerts.Count == 0)
                    {
                        if (detectorEvent.DetectorData.EventType == ECfmScoringEventType.Automatic_Unscorable)
                        {
                            SharedSettings.CommonUserSettings.LastBpcTransitionDetected = ECfmScoringEventType.None.ToString();
                        }
                        else
                        {
                            SharedSettings.CommonUserSettings.LastBpcTransitionDetected = detectorEvent.DetectorData.EventType.ToString();
                        }
                    }

                    BpcChannelAlerts.Add(ch, new CfmBpcChannelAlerts(newAlertLevel, false, detectorEvent));
                }
            }// foreach


            // The result depends on every stored channel, not just the ones in this event;
            // newAlertLevel takes the level of the last flagged entry in dictionary order.
            transitionDetected = false;
            foreach (KeyValuePair<String, CfmBpcChannelAlerts> item in BpcChannelAlerts)
            {
                if (item.Value.transitionDetected)
                {
                    transitionDetected = true;
                    newAlertLevel = item.Value.alertLevel;
                }
            }

            if (transitionDetected)
            {
                // Example: the level is Information and channel C3 moves from one BPC type to
                // another, so its entry is flagged Caution, the level becomes Caution and true is
                // returned. If C3 then repeats the same type, it is stored unflagged, nothing is
                // flagged, and the level goes back to Information, again returning true. A flagged
                // level equal to the current one returns false.
                if (alertLevel == newAlertLevel) transitionDetected = false;
                alertLevel = newAlertLevel;
            }
            else
            {
                // With no flagged channel, any level other than Information is reset to
                // Information and reported as a change.
                if (alertLevel != ECfmAlertLevel.Information)
                {
                    alertLevel = ECfmAlertLevel.Information;
                    transitionDetected = true;
                }
            }
            return transitionDetected;
        }

        /// <summary>
        /// Falls to Unknown and clears the history and the shared setting, matching the reset in
        /// OnSamplingStarted.
        /// </summary>
        public override bool OnSamplingStopped()
        {
            AlertLevel = ECfmAlertLevel.Unknown;
            AlertDetailDescription = string.Empty;
            BpcChannelAlerts.Clear();
            SharedSettings.CommonUserSettings.LastBpcTransitionDetected = ECfmScoringEventType.None.ToString();
            return true;
        }

        public override bool GetChimeEnabled()
        {
            return isChimeEnabled;
        }

        public override bool GetBlinkingEnabled()
        {
            return isBlinkingEnabled;
        }

    }



    /// <summary>
    /// The level is Caution while at least one channel is in seizure and Information once none is.
    /// </summary>
    [Serializable]
    [DataContract]
    public class CfmAlertItemNewbornSeizure : CfmAlertItem
    {
        private static bool isChimeEnabled;
        private static bool isBlinkingEnabled;

        /// <summary>
        /// Channels currently in seizure; being a set, repeated start or heartbeat events for one
        /// channel count once.
        /// </summary>
        private HashSet<String> ChannelsInSeizure = new HashSet<string>();

        static CfmAlertItemNewbornSeizure()
        {
            // The chime needs both NSZ switches on, while blinking needs only the alerts switch;
            // both are read once when the type is first used.
            isChimeEnabled = SharedSettings.CommonUserSettings.EnableNSZClinicalAlertChime && SharedSettings.CommonUserSettings.EnableNSZClinicalAlerts;
            isBlinkingEnabled = SharedSettings.CommonUserSettings.EnableNSZClinicalAlerts;
        }

        public CfmAlertItemNewbornSeizure()
            : base("NewbornSeizure", ECfmAlertCategory.Clinical)
        { 
        }

        public override string GetName()
        {
            return CfmShared.Properties.Resources.AlertNewbornSeizureName;
        }

        public override string GetDescription()
        {
            return CfmShared.Properties.Resources.AlertNewbornSeizureDescription;
        }
        
        public override string GetDetailDescription()
        {
            return string.Empty;
        }

        /// <summary>
        /// Sets Information but does not empty ChannelsInSeizure; only OnSamplingStopped does that.
        /// </summary>
        public override bool OnSamplingStarted(byte savedConfigurationId, string configurationXml)
        {
            AlertLevel = ECfmAlertLevel.Information;
            return true;
        }

        public override bool ProcessDataFrame(CfmDataFrame frame)
        {
            bool isOperationSettingChanged = false;
           // Frames without a DetectorNSZ stream leave the alert unchanged and return false.
           CfmStreamDetectorNSZ evt = (CfmStreamDetectorNSZ)frame["DetectorNSZ"];


            if (evt != null)
            {
                ECfmAlertLevel alertLevel = AlertLevel;
                // Any trigger value other than StartOrHartbeat is treated as a seizure end.
                if (evt.CurrentTrigger == CfmStreamDetectorNSZ.EventTrigger.StartOrHartbeat)
                {
                    isOperationSettingChanged = ProcessStartOfSeizure(evt, ref alertLevel);
                }
                else
                {
                    isOperationSettingChanged = ProcessEndOfSeizure(evt, ref alertLevel);
                }

                AlertLevel = alertLevel;
            }

            return isOperationSettingChanged;
        }

        /// <summary>
        /// Only the step from an empty set to a non-empty one sets Caution and returns true;
        /// heartbeats for channels already listed, or channels joining while others are in seizure,
        /// return false.
        /// </summary>
        private bool ProcessStartOfSeizure(CfmStreamDetectorNSZ detectorEvent, ref ECfmAlertLevel alertLevel)
        {
            bool isOperationSettingsChanged = false;

            foreach(String ch in detectorEvent.DetectorData.Channels)
            {
                if (!ChannelsInSeizure.Contains(ch))
                {
                    if (ChannelsInSeizure.Count == 0)
                    {
                        isOperationSettingsChanged = true;
                        alertLevel = ECfmAlertLevel.Caution;
                    }
                  
                    ChannelsInSeizure.Add(ch);
                }
            }

            return isOperationSettingsChanged;
        }

        /// <summary>
        /// After each listed channel is removed, an empty set gives Information and true, even if
        /// it was already empty. Example: from {C3, C4}, ending C3 leaves {C4} and returns false,
        /// then ending C4 returns true. An event listing no channels changes nothing.
        /// </summary>
        private bool ProcessEndOfSeizure(CfmStreamDetectorNSZ detectorEvent, ref ECfmAlertLevel alertLevel)
        {
            bool isOperationSettingsChanged = false;

            foreach (String ch in detectorEvent.DetectorData.Channels)
            {
                if (ChannelsInSeizure.Contains(ch))
                {
                    ChannelsInSeizure.Remove(ch);
                }


                if (ChannelsInSeizure.Count == 0)
                {
                    isOperationSettingsChanged = true;
                    alertLevel = ECfmAlertLevel.Information;
                }
            }

            return isOperationSettingsChanged;
        }

        /// <summary>
        /// Falls to Unknown and forgets all channels in seizure.
        /// </summary>
        public override bool OnSamplingStopped()
        {
            AlertLevel = ECfmAlertLevel.Unknown;
            ChannelsInSeizure.Clear();
            return true;

        }

        public override bool GetChimeEnabled()
        {
            return isChimeEnabled;
        }

        public override bool GetBlinkingEnabled()
        {
            return isBlinkingEnabled;
        }

    };

    /**
     * Indicate operation mode substage.
     */
    [Serializable]
    [DataContract]
    public class CfmAlertItemOperationMode : CfmAlertItem
    {
        /// <summary>
        /// The substage is the only payload: names and descriptions are empty and the lifecycle
        /// calls return false, so the caller sets both level and substage.
        /// </summary>
        [DataMember(IsRequired = true)]
        public ECfmOperationModeSubstage OperationModeSubstage { get; protected set; }

        public CfmAlertItemOperationMode(ECfmAlertLevel level, ECfmOperationModeSubstage operationModeSubstage)
            : base("OperationMode", ECfmAlertCategory.OperationMode)
        {
            AlertLevel = level;
            OperationModeSubstage = operationModeSubstage;
        }

        public override string GetName()
        {
            return string.Empty;
        }

        public override string GetDescription()
        {
            return string.Empty;
        }

        public override string GetDetailDescription()
        {
            return string.Empty;
        }

        public override bool OnSamplingStarted(byte savedConfigurationId, string configurationXml)
        {
            return false;
        }

        public override bool ProcessDataFrame(CfmDataFrame frame)
        {
            return false;
        }

        public override bool OnSamplingStopped()
        {
            return false;
        }
    }

    /**
     * Signal quality alert in the form of impedance.
     */
    [Serializable]
    [DataContract]
    public class CfmAlertItemSignalQuality : CfmAlertItem
    {
        /// <summary>
        /// Thresholds are compared directly with the impedance values; the hysteresis is in whole
        /// seconds.
        /// </summary>
        private double impedanceCautionTreshold;
        private double impedanceWarningThreshold;
        private int impedanceAlertHysteresisInSeconds;
        /// <summary>
        /// Frame time of the last applied or confirmed level, from which the hysteresis wait is
        /// measured.
        /// </summary>
        private DateTime lastFrameTime;

        /// <summary>
        /// The threshold crossed, or NaN below the caution threshold, which makes GetDescription
        /// return empty; being a DataMember, it is serialized although private.
        /// </summary>
        [DataMember(IsRequired = true)]
        private double AlertTresholdValue { get; set; }

        public CfmAlertItemSignalQuality(double impedanceCautionTreshold, double impedanceWarningThreshold, int impedanceAlertHysteresisInSeconds)
            : base("SignalQuality", ECfmAlertCategory.Acquisition)
        {
            this.impedanceCautionTreshold = impedanceCautionTreshold;
            this.impedanceWarningThreshold = impedanceWarningThreshold;
            this.impedanceAlertHysteresisInSeconds = impedanceAlertHysteresisInSeconds;
        }

        public override string GetName()
        {
            return CfmShared.Properties.Resources.AlertSignalQualityName;
        }

        public override string GetDescription()
        {
            string description = string.Empty;

            if (!double.IsNaN(AlertTresholdValue))
            {
                description = string.Format(CfmShared.Properties.Resources.AlertSignalQualityDescriptionFormat, AlertTresholdValue);
            }

            return description;
        }

        public override string GetDetailDescription()
        {
            return string.Empty;
        }

        /// <summary>
        /// lastFrameTime set to MinValue makes the first span measured from it very large, so the
        /// first delayed level change is not held back.
        /// </summary>
        public override bool OnSamplingStarted(byte savedConfigurationId, string configurationXml)
        {
            AlertLevel = ECfmAlertLevel.Unknown;
            lastFrameTime = DateTime.MinValue;
            return true;
        }

        public override bool ProcessDataFrame(CfmDataFrame frame)
        {
            bool contentChanged = false;
            CfmStreamLivePen livePenStream = (CfmStreamLivePen)frame["LivePen"];


           if (livePenStream!= null)
           {
                double impedance = 0.0;
                bool impedanceFound = false;
                // Only non-negative values from CfmProcessingUnitImpedance count, and the largest
                // wins. If none qualifies, the alert stays as it is and returns false.
                foreach(CfmLivePenData data in livePenStream)
                {
                    if (data.StreamId == "CfmProcessingUnitImpedance")
                    {
                        if (data.Value >= 0)
                        {
                            // IMPEDANCE: if more than one present, this alert shows the max one
                            // make the difference between valid impedance and hardware issue
                            impedance = Math.Max(impedance, data.Value);
                            impedanceFound = true;
                        }
                    }
                }

                if (impedanceFound)
                {
                    // Get new Alert Level
                    ECfmAlertLevel newLevel;
                    // Example with caution 5 and warning 10: 4.9 gives Information and NaN, 7
                    // gives Caution with threshold 5, and 10 or more gives Warning with threshold
                    // 10.
                    if (impedance < this.impedanceCautionTreshold)
                    {
                        newLevel = ECfmAlertLevel.Information;
                        AlertTresholdValue = double.NaN;
                    }
                    else if (impedance >= impedanceCautionTreshold && impedance < impedanceWarningThreshold)
                    {
                        newLevel = ECfmAlertLevel.Caution;
                        AlertTresholdValue = impedanceCautionTreshold;
                    }
                    else
                    {
                        newLevel = ECfmAlertLevel.Warning;
                        AlertTresholdValue = impedanceWarningThreshold;
                    }


                    DateTime frameTime = frame.FrameTime;
                    bool fixAlertState = false;
                    // A frame earlier than lastFrameTime, or a hysteresis of zero, makes a delayed
                    // change apply at once; lastFrameTime also moves back to the earlier frame.
                    if (lastFrameTime > frameTime || this.impedanceAlertHysteresisInSeconds == 0)
                    {
                        lastFrameTime = frameTime;
                        fixAlertState = true;
                    }

                    // Update internal data: once for upgrading, and additionally
                    // in case of downgrading after some condition is met.
                    if (newLevel < AlertLevel)
                    {
                        // A level with a lower enum value than the current one applies on its
                        // first frame and restarts the timing.
                        contentChanged = true;
                        AlertLevel = newLevel;
                        lastFrameTime = frameTime;
                    }
                    else if (newLevel > AlertLevel)
                    {
                        // Example with hysteresis 5, lastFrameTime 10:00:00 and frames giving a
                        // higher level value: at 10:00:03 the span is 3 s and nothing changes, and
                        // since lastFrameTime is not updated here, a frame at 10:00:06 (6 s > 5)
                        // applies it. A frame matching the current level in between refreshes
                        // lastFrameTime and restarts the wait.
                        TimeSpan timeSpan = (frameTime - lastFrameTime);
                        if (timeSpan.TotalSeconds > this.impedanceAlertHysteresisInSeconds  || fixAlertState)
                        {
                            contentChanged = true;
                            AlertLevel = newLevel;
                            lastFrameTime = frameTime;
                        }
                    }
                    else
                    {
                        // Since new level is the same, simply refresh timing info. 
                        lastFrameTime = frameTime;
                    }
                }
            }

            return contentChanged;
        }

        /// <summary>
        /// Only the level is reset; thresholds stay as built and lastFrameTime is reset by the next
        /// start.
        /// </summary>
        public override bool OnSamplingStopped()
        {
            AlertLevel = ECfmAlertLevel.Unknown;
            return true;
        }
    };


    /// <summary>
    /// The level comes from the constructor or the AlertLevel setter; the lifecycle calls return
    /// false.
    /// </summary>
    [Serializable]
    [DataContract]
    public class CfmAlertItemStorageQuota : CfmAlertItem
    {
        public CfmAlertItemStorageQuota(ECfmAlertLevel initialLevel)
            : base("StorageQuota", ECfmAlertCategory.SystemStatus)
        {
            this.AlertLevel = initialLevel;
        }

        public override string GetName()
        {
            return CfmShared.Properties.Resources.AlertStorageQuotaName;
        }

        public override string GetDescription()
        {
            string description = string.Empty;

            // Only Caution and Warning have text; any other level gives an empty description.
            switch(AlertLevel)
            {
                case ECfmAlertLevel.Caution:
                    description = CfmShared.Properties.Resources.AlertStorageQuotaCaution;
                    break;
                case ECfmAlertLevel.Warning:
                    description = CfmShared.Properties.Resources.AlertStorageQuotaWarning;
                    break;
            }


            return description;
        }

        public override string GetDetailDescription()
        {
            return string.Empty;
        }

        public override bool OnSamplingStarted(byte savedConfigurationId, string configurationXml)
        {
            return false;
        }

        public override bool ProcessDataFrame(CfmDataFrame frame)
        {
            return false;
        }

        public override bool OnSamplingStopped()
        {
            return false;
        }
    }
}
