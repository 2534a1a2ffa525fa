namespace CfmShared.Headbox
{
    #region Strict namespaces
	#endregion

    /// <summary>
    /// Connection and maintenance control of a logical headbox.
    /// </summary>
    public interface ICfmInternalLogicalHeadboxControl
    {
        /// <summary>
        ///   Checks whether this logical headbox has an opened connection
        ///   with its concrete headbox implementation supplier.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        ///   Establishes connection and parameter stipulation with concrete headbox implementation.
        /// </summary>
        /// <returns>
        ///   True when connection could be created and deals with headbox properly.
        /// </returns>
        bool OpenConnection();

        /// <summary>
        ///   Stops the logical headbox connection with concrete headbox implementation if exists.
        /// </summary>
        void CloseConnection();

        /// <summary>
        ///   Inquires whether a firmware update is required.
        /// </summary>
        /// <returns>
        ///   True when an upload is required and false otherwise.
        /// </returns>
        bool IsFirmwareRequired();

        /// <summary>
        ///   Starts a firmware upload.
        /// </summary>
        void DoFirmwareUpdate();

        /// <summary>
        /// Results are reported through ICfmExtraEvents.HeadboxCheckEvent.
        /// </summary>
        void DoHeadboxCheck();
    }
}
