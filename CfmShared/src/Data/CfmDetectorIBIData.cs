namespace CfmShared.Data {
    using System;
    using System.Runtime.Serialization;
    using RENTAVIA.CFM.Analyzers;

    /// <summary>
    /// A class to hold scored event data from the IBI detector.
    /// </summary>
    [DataContract, Serializable]
    public class CfmDetectorIBIData : CfmScoringEventData {
        #region Properties

        /// <summary>
        /// Gets or sets the unique data.
        /// </summary>
        [DataMember]
        public string Data { get; private set; }

        /// <summary>
        /// Gets or sets the internal type of the event.
        /// </summary>
        [DataMember]
        public EVENT_TYPE InternalType { get; private set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of the <see cref="CfmDetectorIBIData"/> class.
        /// </summary>
        /// <param name="channels">The channels this event is associated with.</param>
        /// <param name="data">The detector data.</param>
        /// <param name="type">The internal event type.</param>
        public CfmDetectorIBIData(string[] channels, string data, EVENT_TYPE type)
            : base(channels, ECfmEventSource.Bedside, ECfmScoringEventType.Automatic_IBI, string.Empty) {
            // Source is always Bedside and type always Automatic_IBI, with an empty string passed
            // to the base. The private setters leave Data and InternalType fixed after
            // construction except through deserialization.
            Data = data;
            InternalType = type;
        }
        #endregion
    }
}
