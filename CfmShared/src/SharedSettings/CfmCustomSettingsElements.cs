namespace CfmShared.SharedSettings
{
    #region Strict namespaces
    using System;
    using CfmShared.Data;
    using CfmShared.Helpers;
    #endregion

    #region Strict enum
    public enum ECfmEditableListItemState : int { Unchanged, Changed, New, ValidationError }

    [Flags]
    public enum ECfmLocationPolicy : int { PatientInfoFullAcess = 1, PatientInfoReadOnly = 1 << 1, PatientInfoMaskPrivate = 1 << 2 }

    [Flags]
    public enum ECfmLocationType : int { LocalHardDrive = 1, RemoteServer = 1 << 2, TransientMask = 1 << 4, USB = (1 << 4) + (1 << 1), NetworkShare = (1 << 4) + 1 + (1 << 1) }

    /// <summary>
    /// Tells the caller whether to continue, quit, or warn and quit after a settings operation.
    /// </summary>
    public enum ECfmSettingsManipulationReturn : int { KeepGoing, ExitProcess, ShowWarningAndExit }

    #endregion

    /// <summary>
    /// Component shown in the user rights section of the settings UI.
    /// </summary>
    public interface ICfmUserRightsParticipant
    {
        /// <summary>
        ///   Determines the order in which the settings will be arranged in the
        ///   "Users rights" section in Settings UI.
        /// </summary>
        int RightsDisplayOrder { get; set; }

        /// <summary>
        ///   Specifies whether the component can be disabled per user or not
        ///   (in terms of rights).
        /// </summary>
        /// <remarks>
        ///   Not all users settings are absolutely mandatory for general usability but
        ///   functionality undermining security rights are.
        /// </remarks>
        bool CanDisableForUsers { get; set; }
    }
}
