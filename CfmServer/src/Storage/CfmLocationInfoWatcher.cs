using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CfmShared;
using CfmShared.Data;
using ZalrorioWinApiHelpers;
using CfmServer.Properties;
using CfmShared.LocationConfiguration;


namespace CfmServer.Storage
{
    /// <summary>
    /// Rescans one location every 60 seconds, or at once when a refresh is forced. It reports to
    /// the owning location on the first scan and then only when counts, time zone or disk space
    /// change. It ends on its own stop event or the host's stop event.
    /// </summary>
    class CfmLocationInfoWatcher
    {
        private const int REFRESH_INTERVAL_MILLISEC = 60000;

        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger ();

        /// <summary>
        /// This event is used to stop watcher thread
        /// </summary>
        private readonly ManualResetEvent stopWatcherEvent = new ManualResetEvent ( false );

        /// <summary>
        /// This event is used to inform watcher thread to refresh location info immediately
        /// </summary>
        private readonly ManualResetEvent enforceRefreshEvent = new ManualResetEvent ( false );

        /// <summary>
        /// The CfmLocation which is a parent of the watcher
        /// </summary>
        private CfmLocation target;

        private CfmLocationInfo targetLocationInfo;

        /// <summary>
        /// This thread monitors location directory for potential changes
        /// </summary>
        private Thread watcherThread;

        /// <summary>
        /// Root directory of the location we're monitoring
        /// </summary>
        private string locationPath;

        /// <summary>
        /// Channel used to determine a single period of recording (elapsedTime).
        /// </summary>
        private string streamToCalculateStudyRecordingPeriod;

        /// <summary>
        /// Hosting host's stop event.
        /// </summary>
        private readonly ManualResetEvent hostingStopEvent;

        /// <summary>
        /// Current gathered information about the location
        /// </summary>
        private CfmLocationInfo previousLocationInfo;

        /// <summary>
        /// The host's stop event is shared with the other wait handles, so a host shutdown ends
        /// this thread without StopWatching being called.
        /// </summary>
        public CfmLocationInfoWatcher ( CfmLocation target, CfmLocationInfo targetLocationInfo,
                                        string locationRootDirectory, ManualResetEvent hostingStopEvent )
        {
            this.target = target;
            this.targetLocationInfo = targetLocationInfo;
            locationPath = locationRootDirectory;
            this.hostingStopEvent = hostingStopEvent;

            streamToCalculateStudyRecordingPeriod = Settings.Default.StreamToCalculateStudyRecordingPeriod;
        }

        /// <summary>
        /// Start watching target location
        /// </summary>
        public void StartWatching ()
        {
            watcherThread = new Thread ( WatcherThreadEntry );
            watcherThread.Priority = ThreadPriority.Lowest;
            watcherThread.Start ();
        }

        /// <summary>
        /// Stop watching target location
        /// </summary>
        public void StopWatching ()
        {
            log.Debug ( "!!!!!!!!!!!!!!!!!Stoping location watcher for {0}", locationPath );
            stopWatcherEvent.Set ();
            // Blocks until the current scan finishes. The scan checks both stop events between its
            // two study passes, so the wait is usually short.
            watcherThread.Join ();
            log.Debug ( "!!!!!!!!!!!!!!!!!Location watcher for {0} has stopped", locationPath );
        }

        /// <summary>
        /// Forces watched thread to refresh location info.
        /// </summary>
        public void EnforceRefresh ()
        {
            enforceRefreshEvent.Set ();
        }

