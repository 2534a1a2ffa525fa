/*
 * Exposes application settings as static read-only properties. Each one reads
 * Properties.Settings.Default on every access, so no value is cached here. Most are plain
 * pass-throughs. The three detector flags instead combine an ActivationChecker test with a
 * comparison of a stored setting against a fixed string.
 */
using System.Collections.Specialized;

using CfmShared.Properties;
using CfmShared.Helpers;
using CfmShared.Data;

namespace CfmShared.SharedSettings
{
    public class CommonGlobalSettings
    {
        public static ECfmEegScalingMode EegScalingMode
        {
            get { return CfmShared.Properties.Settings.Default.EegScalingMode; }
        }

        public static bool TouchScreenKeyboard
        {
            get { return CfmShared.Properties.Settings.Default.TouchScreenKeyboard; }
        }

        public static string UpdaterProductName
        {
            get { return CfmShared.Properties.Settings.Default.UpdaterProductName; }
        }

        public static string UpdaterManufacturer
        {
            get { return CfmShared.Properties.Settings.Default.UpdaterManufacturer; }
        }

        public static StringCollection PreinstalledGenericPrinters
        {
            get { return CfmShared.Properties.Settings.Default.PreinstalledGenericPrinters; }
        }

        public static string ScreenCalibrationApplicationPath
        {
            get { return CfmShared.Properties.Settings.Default.ScreenCalibrationApplicationPath; }
        }

        public static string ScreenCalibrationApplicationPathAlt1
        {
            get { return CfmShared.Properties.Settings.Default.ScreenCalibrationApplicationPathAlt1; }
        }

        public static string ScreenCalibrationApplicationPathAlt2
        {
            get { return CfmShared.Properties.Settings.Default.ScreenCalibrationApplicationPathAlt2; }
        }

        public static bool ActivatedIBIDetector
        {
            get
            {
                // The checker is tried first, and the stored setting is compared only when it
                // reports not activated. The feature counts as active if either check passes; for
                // example, a checker returning false with a matching ActivateIBIDetector setting
                // still yields true.
                ActivationChecker checker = new ActivationChecker(ActivationChecker.F_IBI);
                if (checker.IsActivated()) return true;
                // Old way
                if (CfmShared.Properties.Settings.Default.ActivateIBIDetector == "<IBI_ACTIVATION_CODE>")
                    return true;
                return false;
            }
        }

        public static bool ActivatedNSZDetector
        {
            get 
            { 
                // Same two-step test as ActivatedIBIDetector, using the NSZ feature constant and
                // the ActivateNSZDetector setting.
                ActivationChecker checker = new ActivationChecker(ActivationChecker.F_NSZ);
                if (checker.IsActivated()) return true;
                // Old way
                if (CfmShared.Properties.Settings.Default.ActivateNSZDetector == "<NSZ_ACTIVATION_CODE>")
                    return true;
                return false;
            }
        }

        public static bool ActivatedBPCDetector
        {
            get
            {
                // Same two-step test again for BPC; a new ActivationChecker is created on each
                // read.
                ActivationChecker checker = new ActivationChecker(ActivationChecker.F_BPC);
                if (checker.IsActivated()) return true;
                // Old way
                if (CfmShared.Properties.Settings.Default.ActivateBPCDetector == "<BPC_ACTIVATION_CODE>")
                    return true;
                return false;
            }
        }

        public static int LocationOpenTimeoutSec
        {
            // The timeouts are returned as stored, with no conversion or range check. The property
            // names drop the Connection part of the setting names they read.
            get { return CfmShared.Properties.Settings.Default.LocationConnectionOpenTimeoutSec; }
        }

        public static int LocationSendReceiveTimeoutSec
        {
            get { return CfmShared.Properties.Settings.Default.LocationConnectionSendReceiveTimeoutSec; }
        }

        public static int StudyOpenTimeoutSec
        {
            get { return CfmShared.Properties.Settings.Default.StudyConnectionOpenTimeoutSec; }
        }

        public static int StudySendReceiveTimeoutSec
        {
            get { return CfmShared.Properties.Settings.Default.StudyConnectionSendReceiveTimeoutSec; }
        }

        public static bool EnableUserControlOfFiltering
        {
            get { return CfmShared.Properties.Settings.Default.EnableUserControlOfFiltering; }
        }
    }
}
