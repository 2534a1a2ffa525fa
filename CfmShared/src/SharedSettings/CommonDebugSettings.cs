/*
 * Exposes debug switches from the application settings as read-only static properties. Most pass a
 * stored flag or number straight through. The three detector switches turn on only when their
 * stored string equals a fixed value written into the getter.
 */
using System;
using CfmShared.Properties;

namespace CfmShared.SharedSettings
{
    /// <summary>
    /// Every member is static and reads Properties.Settings.Default on each access. Nothing is
    /// cached here, so a change to the settings object shows at the next read.
    /// </summary>
    public class CommonDebugSettings
    {
        public static Boolean DebugDisableHeadboxPings
        {
            get { return Properties.Settings.Default.DebugDisableHeadboxPings; }
        }

        public static Boolean DebugFakeImpedance
        {
            get { return Properties.Settings.Default.DebugFakeImpedance; }
        }

        public static Boolean DebugHeadboxSelfTestDisabled
        {
            get { return Properties.Settings.Default.DebugHeadboxSelfTestDisabled; }
        }

        /// <summary>
        /// These Int32 values are returned unchecked; no range or unit is enforced here.
        /// </summary>
        public static Int32 DebugHeadboxSelfTestMaxImpedance
        {
            get { return Properties.Settings.Default.DebugHeadboxSelfTestMaxImpedance; }
        }

        public static Int32 DebugHeadboxSelfTestPrepTime
        {
            get { return Properties.Settings.Default.DebugHeadboxSelfTestPrepTime; }
        }

        public static Int32 DebugHeadboxSelfTestExecTime
        {
            get { return Properties.Settings.Default.DebugHeadboxSelfTestExecTime; }
        }

        public static Int32 DebugHeadboxSelfTestPostTime
        {
            get { return Properties.Settings.Default.DebugHeadboxSelfTestPostTime; }
        }

        public static Int32 DebugEegFilterAlgorithm
        {
            get { return Properties.Settings.Default.DebugEegFilterAlgorithm; }
        }

        public static Boolean DebugEnableIBIDetector
        {
            get
            {
                // The comparison is ordinal string equality, so any other text, including an empty
                // or null setting, yields false.
                String pw = Properties.Settings.Default.DebugEnableIBIDetector;

                if (pw == "AA553504")
                    return true;

                return false;
            }
        }

        public static Boolean DebugEnableNSZDetector
        {
            get
            {
                // Same rule as the IBI switch, with its own expected value.
                String pw = Properties.Settings.Default.DebugEnableNSZDetector;

                if (pw == "BB663504")
                    return true;

                return false;
            }
        }

        public static Boolean DebugEnableBPCDetector
        {
            get
            {
                // Same rule again, with a third expected value.
                String pw = Properties.Settings.Default.DebugEnableBPCDetector;

                if (pw == "CC773504")
                    return true;

                return false;
            }
        }

    }
}
