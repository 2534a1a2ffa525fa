namespace CfmShared.Data
{
    using System;

    using CfmShared.Data;

    /// <summary>
    /// Event arguments for a data frame event.
    /// </summary>
    [Serializable]
    public class CfmEventArgsDataFrame : EventArgs
    {
        /// <summary>
        /// Shared reference to the frame; handlers see the same instance the sender holds.
        /// </summary>
        public readonly CfmDataFrame EventPayload;

        public CfmEventArgsDataFrame(CfmDataFrame eventPayload)
        {
            EventPayload = eventPayload;
        }
    }
}
