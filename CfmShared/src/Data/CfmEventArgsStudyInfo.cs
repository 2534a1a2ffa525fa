namespace CfmShared.Data
{
    using System;

    /// <summary>
    /// Event arguments for a study info event.
    /// </summary>
    public class CfmEventArgsStudyInfo : EventArgs
    {
        /// <summary>
        /// Stored as passed; may be null.
        /// </summary>
        public readonly CfmStudyInfo StudyInfo;

        public CfmEventArgsStudyInfo(CfmStudyInfo studyInfo)
        {
            this.StudyInfo = studyInfo;
        }
    }
}