        /// <summary>
        /// Entry point of the watching thread
        /// </summary>
        private void WatcherThreadEntry ()
        {
            NLog.LogManager.GetCurrentClassLogger ().Debug ( "@@@@@@@@@@@@@ Thread from {0} id {1} started", "CfmLocationWatcher, WatcherThreadEntry", WinApi.GetCurrentThreadId () );

            // The order matters: WaitAny returns the index, and only index 1 (forced refresh) or a
            // timeout means keep running. Index 0 or 2 means stop.
            WaitHandle [] handles = new WaitHandle [] {stopWatcherEvent, enforceRefreshEvent, hostingStopEvent};

            int eventNr = -1;

            log.Trace ( "Location watcher started {0}", locationPath );

            // watchig loop
            do
            {
                // The first scan always notifies, even when the data matches nothing earlier, so
                // the location gets an initial state.
                if ( previousLocationInfo == null )
                {
                    CfmLocationInfo location = GatherLocationInfo ( out Dictionary<Guid, CfmStudyAddOnStatistics> activeStatisticsByStudy,
                                                                    out Dictionary<Guid, CfmStudyAddOnStatistics> trashedStatisticsByStudy);
                    previousLocationInfo = location;

                    // Notify a change...
                    try
                    {
                        // Zero timeout only polls. A pending stop suppresses the notification,
                        // because the scan may have been cut short and its numbers partial.
                        eventNr = WaitHandle.WaitAny ( handles, 0 );       // Check whether there isn't a stop or enforce refresh event
                        if ( eventNr == WaitHandle.WaitTimeout || eventNr == 1 )
                        {
                            target.LocationInfoChanged ( location, activeStatisticsByStudy, trashedStatisticsByStudy );
                        }
                    }
                    catch ( Exception ex )
                    {
                        log.Warn ( "Couldn't notify location regarting information change. Initial run. <<{0}>>", ex.Message );
                    }
                }
                else
                {
                    CfmLocationInfo location = GatherLocationInfo ( out Dictionary<Guid, CfmStudyAddOnStatistics> activeStatisticsByStudy,
                                                                    out Dictionary<Guid, CfmStudyAddOnStatistics> trashedStatisticsByStudy );

                    // If location info has changed from last time, publish the new one and save it
                    if ( LocationInfoChanged ( location ) )
                    {
                        previousLocationInfo = location;

                        log.Trace ( "Location info changed {0} ", locationPath );

                        // Notify a change...
                        try
                        {
                            eventNr = WaitHandle.WaitAny ( handles, 0 );       // Check whether there isn't a stop or enforce refresh event
                            if ( eventNr == WaitHandle.WaitTimeout || eventNr == 1 )
                            {
                                target.LocationInfoChanged ( location, activeStatisticsByStudy, trashedStatisticsByStudy );
                            }
                        }
                        catch ( Exception ex )
                        {
                            log.Warn ( "Couldn't notify location regarting information change. Consequent run. <<{0}>>", ex.Message );
                        }

                    }
                }

                // Reset enforce flag (inefective if flag is not set)
                enforceRefreshEvent.Reset ();

                // We'll wait until timer is elapsed or stop event has been signalled
                eventNr = WaitHandle.WaitAny ( handles, REFRESH_INTERVAL_MILLISEC );

            } while ( eventNr == WaitHandle.WaitTimeout || eventNr == 1 );
            NLog.LogManager.GetCurrentClassLogger ().Debug ( "@@@@@@@@@@@@@ Thread from {0} id {1} finished", "CfmLocationWatcher, WatcherThreadEntry", WinApi.GetCurrentThreadId () );
        }

        /// <summary>
        /// Compares only counts, time zone and the two disk values. A change in study sizes alone
        /// does not trigger a notification. The time zone is compared with Equals, so
        /// ServerTimeZoneInfo must not be null.
        /// </summary>
        private bool LocationInfoChanged ( CfmLocationInfo newLocationInfo )
        {
            if ( previousLocationInfo.NumberOfActiveStudies != newLocationInfo.NumberOfActiveStudies )
                return true;

            if ( previousLocationInfo.NumberOfTrashedStudies != newLocationInfo.NumberOfTrashedStudies )
                return true;

            if ( !previousLocationInfo.ServerTimeZoneInfo.Equals ( newLocationInfo.ServerTimeZoneInfo ) )
                return true;

            if ( previousLocationInfo.TotalLocationSpaceBytes != newLocationInfo.TotalLocationSpaceBytes )
                return true;

            if ( previousLocationInfo.TotalLocationAvailableSpaceBytes != newLocationInfo.TotalLocationAvailableSpaceBytes )
                return true;

            return false;
        }

