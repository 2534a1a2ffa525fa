using System;
using System.Linq;
using System.Collections.ObjectModel;
using ZalrorioWinApiHelpers;
using NLog;

namespace CfmShared.Helpers
{
    /// <summary>
    /// Wraps a TimeZoneInfo so it can be listed by display name and applied to the machine as its
    /// system time zone.
    /// </summary>
    public class CfmTimeZoneInfo
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// local time zone
        /// </summary>
        public TimeZoneInfo DotNetTimeZone { get; private set; }

        /// <summary>
        /// time zone info class constructor
        /// </summary>
        /// <param name="dotNetTimeZone">local time zone</param>
        public CfmTimeZoneInfo(TimeZoneInfo dotNetTimeZone)
        {
            DotNetTimeZone = dotNetTimeZone;
        }

        /// <summary>
        /// tostring function. returns the displayname of the
        /// time zone (could be different than the actual name)
        /// </summary>
        /// <returns>time zone display name</returns>
        public override string ToString()
        {
            // A wrapper built with a null zone shows as an empty entry instead of throwing.
            if (DotNetTimeZone == null)
            {
                return String.Empty;
            }

            return DotNetTimeZone.DisplayName;
        }

        /// <summary>
        /// set time zone information. this is needed because of security privileges.
        /// .net only allows to *get* the time info, hence, this hack exists
        /// </summary>
        /// <returns>true if succeeded, false otherwise</returns>
        public bool SetTimeZoneInformation()
        {
            //
            // capture the time zone selected by the user, and pass it to the OS
            // note, .Net can only provide 'Get' access to the OS's time zone. 
            // 'Set' is not supported by .Net
            //
            
            WinApi.TIME_ZONE_INFORMATION tzi = GetTimeZoneInformationFromRegistry(DotNetTimeZone.Id);
            // A null result means the registry key, the zone's subkey or its data could not be
            // read; nothing is changed on the machine in that case.
            if (tzi == null)
            {
                log.Info("SetTimeZoneInformation, failed to call GetTimeZoneInformationFromRegistry");
                return false;
            }

            // Starts as zero so the finally block can tell whether a token handle was actually
            // opened and needs closing.
            IntPtr hToken = IntPtr.Zero;
            try
            {
                // Major version 5 or lower is taken as Windows 2000/XP, where the call is made
                // directly without enabling any privilege first.
                if ((System.Environment.OSVersion.Version.Major <= 5))
                {
                    //
                    // win2k/xp
                    //

                    if (!WinApi.SetTimeZoneInformation(tzi))
                    {
                        uint err = WinApi.GetLastError();
                        log.Error("SetTimeZoneInformation, failed to call SetTimeZoneInformation, lastError = {0}", err);
                        return false;
                    }

                    return true;
                }

                //
                // >= vista
                // 
                bool retVal = true;

                // get access to the token
                if (!WinApi.OpenProcessToken(System.Diagnostics.Process.GetCurrentProcess().Handle, WinApi.TOKEN_ADJUST_PRIVILEGES | WinApi.TOKEN_QUERY, out hToken))
                {
                    uint err = WinApi.GetLastError();
                    log.Error("SetTimeZoneInformation, failed to call OpenProcessToken, lastError = {0}", err);
                    return false;
                }

                // get system level time zone privelege
                WinApi.LUID seTimeZone;
                // The privilege must be looked up by name to get its LUID for this machine before
                // it can be enabled on the token.
                if (!WinApi.LookupPrivilegeValue(null, WinApi.SE_TIME_ZONE_NAME, out seTimeZone))
                {
                    uint err = WinApi.GetLastError();
                    log.Error("SetTimeZoneInformation, failed to call LookupPrivilegeValue, lastError = {0}", err);
                    return false;
                }

                // grant the process a SE_TIME_ZONE_NAME privilege
                WinApi.LUID_AND_ATTRIBUTES privileges = new WinApi.LUID_AND_ATTRIBUTES(seTimeZone, WinApi.SE_PRIVILEGE_ENABLED);
                WinApi.TOKEN_PRIVILEGES tokenPrivileges = new WinApi.TOKEN_PRIVILEGES(privileges);
                // The return value is the only failure check made here; a true result is taken as
                // the privilege being enabled.
                if (!WinApi.AdjustTokenPrivileges(hToken, 0, ref tokenPrivileges, 0, IntPtr.Zero, IntPtr.Zero))
                {
                    uint err = WinApi.GetLastError();
                    log.Error("SetTimeZoneInformation, failed to call AdjustTokenPrivileges before, lastError = {0}", err);
                    return false;
                }

                //
                // actually set the time zone info
                //
                if (!WinApi.SetTimeZoneInformation(tzi))
                {
                    uint err = WinApi.GetLastError();
                    log.Error("SetTimeZoneInformation, failed to call SetTimeZoneInformation, lastError = {0}", err);
                    // A failed set does not return early, so the privilege is still switched off
                    // below.
                    retVal = false;
                }

                // adjust back the process' privilege level
                tokenPrivileges.Privileges.Attributes = 0;
                if (!WinApi.AdjustTokenPrivileges(hToken, 0, ref tokenPrivileges, 0, IntPtr.Zero, IntPtr.Zero))
                {
                    uint err = WinApi.GetLastError();
                    log.Error("SetTimeZoneInformation, failed to call AdjustTokenPrivileges after, lastError = {0}", err);
                    retVal = false;
                }

                // False if either the set or the privilege reset failed, even when the time zone
                // itself was applied.
                return retVal;
            }
            finally
            {
                if (hToken != IntPtr.Zero && !WinApi.CloseHandle(hToken))
                {
                    uint err = WinApi.GetLastError();
                    log.Error("SetTimeZoneInformation, failed to call CloseHandle, lastError = {0}", err);
                }

                // Runs on every exit path so later TimeZoneInfo.Local reads query the OS again
                // instead of returning the cached old zone.
                TimeZoneInfo.ClearCachedData();
            }
        }

