/*
 * Reads single values from the Property table of a Windows Installer package through native MSI
 * calls wrapped by WinApi. A caller constructs it with a package path, calls Open to verify the
 * package and get a database handle, queries properties, then calls Close or Dispose. The database
 * handle is the only shared state, and zero means closed. Failures come back as false or an empty
 * string and are logged, not thrown.
 */
using System;
using System.Text;
using ZalrorioWinApiHelpers;

namespace CfmShared.Helpers
{
    public class CfmMsiHelper : IDisposable
    {
        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        private string updatePackagePath;
        /// <summary>
        /// Open sets this, and Close resets it only after a successful close. QueryProperty returns
        /// an empty string while it is zero.
        /// </summary>
        private IntPtr databaseHandle = IntPtr.Zero;

        public CfmMsiHelper(string packagePath)
        {
            updatePackagePath = packagePath;
        }

        /// <summary>
        /// Runs only when Dispose was not called, so the native handle is still released through
        /// Close.
        /// </summary>
        ~CfmMsiHelper()
        {
            Dispose(false);
        }

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing flag is not consulted, so the Dispose path and the finalizer path both
        /// just close the database handle.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // The bulk of the clean-up code is implemented in Dispose(bool)
            // The true/false is a flag to tell if this is being disposed or in the destructor.
            Close();
        }
        #endregion IDisposable Members

        public bool Open()
        {
            if(string.IsNullOrEmpty(updatePackagePath))
            {
                return false;
            }

            // The package is verified before it is opened, so an invalid file fails here before
            // any database handle is requested.
            var retValue = WinApi.MsiVerifyPackage(updatePackagePath);
            if(retValue != 0)
            {
                log.Warn("Open, MsiVerifyPackage failed, retValue = {0}", retValue);
                return false;
            }

            databaseHandle = IntPtr.Zero;
            retValue = WinApi.MsiOpenDatabase(updatePackagePath, "0", ref databaseHandle);
            if(retValue != 0)
            {
                log.Warn("Open, msiOpenPackageEx failed, retValue = {0}", retValue);
                return false;
            }

            return true;
        }

        public bool Close()
        {
            if (databaseHandle == IntPtr.Zero)
            {
                return true;
            }

            // If closing fails the handle is kept, so a later Close or Dispose tries again.
            var retValue = WinApi.MsiCloseHandle(databaseHandle);
            if(retValue != 0)
            {
                log.Error("Close, MsiCloseHandle failed for databaseHandle, retValue = {0}", retValue);
                return false;
            }
            databaseHandle = IntPtr.Zero;

            return true;
        }

        public string QueryProperty(string propertyName)
        {
            if(databaseHandle == IntPtr.Zero || string.IsNullOrEmpty(propertyName))
            {
                return "";
            }

            //Property names are identifiers; quotes would break out of the query
            if (propertyName.IndexOf('\'') >= 0 || propertyName.IndexOf('`') >= 0)
            {
                log.Error("QueryProperty, invalid property name");
                return "";
            }

            IntPtr viewHandle = IntPtr.Zero;
            IntPtr recordHandle = IntPtr.Zero;

            try
            {
                // The name is placed inside single quotes, which is why names containing quotes
                // are rejected above. For example, ProductVersion yields WHERE
                // `Property`='ProductVersion'.
                var sql = string.Format("SELECT `Value` FROM `Property` WHERE `Property`='{0}'", propertyName);
                var retValue = WinApi.MsiDatabaseOpenView(databaseHandle, sql, ref viewHandle);
                if (retValue != 0)
                {
                    log.Error("QueryProperty, MsiDatabaseOpenView failed, retValue = {0}", retValue);
                    return "";
                }

                retValue = WinApi.MsiViewExecute(viewHandle, IntPtr.Zero);
                if (retValue != 0)
                {
                    log.Error("QueryProperty, MsiViewExecute failed, retValue = {0}", retValue);
                    return "";
                }
                
                // A property that is absent from the table makes the fetch return nonzero. A
                // missing property is therefore logged as an error and gives an empty string, like
                // any other failure.
                retValue = WinApi.MsiViewFetch(viewHandle, ref recordHandle);
                if (retValue != 0)
                {
                    log.Error("QueryProperty, MsiViewFetch failed, retValue = {0}", retValue);
                    return "";
                }

                //Get the Value of the record
                UInt32 size = 1000;
                // Capacity is in characters, and size tells the call how many characters the
                // buffer can hold.
                var buffer = new StringBuilder((int)size);
                retValue = WinApi.MsiRecordGetString(recordHandle, 1, buffer, ref size);
                if (retValue != 0)
                {
                    //if the given buffer wasn't big enough then we get a fail value. The size might have been updated to let us know how big the buffer should be
                    if (retValue == 234)
                    {
                        // After this failure the call has set size to the value's length without
                        // its terminating null, so one is added. A 1500-character value makes size
                        // 1501 before the retry.
                        size += 1;
                        buffer.Capacity = (int)size;
                        retValue = WinApi.MsiRecordGetString(recordHandle, 1, buffer, ref size);
                    }

                    if (retValue != 0)
                    {
                        log.Error("QueryProperty, MsiRecordGetString failed, retValue = {0}", retValue);
                        return "";
                    }
                }

                // The view is closed only on the success path, but every early return still
                // releases both handles in the finally block.
                retValue = WinApi.MsiViewClose(viewHandle);
                if (retValue != 0)
                {
                    log.Error("QueryProperty, MsiViewClose failed, retValue = {0}", retValue);
                    return "";
                }

                return buffer.ToString();
            }
            finally
            {
                // Close failures here are only logged, so they never replace the value or empty
                // string already being returned.
                if (recordHandle != IntPtr.Zero)
                {
                    var retValue = WinApi.MsiCloseHandle(recordHandle);
                    if (retValue != 0)
                    {
                        log.Error("QueryProperty, MsiCloseHandle failed for recordHandle, retValue = {0}", retValue);
                    }
                }

                if (viewHandle != IntPtr.Zero)
                {
                    var retValue = WinApi.MsiCloseHandle(viewHandle);
                    if (retValue != 0)
                    {
                        log.Error("QueryProperty, MsiCloseHandle failed for viewHandle, retValue = {0}", retValue);
                    }
                }
            }
        }
    }
}