        /// <summary>
        /// Gathers disk capacity and statistics of active and trashed studies of the location.
        /// </summary>
        private CfmLocationInfo GatherLocationInfo ( out Dictionary<Guid, CfmStudyAddOnStatistics> activeStatisticsByStudy,
                                                     out Dictionary<Guid, CfmStudyAddOnStatistics> trashedStatisticsByStudy )
        {
            // Set first so the out values are defined even if the trashed scan is skipped; the
            // trashed dictionary then stays null.
            activeStatisticsByStudy = null;
            trashedStatisticsByStudy = null;

            log.Trace ( "Location watcher collects location information - started for {0}.", locationPath );
            
            // Starts from a copy of the configured info. When the disk query fails, the disk
            // values are left as that copy holds them.
            CfmLocationInfo locationInfo = new CfmLocationInfo ( targetLocationInfo );
            // Determine disk capacity
            bool success = CfmFileSystemUtilities.GetDiskFreeSpaceEx ( locationPath, out ulong freeBytesAvailableToUser,
                                                                       out ulong diskTotalNumberOfBytesOnDisk, out ulong diskTotalNumberOfFreeBytesOnDisk);
            if ( success )
            {
                // This stores the disk's total size, while the available
                // value is the part free to the current user. The ulong to long cast would go
                // negative only above about 9.2e18 bytes.
                locationInfo.TotalLocationSpaceBytes = ( long ) diskTotalNumberOfBytesOnDisk;
                locationInfo.TotalLocationAvailableSpaceBytes = ( long ) freeBytesAvailableToUser;
            }

            // Gather active studies statistics
            CfmFileSystemUtilities.GatherStudiesStatistics ( stopWatcherEvent, hostingStopEvent, locationPath, "_*.A?", 
                                                             streamToCalculateStudyRecordingPeriod, out int? numberOfActiveStudies, out long? totalActiveStudiesSpaceBytes,
                                                             out activeStatisticsByStudy );

            locationInfo.NumberOfActiveStudies = numberOfActiveStudies;
            locationInfo.TotalActiveStudiesSpaceBytes = totalActiveStudiesSpaceBytes;

            // Time to stop the watcher ?
            if ( !stopWatcherEvent.WaitOne ( 0 ) && !hostingStopEvent.WaitOne ( 0 ) )
            {
                // Gather trashed studies statistics
                CfmFileSystemUtilities.GatherStudiesStatistics ( stopWatcherEvent, hostingStopEvent, locationPath, "_*.T?",
                                                                 streamToCalculateStudyRecordingPeriod, out int? numberOfTrashedStudies, out long? totalTrashedStudiesSpaceBytes,
                                                                 out trashedStatisticsByStudy );

                locationInfo.NumberOfTrashedStudies = numberOfTrashedStudies;
                locationInfo.TotalTrashedStudiesSpaceBytes = totalTrashedStudiesSpaceBytes;
            }

            log.Trace ( "Location watcher collects location information - finished for {0}", locationPath );

            return locationInfo;
        }

        /// <summary>
        /// Calculates location info from the cached studies instead of scanning the location's studies,
        /// so the state of the location can be refreshed immediately.
        /// </summary>
        public static CfmLocationInfo CalculateLocationInfoFromCachedStudies ( string locationRootDirectory, ICfmLocationConfigurationElement locationInstanceInfo,
                                                                               Dictionary<Guid, CfmStudiesStorageItem> allStudies )
        {
            // All four totals start at zero, so a study whose flag is neither active nor trashed
            // adds nothing.
            CfmLocationInfo locationInfo = new CfmLocationInfo ( locationInstanceInfo ) { NumberOfActiveStudies = 0, TotalActiveStudiesSpaceBytes = 0,
                                                                                          NumberOfTrashedStudies = 0, TotalTrashedStudiesSpaceBytes = 0 };

            // Determine disk capacity - this could probably be done initially but better be stable
            bool success = CfmFileSystemUtilities.GetDiskFreeSpaceEx ( locationRootDirectory, out ulong freeBytesAvailableToUser,
                                                                       out ulong diskTotalNumberOfBytesOnDisk, out ulong diskTotalNumberOfFreeBytesOnDisk);
            if ( success )
            {
                locationInfo.TotalLocationSpaceBytes = ( long ) diskTotalNumberOfBytesOnDisk;
                locationInfo.TotalLocationAvailableSpaceBytes = ( long ) freeBytesAvailableToUser;
            }

            // Calculate numbers
            foreach( CfmStudiesStorageItem item in allStudies.Values )
            {
                CfmStudyInfo studyInfo = item.StudyInfo;
                if ( studyInfo.StudyFlags.LifetimeFlag == ECfmStudyFlagLifetime.Active )
                {
                    locationInfo.NumberOfActiveStudies = locationInfo.NumberOfActiveStudies + 1;
                    locationInfo.TotalActiveStudiesSpaceBytes = locationInfo.TotalActiveStudiesSpaceBytes + studyInfo.ApproximateStudySizeBytes;
                }
                else if ( studyInfo.StudyFlags.LifetimeFlag == ECfmStudyFlagLifetime.Trashed )
                {
                    locationInfo.NumberOfTrashedStudies = locationInfo.NumberOfTrashedStudies + 1;
                    locationInfo.TotalTrashedStudiesSpaceBytes = locationInfo.TotalTrashedStudiesSpaceBytes + studyInfo.ApproximateStudySizeBytes;
                }
            }

            return locationInfo;
        }
    }
}
