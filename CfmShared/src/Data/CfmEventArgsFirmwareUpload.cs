using System;

namespace CfmShared.Data
{
    /// <summary>
    /// Provides data for the CFM firmware upload events.
    /// </summary>
    public class CfmEventArgsFirmwareUpload : System.EventArgs
    {
        /// <summary>
        /// Gets the total size.
        /// </summary>
        public int totalsize;

        /// <summary>
        /// Gets the amount of bytes that have been read.
        /// </summary>
        public int readbytes;

        /// <summary>
        /// Gets whether the upload status is Ok.
        /// </summary>
        public bool okstatus;

        /// <summary>
        /// Gets whether the upload has finished.
        /// </summary>
        public bool finished;

        /// <summary>
        /// Initializes a new instance of the <see cref="CfmEventArgsFirmwareUpload">CfmEventArgsFirmwareUpload</see> class.
        /// </summary>
        /// <param name="totalsize">The total size.</param>
        /// <param name="readbytes">The amount of bytes that have been read.</param>
        /// <param name="okstatus">Whether the upload status is Ok.</param>
        /// <param name="finished">Whether the upload has finished.</param>
        public CfmEventArgsFirmwareUpload(int totalsize, int readbytes, bool okstatus, bool finished)
        {
            // Progress is readbytes out of totalsize; for example, 2048 of 8192 is 25 percent. The
            // fields are public and writable, so one event handler can change what later handlers
            // see.
            this.totalsize = totalsize;
            this.readbytes = readbytes;
            this.okstatus = okstatus;
            this.finished = finished;
        }
    }
}
