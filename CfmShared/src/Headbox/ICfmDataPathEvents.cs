/*
 * Declares the events an implementer raises when sampling starts, when a data frame arrives, and
 * when sampling stops normally or unexpectedly.
 */
namespace CfmShared.Headbox
{
    #region Strict namespaces
    using System;
    using CfmShared.Data;
    #endregion

    public interface ICfmDataPathEvents
    {
        event EventHandler<CfmEventArgsSamplingStarted> SamplingDataStarted;

        event EventHandler<CfmEventArgsDataFrame> SamplingDataArrived;

        /// <summary>
        /// Carries the same argument type as SamplingDataStarted, while the normal stop carries
        /// plain EventArgs.
        /// </summary>
        event EventHandler<CfmEventArgsSamplingStarted> UnexpectedStopSampling;

        event EventHandler<EventArgs> SamplingDataStopped;
    }
}