        /// <summary>
        /// get all system's time zones
        /// </summary>
        /// <returns>list containing time zone info objects</returns>
        public static ReadOnlyCollection<CfmTimeZoneInfo> GetSystemTimeZones()
        {
            // One wrapper is made per system zone, in the same order the framework returns them.
            ReadOnlyCollection<TimeZoneInfo> dotNetTimeZones = TimeZoneInfo.GetSystemTimeZones();

            // build an array of CfmTimeZoneInfo, and convert it into a ReadOnlyCollection
            CfmTimeZoneInfo[] retVal = new CfmTimeZoneInfo[dotNetTimeZones.Count];
            for (int i = 0; i < dotNetTimeZones.Count; i++)
            {
                retVal[i] = new CfmTimeZoneInfo(dotNetTimeZones[i]);
            }

            return new ReadOnlyCollection<CfmTimeZoneInfo>(retVal);
        }

        /// <summary>
        /// retrieve time zone info from the registry
        /// </summary>
        /// <param name="subKeyName">the subkey under time zones</param>
        /// <returns>time zone info from the regitry</returns>
        private static WinApi.TIME_ZONE_INFORMATION GetTimeZoneInformationFromRegistry(string subKeyName)
        {
            // retrieve the registry key for the selected time zone
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Windows NT\\CurrentVersion\\Time Zones", false);
            // The Time Zones key is opened read-only; a missing key is logged and gives null, not
            // an exception.
            if (key == null)
            {
                log.Error("GetTimeZoneInformationFromRegistry, can't open Time Zones key");
                return null;
            }

            // The subkey name is the .NET zone Id, which matches the key names under Time Zones.
            Microsoft.Win32.RegistryKey subkey = key.OpenSubKey(subKeyName);
            if (subkey == null)
            {
                log.Error("GetTimeZoneInformationFromRegistry, can't open subkey {0}", subKeyName);
                return null;
            }

            // retrieve the internal registry objects and build up a TIME_ZONE_INFORMATION item.            
            byte[] internalInfo = (byte[])subkey.GetValue("TZI"); 
            int offset = 0;
            // The offset starts at zero and is passed by reference so the parser can advance
            // through the packed binary layout.
            WinApi.REG_TZI_FORMAT internalInfoFormat = new WinApi.REG_TZI_FORMAT(internalInfo, ref offset);

            WinApi.TIME_ZONE_INFORMATION tzi = new WinApi.TIME_ZONE_INFORMATION();
            tzi.Bias = internalInfoFormat.Bias;
            tzi.StandardName = subkey.GetValue("Std").ToString();
            tzi.StandardDate = internalInfoFormat.StandardDate;
            tzi.StandardBias = internalInfoFormat.StandardBias;
            tzi.DaylightName = subkey.GetValue("Dlt").ToString();
            tzi.DaylightDate = internalInfoFormat.DaylightDate;
            tzi.DaylightBias = internalInfoFormat.DaylightBias;

            return tzi;
        }

