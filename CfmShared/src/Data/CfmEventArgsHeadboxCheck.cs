using System;

namespace CfmShared.Data
{
    /// <summary>
    /// Provides data for the CFM headbox check events.
    /// </summary>
    public class CfmEventArgsHeadboxCheck : System.EventArgs
    {
        /// <summary>
        /// Gets whether the check status is Ok.
        /// </summary>
        public bool okstatus;

        /// <summary>
        /// Gets whether the check has finished.
        /// </summary>
        public bool finished;

        /// <summary>
        /// Initializes a new instance of the <see cref="CfmEventArgsHeadboxCheck">CfmEventArgsHeadboxCheck</see> class.
        /// </summary>
        /// <param name="okstatus">Whether the check status is Ok.</param>
        /// <param name="finished">Whether the check has finished.</param>
        public CfmEventArgsHeadboxCheck(bool okstatus, bool finished)
        {
            // The two flags are independent: finished with okstatus false reports a failed check,
            // while finished false marks an interim update.
            this.okstatus = okstatus;
            this.finished = finished;
        }
    }
}
