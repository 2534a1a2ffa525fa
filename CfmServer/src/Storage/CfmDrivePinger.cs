/*
 * Watches one storage location's root path on a background thread and tells the location when its
 * medium appears or disappears. Every two seconds the path is probed with a disk free space query,
 * and only a change from the last seen state triggers ConnectToMedium or DisconnectFromMedium.
 * StartPinging launches the thread created in the constructor, and StopPinging signals an event
 * and waits for the loop to exit.
 */
using System.Threading;
using CfmShared.LocationConfiguration;
using NLog;
using ZalrorioWinApiHelpers;

namespace CfmServer.Storage {
internal class CfmDrivePinger {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        private const int PING_INTERVAL_MILLISECONDS = 2000;

        #region private fields
        /// <summary>
        /// Starts false, so a drive present at the first probe yields one connect call, while a
        /// drive absent from the start yields no disconnect call.
        /// </summary>
        private bool driveReady = false;
        private CfmLocation location;
        private ICfmLocationConfigurationElement locationInstanceInformation;
        private Thread pingingThread;
        private ManualResetEvent stopEvent = new ManualResetEvent(false);
        #endregion

        #region constructor
        public CfmDrivePinger(CfmLocation location, ICfmLocationConfigurationElement locationInstanceInformation) {
            this.location = location;
            this.locationInstanceInformation = locationInstanceInformation;
            // The thread is created only once, here, so StartPinging can be called once per
            // instance and must come before StopPinging, whose Join fails on an unstarted thread.
            this.pingingThread = new Thread(PingingThread);
            this.pingingThread.Priority = ThreadPriority.AboveNormal;
        }
        #endregion


        #region public funcs
        public void StartPinging() {
            this.pingingThread.Start();
        }

        public void StopPinging() {
            stopEvent.Set();
            this.pingingThread.Join();
        }
        #endregion

        #region private funcs
        private void PingingThread() {
            log.Debug("@@@@@@@@@@@@@ Thread from {0} id {1} started", "CfmDrivePinger, PingingThread", WinApi.GetCurrentThreadId());

            bool stopSignalSent = false;
            while (!stopSignalSent) {
                bool mediumReady = PingDirectory(locationInstanceInformation.RootPath);
                if (mediumReady && !driveReady) {
                    driveReady = mediumReady;
                    log.Trace("Drive pinger for {0} founds medium connected. Notifying location.", locationInstanceInformation.RootPath);
                    location.ConnectToMedium(locationInstanceInformation, locationInstanceInformation.RootPath);
                } else if (!mediumReady && driveReady) {
                    driveReady = mediumReady;
                    log.Trace("Drive pinger for {0} founds medium disconnected. Notifying location.", locationInstanceInformation.RootPath);
                    location.DisconnectFromMedium(locationInstanceInformation.Description, locationInstanceInformation.IsReadonly);
                }

                // Returns true as soon as StopPinging sets the event, which ends the loop without
                // waiting out the interval; a probe that is already running finishes first.
                stopSignalSent = stopEvent.WaitOne(PING_INTERVAL_MILLISECONDS, true);
            }

            log.Debug("@@@@@@@@@@@@@ Thread from {0} id {1} finished", "CfmDrivePinger, PingingThread", WinApi.GetCurrentThreadId());
        }

        public static bool PingDirectory(string locationPath) {
            ulong freeBytesAvailable, totalNumberOfBytes, totalNumberOfFreeBytes;
            return CfmFileSystemUtilities.GetDiskFreeSpaceEx(locationPath, out freeBytesAvailable, out totalNumberOfBytes, out totalNumberOfFreeBytes);
        }
        #endregion

    }
}
