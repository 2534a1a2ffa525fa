/*
 * Declares firmware-upload and headbox-check events, each with its own argument type.
 */
namespace CfmShared.Headbox
{
    #region Strict namespaces
    using System;
    using CfmShared.Data;
    #endregion

    public interface ICfmExtraEvents
    {
        event EventHandler<CfmEventArgsFirmwareUpload> FirmwareUploadEvent;

        event EventHandler<CfmEventArgsHeadboxCheck> HeadboxCheckEvent;
    }
}
