namespace CfmShared.LocationConfiguration
{
    #region Strict namespaces
    #endregion

    /// <summary>
    /// Root of location settings; changes persist only after Save.
    /// </summary>
    public interface ICfmLocationsConfiguration
    {
        /// <summary>
        ///   Exposes the configured location elements.
        /// </summary>
        ICfmLocationConfigurationElements Locations { get; set; }

        void Save();
    }
}
