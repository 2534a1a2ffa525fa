// Stand-in for the maker's Win32 helper assembly (namespace ZalrorioWinApiHelpers, class WinApi),
// which wraps kernel32, advapi32, user32 and msi.dll. Only the members the suite calls are here.
// GetCurrentThreadId is managed and never throws. Every other call changes nothing on this machine
// and answers as Windows does when the call fails: FindWindow finds no window, the BOOL functions
// return false and the msi functions an error code; GetLastError then gives
// ERROR_CALL_NOT_IMPLEMENTED (120), the code Windows gives for a function it does not support.
using System;
using System.Text;
using System.Threading;

namespace ZalrorioWinApiHelpers
{
    public static class WinApi
    {
        public const uint ERROR_CALL_NOT_IMPLEMENTED = 120;

        public const uint TOKEN_QUERY = 0x0008;
        public const uint TOKEN_ADJUST_PRIVILEGES = 0x0020;
        public const uint SE_PRIVILEGE_ENABLED = 0x00000002;
        public const string SE_TIME_ZONE_NAME = "SeTimeZonePrivilege";
        public const string SE_SYSTEMTIME_NAME = "SeSystemtimePrivilege";

        public enum ShowWindowCmdValue
        {
            SW_HIDE = 0,
            SW_SHOWNORMAL = 1,
        }

        public struct LUID
        {
            public uint LowPart;
            public int HighPart;
        }

        public struct LUID_AND_ATTRIBUTES
        {
            public LUID Luid;
            public uint Attributes;

            public LUID_AND_ATTRIBUTES(LUID luid, uint attributes)
            {
                Luid = luid;
                Attributes = attributes;
            }
        }

        public struct TOKEN_PRIVILEGES
        {
            public uint PrivilegeCount;
            public LUID_AND_ATTRIBUTES Privileges;

            public TOKEN_PRIVILEGES(LUID_AND_ATTRIBUTES privileges)
            {
                PrivilegeCount = 1;
                Privileges = privileges;
            }
        }

        public struct SYSTEMTIME
        {
            public ushort wYear;
            public ushort wMonth;
            public ushort wDayOfWeek;
            public ushort wDay;
            public ushort wHour;
            public ushort wMinute;
            public ushort wSecond;
            public ushort wMilliseconds;
        }

        public class TIME_ZONE_INFORMATION
        {
            public int Bias;
            public string StandardName;
            public SYSTEMTIME StandardDate;
            public int StandardBias;
            public string DaylightName;
            public SYSTEMTIME DaylightDate;
            public int DaylightBias;
        }

        /// <summary>The registry TZI value: three LONG biases, then two SYSTEMTIMEs (44 bytes).</summary>
        public struct REG_TZI_FORMAT
        {
            public int Bias;
            public int StandardBias;
            public int DaylightBias;
            public SYSTEMTIME StandardDate;
            public SYSTEMTIME DaylightDate;

            public REG_TZI_FORMAT(byte[] data, ref int offset)
            {
                Bias = BitConverter.ToInt32(data, offset); offset += 4;
                StandardBias = BitConverter.ToInt32(data, offset); offset += 4;
                DaylightBias = BitConverter.ToInt32(data, offset); offset += 4;
                StandardDate = ReadSystemTime(data, ref offset);
                DaylightDate = ReadSystemTime(data, ref offset);
            }

            private static SYSTEMTIME ReadSystemTime(byte[] data, ref int offset)
            {
                ushort[] w = new ushort[8];
                for (int i = 0; i < 8; i++, offset += 2)
                    w[i] = BitConverter.ToUInt16(data, offset);
                return new SYSTEMTIME { wYear = w[0], wMonth = w[1], wDayOfWeek = w[2], wDay = w[3], wHour = w[4], wMinute = w[5], wSecond = w[6], wMilliseconds = w[7] };
            }
        }

        [ThreadStatic]
        private static uint lastError;

        private static bool Fail()
        {
            lastError = ERROR_CALL_NOT_IMPLEMENTED;
            return false;
        }

        private static uint FailCode()
        {
            lastError = ERROR_CALL_NOT_IMPLEMENTED;
            return ERROR_CALL_NOT_IMPLEMENTED;
        }

        /// <summary>
        /// Returns the managed thread id in this stub, unlike Windows, whose GetCurrentThreadId
        /// returns the operating-system thread id, which is generally a different number.
        /// </summary>
        public static uint GetCurrentThreadId()
        {
            return (uint)Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// In this stub the value is kept per thread and set only when one of these functions
        /// fails. A thread that has called none of them reads 0, whereas Windows' GetLastError
        /// reports the last error set by any Win32 call on that thread.
        /// </summary>
        public static uint GetLastError()
        {
            return lastError;
        }

        public static int FindWindow(string lpClassName, string lpWindowName)
        {
            Fail();
            return 0;
        }

        public static bool ShowWindow(int hWnd, int nCmdShow)
        {
            return Fail();
        }

        public static bool OpenProcessToken(IntPtr processHandle, uint desiredAccess, out IntPtr tokenHandle)
        {
            tokenHandle = IntPtr.Zero;
            return Fail();
        }

        public static bool LookupPrivilegeValue(string lpSystemName, string lpName, out LUID lpLuid)
        {
            lpLuid = new LUID();
            return Fail();
        }

        public static bool AdjustTokenPrivileges(IntPtr tokenHandle, int disableAllPrivileges, ref TOKEN_PRIVILEGES newState, int bufferLength, IntPtr previousState, IntPtr returnLength)
        {
            return Fail();
        }

        public static bool CloseHandle(IntPtr handle)
        {
            return Fail();
        }

        public static bool SetTimeZoneInformation(TIME_ZONE_INFORMATION lpTimeZoneInformation)
        {
            return Fail();
        }

        public static bool SetLocalTime(ref SYSTEMTIME lpSystemTime)
        {
            return Fail();
        }

        public static uint MsiVerifyPackage(string szPackagePath)
        {
            return FailCode();
        }

        public static uint MsiOpenDatabase(string szDatabasePath, string szPersist, ref IntPtr phDatabase)
        {
            return FailCode();
        }

        public static uint MsiCloseHandle(IntPtr hAny)
        {
            return FailCode();
        }

        public static uint MsiDatabaseOpenView(IntPtr hDatabase, string szQuery, ref IntPtr phView)
        {
            return FailCode();
        }

        public static uint MsiViewExecute(IntPtr hView, IntPtr hRecord)
        {
            return FailCode();
        }

        public static uint MsiViewFetch(IntPtr hView, ref IntPtr phRecord)
        {
            return FailCode();
        }

        public static uint MsiRecordGetString(IntPtr hRecord, uint iField, StringBuilder szValueBuf, ref uint pcchValueBuf)
        {
            return FailCode();
        }

        public static uint MsiViewClose(IntPtr hView)
        {
            return FailCode();
        }
    }
}
