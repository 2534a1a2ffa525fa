namespace CfmShared.ProcessingUnits
{
    #region Strict namespaces
    using System;
    using System.Xml;
    using CfmShared.Data;
    #endregion

    /// <summary>
    ///   Describes what is a processing unit. Processing
    ///   units are used on the acquisition data path.
    /// </summary>
    public interface ICfmProcessingUnit
    {
        /// <summary>
        ///   The identifier for the profile that will be used in 
        ///   this sampling.
        /// </summary>
        /// <param name="savedConfigurationId">
        ///   A new variable containing an identifier for the saved configuration
        ///   to use.
        /// </param>
        /// <param name="configuration">
        ///   The profile as an XML document containing its configuration.
        /// </param>
        void PrepareForSampling(byte savedConfigurationId, XmlDocument configuration);

        /// <summary>
        ///   Notification for this component that the sampling has stopped.
        /// </summary>
        void SamplingStopped();

        /// <summary>
        ///   Identifies when a processing unit is a latent processor,
        ///   i.e. its data flow should be tied to the study's write buffer.
        /// </summary>
        ECfmProcessingUnitKind UnitKind { get; }

        /// <summary>
        ///   Gets a value indicating whether this unit runs internally, externally or for both cases.
        /// </summary>
        ECfmProcessingUnitType UnitType { get; }

        /// <summary>
        ///   Process specified data frame and raise the DataProcessed event
        ///   for continuity in the data path.
        /// </summary>
        /// <param name="frame">
        ///   The specified data frame.
        /// </param>
        void ProcessDataFrame(CfmDataFrame frame);

        /// <summary>
        /// Raised when a frame is processed, so the next step in the data path gets it.
        /// </summary>
        event EventHandler<CfmEventArgsDataFrame> DataProcessed;
    }

    /// <summary>
    ///   Describes how this results from a processing execution should
    ///   be used.
    /// </summary>
    public enum ECfmProcessingUnitKind : int { Immediate, Latent }
    /// <summary>
    /// Whether the unit runs internally, externally or both.
    /// </summary>
    public enum ECfmProcessingUnitType : int { Internal, External, Both }
}
