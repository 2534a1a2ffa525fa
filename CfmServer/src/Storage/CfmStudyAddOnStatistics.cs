/*
 * Holds approximate size, total period and recording period figures for a study, each starting at
 * zero.
 */
using System;


namespace CfmServer.Storage
{
  internal class CfmStudyAddOnStatistics
  {
    public long ApproximateStudySizeBytes { get; set; }
    public TimeSpan ApproximateTotalStudyPeriod { get; set; }
    public TimeSpan ApproximateStudyRecordingPeriod { get; set; }

    public CfmStudyAddOnStatistics()
    {
      ApproximateStudySizeBytes = 0;
      ApproximateTotalStudyPeriod = TimeSpan.Zero;
      ApproximateStudyRecordingPeriod = TimeSpan.Zero;
    }
  }


}