        /// <summary>
        /// set computer date and time
        /// </summary>
        /// <param name="newDate">date</param>
        /// <param name="newTime">time</param>
        /// <returns>true if succeeded, false otherwise</returns>
        public static bool SetComputerDateTime(DateTime newDate, DateTime newTime)
        { 
            // Works like SetTimeZoneInformation, but it needs the system time privilege and does
            // no version check, so the token path is always taken.
            IntPtr hToken = IntPtr.Zero;
            try
            {
                //
                // vista+ has privileges protection, hack around them
                //

                // get access to the token
                if (!WinApi.OpenProcessToken(System.Diagnostics.Process.GetCurrentProcess().Handle, WinApi.TOKEN_ADJUST_PRIVILEGES | WinApi.TOKEN_QUERY, out hToken))
                {                                        
                    uint err = WinApi.GetLastError();
                    log.Error("SetComputerDateTime, failed to call OpenProcessToken, lastError = {0}", err);                    
                    return false;
                }

                // get system level time privelege
                WinApi.LUID seSystemTime;
                if (!WinApi.LookupPrivilegeValue(null, WinApi.SE_SYSTEMTIME_NAME, out seSystemTime))
                {
                    uint err = WinApi.GetLastError();
                    log.Error("SetComputerDateTime, failed to call LookupPrivilegeValue, lastError = {0}", err);
                    return false;
                }

                // grant the process a SE_SYSTEMTIME_NAME privilege
                WinApi.LUID_AND_ATTRIBUTES privileges = new WinApi.LUID_AND_ATTRIBUTES(seSystemTime, WinApi.SE_PRIVILEGE_ENABLED);
                WinApi.TOKEN_PRIVILEGES tokenPrivileges = new WinApi.TOKEN_PRIVILEGES(privileges);
                if (!WinApi.AdjustTokenPrivileges(hToken, 0, ref tokenPrivileges, 0, IntPtr.Zero, IntPtr.Zero))
                {
                    uint err = WinApi.GetLastError();
                    log.Error("SetComputerDateTime, failed to call AdjustTokenPrivileges before, lastError = {0}", err);
                    return false;
                }

                //
                // actually set the time info
                //
                WinApi.SYSTEMTIME systime = new WinApi.SYSTEMTIME();
                // Date parts come only from newDate and time parts only from newTime; the other
                // half of each value is ignored.
                systime.wDay = (ushort)newDate.Day;              
                systime.wMonth = (ushort)newDate.Month;
                systime.wYear = (ushort)newDate.Year;
                systime.wHour = (ushort)newTime.Hour;
                systime.wMinute = (ushort)newTime.Minute;
                // Milliseconds and day of week are left at zero, so the clock is set to the whole
                // second.
                systime.wSecond = (ushort)newTime.Second;

                bool retVal = true;
                // SetLocalTime reads the value as local time, so the active time zone decides the
                // UTC time actually stored.
                if (!WinApi.SetLocalTime(ref systime))
                {
                    uint err = WinApi.GetLastError();
                    log.Error("SetComputerDateTime, failed to call SetLocalTime, lastError = {0}", err);
                    // Failure is recorded without returning so the privilege is still revoked
                    // below.
                    retVal = false;
                }

                // adjust back the process' privilege level
                tokenPrivileges.Privileges.Attributes = 0;
                if (!WinApi.AdjustTokenPrivileges(hToken, 0, ref tokenPrivileges, 0, IntPtr.Zero, IntPtr.Zero))
                {
                    uint err = WinApi.GetLastError();
                    log.Error("SetComputerDateTime, failed to call AdjustTokenPrivileges after, lastError = {0}", err);
                    retVal = false;
                }

                return retVal;
            }
            finally
            {
                if (hToken != IntPtr.Zero && !WinApi.CloseHandle(hToken))
                {
                    uint err = WinApi.GetLastError();
                    log.Error("SetComputerDateTime, failed to call CloseHandle, lastError = {0}", err);                    
                }
            }
        }        
    }
}
