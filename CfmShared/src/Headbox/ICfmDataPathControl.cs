namespace CfmShared.Headbox
{
    #region Strict namespaces
    using CfmShared.Data;
    #endregion

    /// <summary>
    /// Starts and stops the acquisition data flow.
    /// </summary>
    public interface ICfmDataPathControl
    {
        /// <summary>
        ///   Configures and starts the data flow.
        /// </summary>
        /// <param name="savedConfigurationId">
        ///   Identifier for the profile used in this acquisition.
        /// </param>
        /// <param name="dataPathConfiguration">
        ///   A string representing the configuration for this component.
        /// </param>
        void StartSampling(byte savedConfigurationId, string dataPathConfiguration);

        /// <summary>
        ///   Stops all operations related with signal sampling and data processing.
        /// </summary>
        void StopSampling();
    }
}
