/*
 * Runs a lowest-priority background thread that, every 47 seconds, picks one random subdirectory
 * whose name starts with "~" under a location root and deletes it recursively. Start launches the
 * thread with the root path, and Stop signals the shared stop event. The loop, DeleteDirectory and
 * DeleteFiles poll that event after each file and each subdirectory, so a long deletion ends early
 * and leaves the partly emptied directory in place. Failures are logged at debug level and skipped
 * rather than thrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using CfmShared;
using CfmShared.Data;
using ZalrorioWinApiHelpers;
using CfmServer.Properties;


namespace CfmServer.Storage
{
    /// <summary>
    /// Low priority background worker which periodically deletes directories of a location
    /// that are intended for deletion, one directory per iteration.
    /// </summary>
    class CfmLazyDeleter
    {
        private NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// This thread deletes directories intended for deletion
        /// </summary>
        private Thread deleterThread;
        /// <summary>
        /// Pause between passes; each pass deletes at most one "~" directory tree.
        /// </summary>
        private readonly TimeSpan ITERATION_INTERVAL = TimeSpan.FromSeconds(47);
        /// <summary>
        /// This event is used to force deleting thread to stop
        /// </summary>
        private ManualResetEvent stopEvent = new ManualResetEvent(false);

        private string currentDeleteDirectory = string.Empty;

        /// <summary>
        /// Construct lazy deleter instance
        /// </summary>
        public CfmLazyDeleter()
        {
        }

        public void Start ( string locationRootDirectory )
        {
            currentDeleteDirectory = locationRootDirectory;

            if ( deleterThread != null )
            {
                log.Error ( "Attempt to restart already running deleter thread" );
                stopEvent.Set ();
                deleterThread = null;
                stopEvent = new ManualResetEvent ( false );
            }

            stopEvent.Reset ();
            deleterThread = new Thread ( Deleter );
            deleterThread.Priority = ThreadPriority.Lowest;
            deleterThread.Start ( locationRootDirectory );
        }

        public void Stop ()
        {
            stopEvent.Set ();
            // Stop does not join the thread; the thread exits at its next stop-event check, which
            // may fall in the middle of a tree.
            deleterThread = null;
        }

        private void Deleter ( object parameter )
        {
            NLog.LogManager.GetCurrentClassLogger ().Debug ( "@@@@@@@@@@@@@ Thread from {0} id {1} started", "CfmLazyDeleter, Deleter", WinApi.GetCurrentThreadId () );

            string locationRootDirectory = ( string ) parameter;
            do
            {
                // The event is checked before the first scan, so a Stop issued before the thread
                // gets to run skips all work. A `continue` in this do-while jumps to the while
                // condition, so a failed access still waits the full interval before retrying.
                if ( stopEvent.WaitOne ( 0 ) ) break;

                DirectoryInfo locationRootDirectoryInfo = null;
                try
                {
                    locationRootDirectoryInfo = new DirectoryInfo ( locationRootDirectory );
                }
                catch ( Exception ex )
                {
                    log.Debug ( "Exception thrown accessing location root directory {0} <<{1}>>", locationRootDirectory, ex.Message );
                    continue;
                }

                DirectoryInfo [] unusedDirectories = null;
                try
                {
                    // Only directories whose names start with "~" are candidates, so nothing else
                    // under the root is touched.
                    unusedDirectories =  locationRootDirectoryInfo.GetDirectories ( "~*" );
                }
                catch ( Exception ex )
                {
                    log.Debug ( "Exception thrown accessing location root directory CONTENT {0} <<{1}>>", locationRootDirectory, ex.Message );
                    continue;
                }

                if ( unusedDirectories.Length > 0 )
                {
                    // Picks one directory at random. For example, with three candidates Next(3)
                    // returns 0, 1 or 2, so a directory that keeps failing to delete is not
                    // retried ahead of the others on every pass.
                    int randomIndex = new Random ().Next ( unusedDirectories.Length );
                    DeleteDirectory ( unusedDirectories [ randomIndex ] );
                }

            } while ( !stopEvent.WaitOne ( ITERATION_INTERVAL, false ) );
            NLog.LogManager.GetCurrentClassLogger ().Debug ( "@@@@@@@@@@@@@ Thread from {0} id {1} finished", "CfmLazyDeleter, Deleter", WinApi.GetCurrentThreadId () );
        }

        /// <summary>
        /// Works depth-first: files first, then each subdirectory recursively, then the now-empty
        /// directory itself with a non-recursive Delete. If DeleteFiles reports a stop, or the
        /// subdirectory list cannot be read, the directory itself is kept. If a child could not be
        /// removed, the final Delete throws, and that is only logged.
        /// </summary>
        private void DeleteDirectory ( DirectoryInfo directoryInfo )
        {
            log.Debug ( "Deleting directory {0}", directoryInfo.FullName );

            bool terminalCondition = false;
            if ( DeleteFiles ( directoryInfo ) )
            {
                DirectoryInfo [] subDirectories = null;
                try
                {
                    subDirectories = directoryInfo.GetDirectories ();
                }
                catch ( Exception ex )
                {
                    log.Debug ( "Exception thrown accessing dicrectory content of {0}. <<{1}>>", directoryInfo.FullName, ex.Message );
                }

                if ( subDirectories != null )
                {
                    foreach ( DirectoryInfo subDirectory in subDirectories )
                    {
                        DeleteDirectory ( subDirectory );
                        // The assignment records whether a stop arrived, so the parent's own
                        // Delete below is skipped and the tree is left for a later pass.
                        if ( terminalCondition = stopEvent.WaitOne ( 0 ) )
                            break;
                    }
                    if ( !terminalCondition )
                    {
                        try
                        {
                            directoryInfo.Delete ();
                        }
                        catch ( Exception ex )
                        {
                            log.Debug ( "Error thrown while trying to delete directory {0}, <<{1}>>", directoryInfo.FullName, ex.Message );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false only when the stop event is seen after a file attempt. A failed listing,
        /// an empty directory or failed file deletions still return true, so the caller goes on to
        /// the subdirectories.
        /// </summary>
        private bool DeleteFiles ( DirectoryInfo directoryInfo )
        {
            bool continueDeletion = true;
            FileInfo [] dirFiles = null;

            try
            {
                dirFiles = directoryInfo.GetFiles ();
            }
            catch ( Exception ex )
            {
                log.Debug ( "Error thrown while trying to access files of {0}, <<{1}>>", directoryInfo.FullName, ex.Message );
            }

            if ( dirFiles != null )
            {
                foreach ( FileInfo dirFile in dirFiles )
                {
                    try
                    {
                        dirFile.Delete ();
                    }
                    catch ( Exception ex )
                    {
                        log.Debug ( "Error thrown while trying to delete file {0}, <<{1}>>", dirFile.FullName, ex.Message );
                    }

                    // if a stop event has arrived, break out
                    continueDeletion = !stopEvent.WaitOne ( 0 );
                    if ( !continueDeletion ) break;
                }
            }
            return continueDeletion;
        }
    }
}
