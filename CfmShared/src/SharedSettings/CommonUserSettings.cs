/*
 * Exposes the program's persisted user preferences as static properties that read and write the
 * shared Properties.Settings.Default store, and every setter saves the store as soon as it is
 * assigned. Some setters clamp the incoming value, fall back to a fixed value, or ignore it, so
 * the stored value can differ from what the caller passed. Three license checks test whether an
 * activated detector feature has a serial number with a restricted suffix, and the BPC and NSZ
 * enforcement methods then force that detector's alert settings off. PutSettings and GetSettings
 * copy a fixed subset of the preferences to and from an XMLSettings document, backed by a file or
 * a memory stream. Import writes the backing store directly and saves once at the end.
 */
namespace CfmShared.SharedSettings
{
    using System.Drawing.Drawing2D;
    using System.Collections.Specialized;
    using System.Windows.Forms;
    using CfmShared.Helpers;
    using CfmShared.Data;
    using System.Configuration;
    using System.IO;
    using System;
    using RENTAVIA.Utilities.XMLSettings;

    /// <summary>
    /// Holds no instance state, and every member is static. All values live in
    /// Properties.Settings.Default, so a change made through any property is seen at once by every
    /// other caller in the process.
    /// </summary>
    public class CommonUserSettings
    {
        #region Clinical/Technical Mode-specific Settings

        /// <summary>
        /// Sets the pattern used by most properties below. The getter returns the backing value
        /// unchanged, and the setter assigns it and then calls Save, so each assignment is
        /// persisted on its own. Assigning five properties in a row causes five separate saves.
        /// This flag is included in export and import.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("false")]
        public static bool UserCanAdjustBlindSettings
        {
            get
            {
                return Properties.Settings.Default.UserCanAdjustBlindSettings;
            }
            set
            {
                Properties.Settings.Default.UserCanAdjustBlindSettings = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Plain stored flag, false by default, with no validation. It is written by PutSettings
        /// and read back by GetSettings.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("false")]
        public static bool EnableAlertsDisableFeature
        {
            get
            {
                return Properties.Settings.Default.EnableAlertsDisableFeature;
            }
            set
            {
                Properties.Settings.Default.EnableAlertsDisableFeature = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }
        /// <summary>
        /// Stored as given with no checks. It is not among the keys that PutSettings writes or
        /// GetSettings reads, so exporting or importing settings never carries this value.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("ADMIN_PASSWORD_PLACEHOLDER")]
        public static string AdminOverridePassword
        {
            get
            {
                return Properties.Settings.Default.AdminOverridePassword;
            }
            set
            {
                Properties.Settings.Default.AdminOverridePassword = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }
        /// <summary>
        /// Free-form string that starts empty and is stored exactly as assigned. It is not exported
        /// or imported.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public static string LastBpcTransitionDetected
        {
            get
            {
                return Properties.Settings.Default.LastBpcTransitionDetected;
            }
            set
            {
                Properties.Settings.Default.LastBpcTransitionDetected = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }
        #region GraphSettings
        /// <summary>
        /// The enum is persisted through the settings store. On export, PutSettings writes its name
        /// as text, and on import GetSettings parses that name back inside a try block.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("HighQuality")]
        public static SmoothingMode EEGGraphSmoothingModeUser
        {
            get
            {
                return Properties.Settings.Default.EEGGraphSmoothingModeUser;
            }
            set
            {
                Properties.Settings.Default.EEGGraphSmoothingModeUser = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        #endregion GraphSettings

        #region FilterSettings
        /// <summary>
        /// Stored as a double with no range check. The default is 100, and zero or negative values
        /// are accepted unchanged. Export writes it with ToString, and import reads it back through
        /// the typed GetSetting overload.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("100")]
        public static double LowpassFrequencyEEG
        {
            get
            {
                return Properties.Settings.Default.LowpassFrequencyEEG;
            }
            set
            {
                Properties.Settings.Default.LowpassFrequencyEEG = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }
        /// <summary>
        /// Stored flag with no dependencies here. Export writes it as the text from bool.ToString.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("false")]
        public static bool ApplyNotchFilter
        {
            get
            {
                return Properties.Settings.Default.ApplyNotchFilter;
            }
            set
            {
                Properties.Settings.Default.ApplyNotchFilter = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }
        /// <summary>
        /// Any integer is accepted and saved, unlike DetectorLineFrequency further down, which only
        /// keeps 50 or 60. Export writes it as text.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("60")]
        public static int LineFrequency
        {
            get
            {
                return Properties.Settings.Default.LineFrequency;
            }
            set
            {
                Properties.Settings.Default.LineFrequency = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        #endregion FilterSettings

        #region Filtering

        /// <summary>
        /// Integer selector that defaults to 0 and is stored without range checking. Export writes
        /// it as text, and import reads it as an int.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public static int EegFilterAlgorithm
        {
            get
            {
                return Properties.Settings.Default.EegFilterAlgorithm;
            }
            set
            {
                Properties.Settings.Default.EegFilterAlgorithm = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        #endregion Filtering

        #endregion Clinical/Technical Mode-specific Settings

        #region Lockdown Settings

        /// <summary>
        /// Stored exactly as assigned, including an empty string, which is also the default. It is
        /// part of the exported and imported key set, so it travels with a settings file.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public static string LockdownPassword
        {
            get
            {
                return Properties.Settings.Default.LockdownPassword;
            }
            set
            {
                Properties.Settings.Default.LockdownPassword = value;
                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }
        /// <summary>
        /// Stored flag, false by default. It is included in export and import alongside the other
        /// lockdown flags.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public static bool LockdownOnStartup
        {
            get
            {
                return Properties.Settings.Default.LockdownOnStartup;
            }
            set
            {
                Properties.Settings.Default.LockdownOnStartup = value;
                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Stored flag, false by default. Like the other lockdown values it is exported and
        /// imported, and it takes no part in the timeout clamping below.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public static bool LockdownEnabled
        {
            get
            {
                return Properties.Settings.Default.LockdownEnabled;
            }
            set
            {
                Properties.Settings.Default.LockdownEnabled = value;
                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// The only lockdown value whose setter clamps its input, to the range 60 through 1800
        /// seconds. The getter returns whatever is stored, so a value imported by GetSettings,
        /// which skips this setter, comes back unclamped.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("600")]
        public static int LockdownTimeoutInSeconds
        {
            get
            {
                return Properties.Settings.Default.LockdownTimeoutInSeconds;
            }
            set
            {
                var seconds = value;
                // Values below the lower bound are raised. For example, assigning 30 stores 60,
                // and 0 or a negative number also stores 60.
                if (seconds < 60)
                {
                    seconds = 60;
                }
                // Values above the upper bound are lowered. For example, assigning 3600 stores
                // 1800, while 600 (the default) passes through both checks unchanged.
                if (seconds > 1800)
                {
                    seconds = 1800;
                }
                Properties.Settings.Default.LockdownTimeoutInSeconds = seconds;
                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Integer counter, 0 by default, stored as given with no lower or upper bound. Nothing in
        /// this class compares it with LockdownBackdoorMaxCount, and it is not part of export or
        /// import.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public static int LockdownBackdoorCount
        {
            get
            {
                return Properties.Settings.Default.LockdownBackdoorCount;
            }
            set
            {
                Properties.Settings.Default.LockdownBackdoorCount = value;
                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Integer limit with a default of 3, stored as given. It is not exported or imported.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("3")]
        public static int LockdownBackdoorMaxCount
        {
            get
            {
                return Properties.Settings.Default.LockdownBackdoorMaxCount;
            }
            set
            {
                Properties.Settings.Default.LockdownBackdoorMaxCount = value;
                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        #endregion

        #region Display Properties

        /// <summary>
        /// Panel heights default to 0 and accept any integer. None of the five panel heights is
        /// part of PutSettings or GetSettings, so export and import leave them untouched.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public static int PatientInfoPanelHeight
        {
            get
            {
                return Properties.Settings.Default.PatientInfoPanelHeight;
            }
            set
            {
                Properties.Settings.Default.PatientInfoPanelHeight = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Same pattern as the other panel heights: any integer is stored and saved immediately,
        /// and the value is not exported.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public static int ActiveStudiesPanelHeight
        {
            get
            {
                return Properties.Settings.Default.ActiveStudiesPanelHeight;
            }
            set
            {
                Properties.Settings.Default.ActiveStudiesPanelHeight = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Any integer is stored and saved immediately, and the value is not exported.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public static int TrashStudiesPanelHeight
        {
            get
            {
                return Properties.Settings.Default.TrashStudiesPanelHeight;
            }
            set
            {
                Properties.Settings.Default.TrashStudiesPanelHeight = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Any integer is stored and saved immediately, and the value is not exported.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public static int ArchiveStudiesPanelHeight
        {
            get
            {
                return Properties.Settings.Default.ArchiveStudiesPanelHeight;
            }
            set
            {
                Properties.Settings.Default.ArchiveStudiesPanelHeight = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Any integer is stored and saved immediately, and the value is not exported.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public static int ArchiveQueuePanelHeight
        {
            get
            {
                return Properties.Settings.Default.ArchiveQueuePanelHeight;
            }
            set
            {
                Properties.Settings.Default.ArchiveQueuePanelHeight = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// String that starts empty, with no format check on assignment. It is not exported.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public static string LastEEGAmplitudeSetting
        {
            get
            {
                return Properties.Settings.Default.LastEEGAmplitudeSetting;
            }
            set
            {
                Properties.Settings.Default.LastEEGAmplitudeSetting = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// String that starts empty, stored as given. It is not exported.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public static string LastEEGSpeedSetting
        {
            get
            {
                return Properties.Settings.Default.LastEEGSpeedSetting;
            }
            set
            {
                Properties.Settings.Default.LastEEGSpeedSetting = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        #region Sort Properties

        /// <summary>
        /// The public name differs from the backing setting. This property reads and writes
        /// Properties.Settings.Default.PatientOpenSortColumn, so anyone searching the settings file
        /// must look under that name.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public static int PatientInfoSortColumn
        {
            get
            {
                return Properties.Settings.Default.PatientOpenSortColumn;
            }
            set
            {
                Properties.Settings.Default.PatientOpenSortColumn = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Backed by PatientOpenSortOrder, not by a setting named after this property. Defaults to
        /// SortOrder.Ascending from System.Windows.Forms.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Ascending")]
        public static SortOrder PatientInfoSortOrder
        {
            get
            {
                return Properties.Settings.Default.PatientOpenSortOrder;
            }
            set
            {
                Properties.Settings.Default.PatientOpenSortOrder = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Sort column and order pairs for each list default to column 0, ascending. None of these
        /// sort values is exported or imported.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public static int ActiveStudiesSortColumn
        {
            get
            {
                return Properties.Settings.Default.ActiveStudiesSortColumn;
            }
            set
            {
                Properties.Settings.Default.ActiveStudiesSortColumn = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Any SortOrder value, including None, is stored without checking.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Ascending")]
        public static SortOrder ActiveStudiesSortOrder
        {
            get
            {
                return Properties.Settings.Default.ActiveStudiesSortOrder;
            }
            set
            {
                Properties.Settings.Default.ActiveStudiesSortOrder = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Stored as given, with 0 by default. Not exported.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public static int TrashStudiesSortColumn
        {
            get
            {
                return Properties.Settings.Default.TrashStudiesSortColumn;
            }
            set
            {
                Properties.Settings.Default.TrashStudiesSortColumn = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Stored as given, with Ascending by default. Not exported.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Ascending")]
        public static SortOrder TrashStudiesSortOrder
        {
            get
            {
                return Properties.Settings.Default.TrashStudiesSortOrder;
            }
            set
            {
                Properties.Settings.Default.TrashStudiesSortOrder = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Stored as given, with 0 by default. Not exported.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public static int ArchiveStudiesSortColumn
        {
            get
            {
                return Properties.Settings.Default.ArchiveStudiesSortColumn;
            }
            set
            {
                Properties.Settings.Default.ArchiveStudiesSortColumn = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Stored as given, with Ascending by default. Not exported.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Ascending")]
        public static SortOrder ArchiveStudiesSortOrder
        {
            get
            {
                return Properties.Settings.Default.ArchiveStudiesSortOrder;
            }
            set
            {
                Properties.Settings.Default.ArchiveStudiesSortOrder = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Stored as given, with 0 by default. Not exported.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public static int ArchiveQueueSortColumn
        {
            get
            {
                return Properties.Settings.Default.ArchiveQueueSortColumn;
            }
            set
            {
                Properties.Settings.Default.ArchiveQueueSortColumn = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Stored as given, with Ascending by default. Not exported.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Ascending")]
        public static SortOrder ArchiveQueueSortOrder
        {
            get
            {
                return Properties.Settings.Default.ArchiveQueueSortOrder;
            }
            set
            {
                Properties.Settings.Default.ArchiveQueueSortOrder = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        #endregion Sort Properties

        #endregion Display Properties

        #region EEG Scaling Mode

        /// <summary>
        /// Enum-typed setting whose default is the Stacked member. It is not part of the export or
        /// import key set.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Stacked")]
        public static ECfmEegScalingMode EegScalingMode
        {
            get
            {
                return Properties.Settings.Default.EegScalingMode;
            }
            set
            {
                Properties.Settings.Default.EegScalingMode = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        #endregion EEG Scaling Mode

        #region UI Language

        /// <summary>
        /// Language code string, "en" by default, stored without validation. It is the first key
        /// written by PutSettings and read by GetSettings.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("en")]
        public static string UILanguage
        {
            get
            {
                return Properties.Settings.Default.UILanguage;
            }
            set
            {
                Properties.Settings.Default.UILanguage = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        #endregion

        #region Printing Features

        /// <summary>
        /// Printer name that starts empty and is stored as given. It is exported and imported.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public static string DefaultPrinterName
        {
            get
            {
                return Properties.Settings.Default.DefaultPrinterName;
            }
            set
            {
                Properties.Settings.Default.DefaultPrinterName = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public static bool ShowAdditionalGridlinesOnCross
        {
            get
            {
                return Properties.Settings.Default.ShowAdditionalGridlinesOnCross;
            }
            set
            {
                Properties.Settings.Default.ShowAdditionalGridlinesOnCross = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Size of one display pixel in millimetres, stored without validation, so zero or negative
        /// values are kept. It is exported and imported as a double.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0.270")] // --> 96 dpi -- same will hold for laptop screen
        public static double DisplayDotPitchMmPixel
        {
            get
            {
                return Properties.Settings.Default.DisplayDotPitchMmPixel;
            }
            set
            {
                Properties.Settings.Default.DisplayDotPitchMmPixel = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }
        /// <summary>
        /// Any integer is accepted and stored. Values outside the documented codes are not rejected
        /// here.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("2")] // --> 0=Left, 1=Top, 2=Right, default bottom
        public static int RulerPosition
        {
            get
            {
                return Properties.Settings.Default.RulerPosition;
            }
            set
            {
                Properties.Settings.Default.RulerPosition = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }
        /// <summary>
        /// Any string is accepted. Values other than the two documented unit names are stored
        /// unchanged.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("mm")] // --> "cm" or "mm"
        public static string RulerUnits
        {
            get
            {
                return Properties.Settings.Default.RulerUnits;
            }
            set
            {
                Properties.Settings.Default.RulerUnits = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        #endregion Printing Features

        #region LicenseRestrictions
        /// <summary>
        /// The four label strings in this region are stored as given and are all included in export
        /// and import. Nothing in this class reads them when enforcing license restrictions.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Record Only")]
        public static string ClinicalLEDLabelForRestrictedLicense
        {
            get
            {
                return Properties.Settings.Default.ClinicalLEDLabelForRestrictedLicense;
            }
            set
            {
                Properties.Settings.Default.ClinicalLEDLabelForRestrictedLicense = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }
        /// <summary>
        /// Label text with a default of "Unmonitored", stored without checks.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Unmonitored")]
        public static string ClinicalAlertsLabelForRestrictedLicense
        {
            get
            {
                return Properties.Settings.Default.ClinicalAlertsLabelForRestrictedLicense;
            }
            set
            {
                Properties.Settings.Default.ClinicalAlertsLabelForRestrictedLicense = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }
        /// <summary>
        /// Label text with a default of "OK", stored without checks.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("OK")]
        public static string DismissLabelForRestrictedLicense
        {
            get
            {
                return Properties.Settings.Default.DismissLabelForRestrictedLicense;
            }
            set
            {
                Properties.Settings.Default.DismissLabelForRestrictedLicense = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }
        /// <summary>
        /// Label text that also defaults to "OK", stored without checks.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("OK")]
        public static string SnoozeLabelForRestrictedLicense
        {
            get
            {
                return Properties.Settings.Default.SnoozeLabelForRestrictedLicense;
            }
            set
            {
                Properties.Settings.Default.SnoozeLabelForRestrictedLicense = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }
        #endregion LicenseRestrictions

        #region CFMInsight

        /// <summary>
        /// Stored flag, false by default. It is exported and imported.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public static bool EnableInsight
        {
            get
            {
                return Properties.Settings.Default.EnableInsight;
            }
            set
            {
                Properties.Settings.Default.EnableInsight = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        #endregion

        #region Histogram

        /// <summary>
        /// Stored flag, false by default. It is exported and imported, next to
        /// UserCanAdjustBlindSettings.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public static bool BlindaEEGDisplay
        {
            get
            {
                return Properties.Settings.Default.BlindaEEGDisplay;
            }
            set
            {
                Properties.Settings.Default.BlindaEEGDisplay = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Any integer is stored, with no clamping, unlike DisplayBrightness below. It is exported
        /// and imported.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public static int HistogramContrast
        {
            get
            {
                return Properties.Settings.Default.HistogramContrast;
            }
            set
            {
                Properties.Settings.Default.HistogramContrast = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Clamped to the range 0 through 100 before saving. This value is not among the exported
        /// keys.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("100")]
        public static int DisplayBrightness
        {
            get
            {
                return Properties.Settings.Default.DisplayBrightness;
            }
            set
            {
                int brightness = value;

                // Worked examples: 150 stores 100, -20 stores 0, and 75 passes through both
                // branches unchanged.
                if (brightness > 100)
                {
                    brightness = 100;
                }
                else if (brightness < 0)
                {
                    brightness = 0;
                }

                Properties.Settings.Default.DisplayBrightness = brightness;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Stored flag, false by default. It is exported and imported.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public static bool PatientIdentity
        {
            get
            {
                return Properties.Settings.Default.PatientIdentity;
            }
            set
            {
                Properties.Settings.Default.PatientIdentity = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }


        /// <summary>
        /// The default is an XML-serialized string array holding two field names, PatientMrn and
        /// PatientFirstName, which the settings store turns into a StringCollection. The collection
        /// is exported and imported as a whole.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue(@"<?xml version=""1.0"" encoding=""utf-16""?><ArrayOfString xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema""><string>PatientMrn</string><string>PatientFirstName</string></ArrayOfString>")]
        public static StringCollection DisplayFieldsAll
        {
            get
            {
                return Properties.Settings.Default.DisplayFieldsAll;
            }
            set
            {
                Properties.Settings.Default.DisplayFieldsAll = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// The default selection holds only PatientMrn. Nothing here checks that the selected names
        /// appear in DisplayFieldsAll.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue(@"<?xml version=""1.0"" encoding=""utf-16""?><ArrayOfString xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema""><string>PatientMrn</string></ArrayOfString>")]
        public static StringCollection DisplayFieldsSelected
        {
            get
            {
                return Properties.Settings.Default.DisplayFieldsSelected;
            }
            set
            {
                Properties.Settings.Default.DisplayFieldsSelected = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        #endregion

        #region Implant Detectors

        /// <summary>
        /// Only a positive value is stored and saved. Zero, negative numbers and NaN all fail the
        /// comparison, so the assignment is silently dropped, Save is not called, and the previous
        /// value (15 by default) remains.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("15")]
        public static double AlertsSnoozeTime
        {
            get
            {
                return Properties.Settings.Default.AlertsSnoozeTime;
            }
            set
            {
                if (value > 0)
                {
                    Properties.Settings.Default.AlertsSnoozeTime = value;

                    // Save the property settings
                    Properties.Settings.Default.Save();
                }
            }
        }

        /// <summary>
        /// Accepts 0 through 10 inclusive. For example, 10 is stored, while 11 or -1 is ignored
        /// without saving, leaving the previous value in place.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("2")]
        public static int ImpedanceAlertHysteresisInSeconds
        {
            get
            {
                return Properties.Settings.Default.ImpedanceAlertHysteresisInSeconds;
            }
            set
            {
                if (value >= 0 && value <= 10)
                {
                    Properties.Settings.Default.ImpedanceAlertHysteresisInSeconds = value;

                    // Save the property settings
                    Properties.Settings.Default.Save();
                }
            }
        }

        /// <summary>
        /// The property name is spelled ImpedanceCautionTreshold but reads and writes the backing
        /// setting ImpedanceCautionThreshold. Export and import use the property's spelling as the
        /// XML key. Negative values are ignored.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("25")]
        public static double ImpedanceCautionTreshold
        {
            get
            {
                return Properties.Settings.Default.ImpedanceCautionThreshold;
            }
            set
            {
                if (value >= 0)
                {
                    Properties.Settings.Default.ImpedanceCautionThreshold = value;

                    // Save the property settings
                    Properties.Settings.Default.Save();
                }
            }
        }

        /// <summary>
        /// Negative values are ignored without saving. Nothing here enforces any ordering between
        /// this value and the caution threshold.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("30")]
        public static double ImpedanceWarningThreshold
        {
            get
            {
                return Properties.Settings.Default.ImpedanceWarningThreshold;
            }
            set
            {
                if (value >= 0)
                {
                    Properties.Settings.Default.ImpedanceWarningThreshold = value;

                    // Save the property settings
                    Properties.Settings.Default.Save();
                }
            }
        }

        /// <summary>
        /// Detector enable flags are plain stored booleans, false by default, and are all exported
        /// and imported.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public static bool EnableIBIDetector
        {
            get
            {
                return Properties.Settings.Default.EnableIBIDetector;
            }
            set
            {
                Properties.Settings.Default.EnableIBIDetector = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Stored flag, false by default, with no license check on assignment.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public static bool EnableNSZDetector
        {
            get
            {
                return Properties.Settings.Default.EnableNSZDetector;
            }
            set
            {
                Properties.Settings.Default.EnableNSZDetector = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Stored flag, false by default. Enabling it does not call
        /// BPCEnforceLicenseRestrictionsAsNecessary.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public static bool EnableBPCDetector
        {
            get
            {
                return Properties.Settings.Default.EnableBPCDetector;
            }
            set
            {
                Properties.Settings.Default.EnableBPCDetector = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Set to true by BPCEnforceLicenseRestrictionsAsNecessary when the BPC license is
        /// restricted. Otherwise it is stored as the caller assigns it.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public static bool RestrictBPCToCrossChannel
        {
            get
            {
                return Properties.Settings.Default.RestrictBPCToCrossChannel;
            }
            set
            {
                Properties.Settings.Default.RestrictBPCToCrossChannel = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Stored flag, false by default. It is exported and imported.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public static bool EnableNSZImpedanceChecking
        {
            get
            {
                return Properties.Settings.Default.EnableNSZImpedanceChecking;
            }
            set
            {
                Properties.Settings.Default.EnableNSZImpedanceChecking = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Stored flag, false by default. It is exported and imported.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public static bool EnableBPCImpedanceChecking
        {
            get
            {
                return Properties.Settings.Default.EnableBPCImpedanceChecking;
            }
            set
            {
                Properties.Settings.Default.EnableBPCImpedanceChecking = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Returns true when the serial ends in -US or -XC, ignoring case under the current
        /// culture. For example, "1234-us" gives true, while "US-1234" and "1234-UK" give false. A
        /// null serial throws, because EndsWith is called on it directly.
        /// </summary>
        public static bool SerialNumberContainsRestrictionDesignation(string serialNumber)
        {
            var containsRestrictionDesignation = false;
            if (serialNumber.EndsWith("-US", StringComparison.CurrentCultureIgnoreCase) ||
                serialNumber.EndsWith("-XC", StringComparison.CurrentCultureIgnoreCase))
            {
                containsRestrictionDesignation = true;
            }
            return containsRestrictionDesignation;
        }

        /// <summary>
        /// Only ever moves settings toward the restrictive side, and never restores them when the
        /// license is not restricted. Each of the three assignments goes through a property setter,
        /// so the store is saved three times.
        /// </summary>
        public static void BPCEnforceLicenseRestrictionsAsNecessary()
        {
            // enforce restricted license settings - overrides other settings
            if (BPCRestrictedLicenseDetected)
            {
                RestrictBPCToCrossChannel = true; // disallow non-cross
                EnableBPCClinicalAlerts = false; // disallow alerts
                EnableBPCClinicalAlertChime = false; //disallow chime
            }
        }
        /// <summary>
        /// Builds a new ActivationChecker on every read, so repeated reads repeat the check. The
        /// result is true only when the BPC feature is activated and its serial carries a
        /// restricted suffix.
        /// </summary>
        public static bool BPCRestrictedLicenseDetected
        {
            get
            {
                // Check for bpc license restrictions
                var containsRestrictedLicense = false;
                var containsFeatureBpc =
                    new ActivationChecker(ActivationChecker.F_BPC);
                // The && short-circuits, so SerialNumber is read and tested only after IsActivated
                // returns true. An inactive feature therefore never reaches the suffix test.
                if (containsFeatureBpc.IsActivated() &&
                    SerialNumberContainsRestrictionDesignation(containsFeatureBpc.SerialNumber))
                {
                    containsRestrictedLicense = true;
                }
                return containsRestrictedLicense;
            }
        }

        /// <summary>
        /// Stored flag, false by default. It is exported and imported.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public static bool EnableIBIImpedanceChecking
        {
            get
            {
                return Properties.Settings.Default.EnableIBIImpedanceChecking;
            }
            set
            {
                Properties.Settings.Default.EnableIBIImpedanceChecking = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        public static void IBIEnforceLicenseRestrictionsAsNecessary()
        {
            // enforce restricted license settings - overrides other settings
            bool restricted = IBIRestrictedLicenseDetected;
            // there currently are no restrictions placed on IBI
        }
        /// <summary>
        /// Same test as the BPC version, but it uses the F_IBI feature identifier.
        /// </summary>
        public static bool IBIRestrictedLicenseDetected
        {
            get
            {
                var containsRestrictedLicense = false;
                var containsFeatureIbi =
                    new ActivationChecker(ActivationChecker.F_IBI);
                if (containsFeatureIbi.IsActivated() &&
                    SerialNumberContainsRestrictionDesignation(containsFeatureIbi.SerialNumber))
                {
                    containsRestrictedLicense = true;
                }
                return containsRestrictedLicense;
            }
        }

        /// <summary>
        /// Stored flag with no license check on assignment.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public static bool EnableIBIClinicalAlerts
        {
            get
            {
                return Properties.Settings.Default.EnableIBIClinicalAlerts;
            }
            set
            {
                Properties.Settings.Default.EnableIBIClinicalAlerts = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Set to false by NSZEnforceLicenseRestrictionsAsNecessary when the NSZ license is
        /// restricted.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public static bool EnableNSZClinicalAlerts
        {
            get
            {
                return Properties.Settings.Default.EnableNSZClinicalAlerts;
            }
            set
            {
                Properties.Settings.Default.EnableNSZClinicalAlerts = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Turns off NSZ alerts and the chime when the license is restricted, saving after each
        /// assignment. Unlike the BPC version, it does not change any channel restriction.
        /// </summary>
        public static void NSZEnforceLicenseRestrictionsAsNecessary()
        {
            // enforce restricted license settings - overrides other settings
            // spec: Suppress the clinical alerts for restricted
            if (NSZRestrictedLicenseDetected)
            {
                EnableNSZClinicalAlerts = false; // disallow alerts
                EnableNSZClinicalAlertChime = false; // disallow chime
            }
        }
        /// <summary>
        /// True only when the NSZ feature is activated and its serial ends in a restricted suffix.
        /// A new checker is built on every read.
        /// </summary>
        public static bool NSZRestrictedLicenseDetected
        {
            get
            {
                // Check for nsz license restrictions
                var containsRestrictedLicense = false;
                var containsFeatureNsz =
                    new ActivationChecker(ActivationChecker.F_NSZ);
                if (containsFeatureNsz.IsActivated() &&
                    SerialNumberContainsRestrictionDesignation(containsFeatureNsz.SerialNumber))
                {
                    containsRestrictedLicense = true;
                }
                return containsRestrictedLicense;
            }
        }

        /// <summary>
        /// Forced to false by BPCEnforceLicenseRestrictionsAsNecessary under a restricted BPC
        /// license.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public static bool EnableBPCClinicalAlerts
        {
            get
            {
                return Properties.Settings.Default.EnableBPCClinicalAlerts;
            }
            set
            {
                Properties.Settings.Default.EnableBPCClinicalAlerts = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Stored flag, false by default. It is exported and imported.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public static bool EnableIBIClinicalAlertChime
        {
            get
            {
                return Properties.Settings.Default.EnableIBIClinicalAlertChime;
            }
            set
            {
                Properties.Settings.Default.EnableIBIClinicalAlertChime = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Forced to false by NSZEnforceLicenseRestrictionsAsNecessary under a restricted NSZ
        /// license.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public static bool EnableNSZClinicalAlertChime
        {
            get
            {
                return Properties.Settings.Default.EnableNSZClinicalAlertChime;
            }
            set
            {
                Properties.Settings.Default.EnableNSZClinicalAlertChime = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Forced to false by BPCEnforceLicenseRestrictionsAsNecessary under a restricted BPC
        /// license.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public static bool EnableBPCClinicalAlertChime
        {
            get
            {
                return Properties.Settings.Default.EnableBPCClinicalAlertChime;
            }
            set
            {
                Properties.Settings.Default.EnableBPCClinicalAlertChime = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Kept in the range 0 through 3 on both read and write. The getter clamps too because
        /// GetSettings writes the backing value directly, so an imported 7 would be stored as 7 but
        /// read back as 3.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("2")]
        public static int NSZDetectorSensitivity
        {
            get
            {
                var sensitivity = Properties.Settings.Default.NSZDetectorSensitivity;
                // Read-side clamp. For example, a stored 5 reads as 3, a stored -2 reads as 0, and
                // the default 2 is returned unchanged.
                if (sensitivity > 3)
                {
                    return 3;
                }
                if (sensitivity < 0)
                {
                    return 0;
                }
                return sensitivity;
            }
            set
            {
                var intvalue = value;
                // Write-side clamp with the same bounds. For example, assigning 4 stores 3, and
                // assigning -1 stores 0.
                if (value > 3)
                {
                    intvalue = 3;
                }
                else if (value < 0)
                {
                    intvalue = 0;
                }

                Properties.Settings.Default.NSZDetectorSensitivity = intvalue;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Only 50 or 60 is ever stored through this setter. Any other value is replaced by 60.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("60")]
        public static int DetectorLineFrequency
        {
            get
            {
                return Properties.Settings.Default.DetectorLineFrequency;
            }
            set
            {
                var settingValue = value;

                switch (settingValue)
                {
                    case 50:
                    case 60:
                        // leave the values as is
                        break;
                    // Worked examples: 55 stores 60, 0 stores 60, and 50 is kept.
                    default:
                        // If it's not a valid setting value, default it to 60 Hz, North America
                        settingValue = 60;
                        break;
                }

                Properties.Settings.Default.DetectorLineFrequency = settingValue;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// The three trial-notification flags are stored booleans, false by default. None of them
        /// is exported or imported.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public static bool NSZDetectorTrialExpiryNotificationGiven
        {
            get
            {
                return Properties.Settings.Default.NSZDetectorTrialExpiryNotificationGiven;
            }
            set
            {
                Properties.Settings.Default.NSZDetectorTrialExpiryNotificationGiven = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Stored flag with no dependencies here, and not exported.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public static bool BPCDetectorTrialExpiryNotificationGiven
        {
            get
            {
                return Properties.Settings.Default.BPCDetectorTrialExpiryNotificationGiven;
            }
            set
            {
                Properties.Settings.Default.BPCDetectorTrialExpiryNotificationGiven = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Stored flag with no dependencies here, and not exported.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public static bool IBIDetectorTrialExpiryNotificationGiven
        {
            get
            {
                return Properties.Settings.Default.IBIDetectorTrialExpiryNotificationGiven;
            }
            set
            {
                Properties.Settings.Default.IBIDetectorTrialExpiryNotificationGiven = value;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// A non-positive value, or NaN, stores the fallback 2.0. A positive value is clamped to
        /// the range 1.0 through 10.0.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("2")]
        public static double IBIDetectorIBIDuration
        {
            get
            {
                return Properties.Settings.Default.IBIDetectorIBIDuration;
            }
            set
            {
                var newValue = 2.0;

                // Worked examples: 0.5 stores 1.0, 12 stores 10.0, 4 stores 4.0, and -3 or 0
                // stores 2.0.
                if (value > 0.0)
                {
                    newValue = Math.Min(Math.Max(value, 1.0), 10.0);
                }

                Properties.Settings.Default.IBIDetectorIBIDuration = newValue;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// A non-positive value stores the fallback 15.0. Otherwise the value is clamped to 5.0
        /// through 50.0, so 3 stores 5.0 and 80 stores 50.0.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("15.0")]
        public static double IBIDetectorMaxIBIAmp
        {
            get
            {
                return Properties.Settings.Default.IBIDetectorMaxIBIAmp;
            }
            set
            {
                var newValue = 15.0;

                if (value > 0.0)
                {
                    newValue = Math.Min(Math.Max(value, 5.0), 50.0);
                }

                Properties.Settings.Default.IBIDetectorMaxIBIAmp = newValue;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Same shape as IBIDetectorMaxIBIAmp, with the same 5.0 to 50.0 bounds, but the fallback
        /// for a non-positive value is 20.0.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("20.0")]
        public static double IBIDetectorMinBurstAmp
        {
            get
            {
                return Properties.Settings.Default.IBIDetectorMinBurstAmp;
            }
            set
            {
                var newValue = 20.0;

                if (value > 0.0)
                {
                    newValue = Math.Min(Math.Max(value, 5.0), 50.0);
                }

                Properties.Settings.Default.IBIDetectorMinBurstAmp = newValue;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// A non-positive value stores the fallback 0.3. Otherwise the value is clamped to 0.1
        /// through 1.0, so 0.05 stores 0.1 and 2 stores 1.0.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0.3")]
        public static double IBIDetectorMinBurstDuration
        {
            get
            {
                return Properties.Settings.Default.IBIDetectorMinBurstDuration;
            }
            set
            {
                var newValue = 0.3;

                if (value > 0.0)
                {
                    newValue = Math.Min(Math.Max(value, 0.1), 1.0);
                }

                Properties.Settings.Default.IBIDetectorMinBurstDuration = newValue;

                // Save the property settings
                Properties.Settings.Default.Save();
            }
        }

        #endregion Implant Detectors

        #region CfmSettings

        /// <summary>
        /// Export all exportable user settings in XML format into the specified file.
        /// </summary>
        /// <param name="filename">The name of file in which to export settings.</param>
        public static void ExportSettings(string filename)
        {
            // Opens an XMLSettings document with the root name "settings" on the given file, and
            // lets PutSettings write every exported key into it.
            var settings = new XMLSettings(filename, "settings");
            PutSettings(settings);
        }


        /// <summary>
        /// Reload the settings from the file
        /// </summary>
        public static void Reload()
        {
            // Rereads the stored user settings into the shared Default instance. Because the
            // setters save immediately, this mainly matters after values were written to the
            // backing store without a Save.
            Properties.Settings.Default.Reload();
        }

        /// <summary>
        /// Export all exportable user settings in XML format into a memory stream
        /// </summary>
        /// <param name="stream">The memory stream in which to export settings.</param>
        public static void ExportSettings(MemoryStream stream)
        {
            // Writes to the caller's stream from its current position, with the same "settings"
            // root name as the file version. Import rewinds the stream itself.
            var settings = new XMLSettings(stream, "settings");
            PutSettings(settings);
        }

        /// <summary>
        /// Reads each value through its public getter, so clamping in a getter, such as NSZ
        /// sensitivity, applies to the exported value. Every key name here must match the key
        /// GetSettings reads. Panel heights, sort settings, lockdown counters, trial flags and
        /// several other values are not written.
        /// </summary>
        private static void PutSettings(XMLSettings settings)
        {
            // Setting that are not product-specific but user specific and can be changed through tool or OptionsDialog
            settings.PutSetting("UILanguage", UILanguage);
            settings.PutSetting("DefaultPrinterName", DefaultPrinterName);
            settings.PutSetting("DisplayDotPitchMmPixel", DisplayDotPitchMmPixel);
            settings.PutSetting("RulerPosition", RulerPosition);
            settings.PutSetting("RulerUnits", RulerUnits);
            settings.PutSetting("ClinicalLEDLabelForRestrictedLicense", ClinicalLEDLabelForRestrictedLicense);
            settings.PutSetting("ClinicalAlertsLabelForRestrictedLicense", ClinicalAlertsLabelForRestrictedLicense);
            settings.PutSetting("SnoozeLabelForRestrictedLicense", SnoozeLabelForRestrictedLicense);
            settings.PutSetting("DismissLabelForRestrictedLicense", DismissLabelForRestrictedLicense);
            settings.PutSetting("EnableInsight", EnableInsight);
            settings.PutSetting("BlindaEEGDisplay", BlindaEEGDisplay);
            settings.PutSetting("UserCanAdjustBlindSettings", UserCanAdjustBlindSettings);
            settings.PutSetting("HistogramContrast", HistogramContrast);
            settings.PutSetting("PatientIdentity", PatientIdentity);
            settings.PutSetting("DisplayFieldsAll", DisplayFieldsAll);
            settings.PutSetting("DisplayFieldsSelected", DisplayFieldsSelected);
            settings.PutSetting("AlertsSnoozeTime", AlertsSnoozeTime);
            settings.PutSetting("ImpedanceAlertHysteresisInSeconds", ImpedanceAlertHysteresisInSeconds);
            // The key uses the property's spelling, Treshold, not the backing setting's spelling.
            // GetSettings reads the same misspelled key, so the two must change together.
            settings.PutSetting("ImpedanceCautionTreshold", ImpedanceCautionTreshold);
            settings.PutSetting("ImpedanceWarningThreshold", ImpedanceWarningThreshold);
            settings.PutSetting("EnableIBIDetector", EnableIBIDetector);
            settings.PutSetting("EnableNSZDetector", EnableNSZDetector);
            settings.PutSetting("EnableBPCDetector", EnableBPCDetector);
            settings.PutSetting("RestrictBPCToCrossChannel", RestrictBPCToCrossChannel);
            settings.PutSetting("EnableIBIImpedanceChecking", EnableIBIImpedanceChecking);
            settings.PutSetting("EnableNSZImpedanceChecking", EnableNSZImpedanceChecking);
            settings.PutSetting("EnableBPCImpedanceChecking", EnableBPCImpedanceChecking);
            settings.PutSetting("EnableIBIClinicalAlerts", EnableIBIClinicalAlerts);
            settings.PutSetting("EnableNSZClinicalAlerts", EnableNSZClinicalAlerts);
            settings.PutSetting("EnableBPCClinicalAlerts", EnableBPCClinicalAlerts);
            settings.PutSetting("EnableIBIClinicalAlertChime", EnableIBIClinicalAlertChime);
            settings.PutSetting("EnableNSZClinicalAlertChime", EnableNSZClinicalAlertChime);
            settings.PutSetting("EnableBPCClinicalAlertChime", EnableBPCClinicalAlertChime);
            settings.PutSetting("NSZDetectorSensitivity", NSZDetectorSensitivity);
            settings.PutSetting("DetectorLineFrequency", DetectorLineFrequency);
            settings.PutSetting("ShowAdditionalGridlinesOnCross", ShowAdditionalGridlinesOnCross);
            settings.PutSetting("LockdownPassword", LockdownPassword);
            settings.PutSetting("LockdownOnStartup", LockdownOnStartup);
            settings.PutSetting("EnableAlertsDisableFeature", EnableAlertsDisableFeature);
            settings.PutSetting("LockdownEnabled", LockdownEnabled);
            settings.PutSetting("LockdownTimeoutInSeconds", LockdownTimeoutInSeconds);
            // These five values are written as text. The smoothing mode becomes its enum name,
            // which GetSettings parses back, while the other four are read back through typed
            // GetSetting overloads.
            settings.PutSetting("EEGGraphSmoothingModeUser", EEGGraphSmoothingModeUser.ToString());
            settings.PutSetting("LowpassFrequencyEEG", LowpassFrequencyEEG.ToString());
            settings.PutSetting("ApplyNotchFilter", ApplyNotchFilter.ToString());
            settings.PutSetting("LineFrequency", LineFrequency.ToString());
            settings.PutSetting("EegFilterAlgorithm", EegFilterAlgorithm.ToString());
            // The IBI tuning values are exported as doubles and are already within their clamped
            // ranges when read through the getters.
            settings.PutSetting("IBIDetectorIBIDuration", IBIDetectorIBIDuration);
            settings.PutSetting("IBIDetectorMaxIBIAmp", IBIDetectorMaxIBIAmp);
            settings.PutSetting("IBIDetectorMinBurstAmp", IBIDetectorMinBurstAmp);
            settings.PutSetting("IBIDetectorMinBurstDuration", IBIDetectorMinBurstDuration);
        }

        #endregion CfmSettings

        /// <summary>
        /// Import settings from specified xml file.
        /// </summary>
        /// <param name="filename">The name of the file containing the settings.</param>
        public static void ImportSettings(string filename)
        {
            // Opens the file as an XMLSettings document with the root name "settings", then lets
            // GetSettings copy every known key into the store and save once.
            var settings = new XMLSettings(filename, "settings");
            GetSettings(settings);
        }

        /// <summary>
        /// Import settings from specified memory stream.
        /// </summary>
        /// <param name="stream">The memory stream containing the settings.</param>
        public static void ImportSettings(MemoryStream stream)
        {
            // Rewinds the stream first, so a stream just filled by ExportSettings(MemoryStream)
            // can be read back without the caller resetting its position.
            stream.Position = 0;
            var settings = new XMLSettings(stream, "settings");
            GetSettings(settings);
        }

        /// <summary>
        /// Each key's default is the current property value, so a key missing from the document
        /// leaves that setting as it was. Values are assigned to Properties.Settings.Default
        /// directly, which skips the range checks and per-property saves in the setters, and a
        /// single Save persists everything at the end.
        /// </summary>
        private static void GetSettings(XMLSettings settings)

        {
            // Setting that are not product-specific but user specific and can be changed through tool or OptionsDialog
            Properties.Settings.Default.UILanguage = settings.GetSetting("UILanguage", UILanguage);       //  "en"
            Properties.Settings.Default.DefaultPrinterName = settings.GetSetting("DefaultPrinterName", DefaultPrinterName);
            Properties.Settings.Default.DisplayDotPitchMmPixel = settings.GetSetting("DisplayDotPitchMmPixel", DisplayDotPitchMmPixel);
            Properties.Settings.Default.RulerPosition = settings.GetSetting("RulerPosition", RulerPosition);
            Properties.Settings.Default.RulerUnits = settings.GetSetting("RulerUnits", RulerUnits);
            Properties.Settings.Default.ClinicalLEDLabelForRestrictedLicense = settings.GetSetting("ClinicalLEDLabelForRestrictedLicense", ClinicalLEDLabelForRestrictedLicense);
            Properties.Settings.Default.ClinicalAlertsLabelForRestrictedLicense = settings.GetSetting("ClinicalAlertsLabelForRestrictedLicense", ClinicalAlertsLabelForRestrictedLicense);
            Properties.Settings.Default.DismissLabelForRestrictedLicense = settings.GetSetting("DismissLabelForRestrictedLicense", DismissLabelForRestrictedLicense);
            Properties.Settings.Default.SnoozeLabelForRestrictedLicense = settings.GetSetting("SnoozeLabelForRestrictedLicense", SnoozeLabelForRestrictedLicense);

            Properties.Settings.Default.EnableInsight = settings.GetSetting("EnableInsight", EnableInsight);
            Properties.Settings.Default.BlindaEEGDisplay = settings.GetSetting("BlindaEEGDisplay", BlindaEEGDisplay);
            Properties.Settings.Default.UserCanAdjustBlindSettings = settings.GetSetting("UserCanAdjustBlindSettings", UserCanAdjustBlindSettings);
            Properties.Settings.Default.HistogramContrast = settings.GetSetting("HistogramContrast", HistogramContrast);
            Properties.Settings.Default.PatientIdentity = settings.GetSetting("PatientIdentity", PatientIdentity);
            Properties.Settings.Default.DisplayFieldsAll = settings.GetSetting("DisplayFieldsAll", DisplayFieldsAll);
            Properties.Settings.Default.DisplayFieldsSelected = settings.GetSetting("DisplayFieldsSelected", DisplayFieldsSelected);
            Properties.Settings.Default.AlertsSnoozeTime = settings.GetSetting("AlertsSnoozeTime", AlertsSnoozeTime);
            Properties.Settings.Default.ImpedanceAlertHysteresisInSeconds = settings.GetSetting("ImpedanceAlertHysteresisInSeconds", ImpedanceAlertHysteresisInSeconds);
            // The backing setting is spelled Threshold, but the XML key uses the property's
            // spelling, Treshold, to match what PutSettings wrote.
            Properties.Settings.Default.ImpedanceCautionThreshold = settings.GetSetting("ImpedanceCautionTreshold", ImpedanceCautionTreshold);
            Properties.Settings.Default.ImpedanceWarningThreshold = settings.GetSetting("ImpedanceWarningThreshold", ImpedanceWarningThreshold);
            Properties.Settings.Default.EnableIBIDetector = settings.GetSetting("EnableIBIDetector", EnableIBIDetector);
            Properties.Settings.Default.EnableNSZDetector = settings.GetSetting("EnableNSZDetector", EnableNSZDetector);
            Properties.Settings.Default.EnableBPCDetector = settings.GetSetting("EnableBPCDetector", EnableBPCDetector);
            Properties.Settings.Default.RestrictBPCToCrossChannel = settings.GetSetting("RestrictBPCToCrossChannel", RestrictBPCToCrossChannel);
            Properties.Settings.Default.EnableIBIImpedanceChecking = settings.GetSetting("EnableIBIImpedanceChecking", EnableIBIImpedanceChecking);
            Properties.Settings.Default.EnableNSZImpedanceChecking = settings.GetSetting("EnableNSZImpedanceChecking", EnableNSZImpedanceChecking);
            Properties.Settings.Default.EnableBPCImpedanceChecking = settings.GetSetting("EnableBPCImpedanceChecking", EnableBPCImpedanceChecking);
            Properties.Settings.Default.EnableIBIClinicalAlerts = settings.GetSetting("EnableIBIClinicalAlerts", EnableIBIClinicalAlerts);
            Properties.Settings.Default.EnableNSZClinicalAlerts = settings.GetSetting("EnableNSZClinicalAlerts", EnableNSZClinicalAlerts);
            Properties.Settings.Default.EnableBPCClinicalAlerts = settings.GetSetting("EnableBPCClinicalAlerts", EnableBPCClinicalAlerts);
            Properties.Settings.Default.EnableIBIClinicalAlertChime = settings.GetSetting("EnableIBIClinicalAlertChime", EnableIBIClinicalAlertChime);
            Properties.Settings.Default.EnableNSZClinicalAlertChime = settings.GetSetting("EnableNSZClinicalAlertChime", EnableNSZClinicalAlertChime);
            Properties.Settings.Default.EnableBPCClinicalAlertChime = settings.GetSetting("EnableBPCClinicalAlertChime", EnableBPCClinicalAlertChime);
            Properties.Settings.Default.NSZDetectorSensitivity = settings.GetSetting("NSZDetectorSensitivity", NSZDetectorSensitivity);
            Properties.Settings.Default.DetectorLineFrequency = settings.GetSetting("DetectorLineFrequency", DetectorLineFrequency);
            Properties.Settings.Default.ShowAdditionalGridlinesOnCross = settings.GetSetting("ShowAdditionalGridlinesOnCross", ShowAdditionalGridlinesOnCross);
            Properties.Settings.Default.LockdownPassword = settings.GetSetting("LockdownPassword", LockdownPassword);
            Properties.Settings.Default.LockdownOnStartup = settings.GetSetting("LockdownOnStartup", LockdownOnStartup);
            Properties.Settings.Default.EnableAlertsDisableFeature = settings.GetSetting("EnableAlertsDisableFeature", EnableAlertsDisableFeature);
            Properties.Settings.Default.LockdownEnabled = settings.GetSetting("LockdownEnabled", LockdownEnabled);
            Properties.Settings.Default.LockdownTimeoutInSeconds = settings.GetSetting("LockdownTimeoutInSeconds", LockdownTimeoutInSeconds);
            // The smoothing mode is the only value parsed by hand. Any failure is swallowed here,
            // so the remaining keys are still imported and saved.
            try
            {
                // The default text is the current mode's name in "G" format, so a missing key
                // parses back to the current mode. An unknown name makes Enum.Parse throw, and the
                // catch then leaves the previous mode in place.
                Properties.Settings.Default.EEGGraphSmoothingModeUser = (SmoothingMode)Enum.Parse(typeof(SmoothingMode), settings.GetSetting("EEGGraphSmoothingModeUser", EEGGraphSmoothingModeUser.ToString("G")));
            }
            catch (Exception)
            { }
            // Read back with a double default, even though PutSettings wrote this key as text.
            Properties.Settings.Default.LowpassFrequencyEEG = settings.GetSetting("LowpassFrequencyEEG", LowpassFrequencyEEG);
            Properties.Settings.Default.ApplyNotchFilter = settings.GetSetting("ApplyNotchFilter", ApplyNotchFilter);
            Properties.Settings.Default.LineFrequency = settings.GetSetting("LineFrequency", LineFrequency);
            Properties.Settings.Default.EegFilterAlgorithm = settings.GetSetting("EegFilterAlgorithm", EegFilterAlgorithm);
            // Imported IBI tuning values bypass the setters' fallback and clamping, so an
            // out-of-range file value is stored as is.
            Properties.Settings.Default.IBIDetectorIBIDuration = settings.GetSetting("IBIDetectorIBIDuration", IBIDetectorIBIDuration);
            Properties.Settings.Default.IBIDetectorMaxIBIAmp = settings.GetSetting("IBIDetectorMaxIBIAmp", IBIDetectorMaxIBIAmp);
            Properties.Settings.Default.IBIDetectorMinBurstAmp = settings.GetSetting("IBIDetectorMinBurstAmp", IBIDetectorMinBurstAmp);
            Properties.Settings.Default.IBIDetectorMinBurstDuration = settings.GetSetting("IBIDetectorMinBurstDuration", IBIDetectorMinBurstDuration);
            // This one call persists all the direct assignments above. Without it, imported values
            // would stay in memory only and could be discarded by Reload.
            Properties.Settings.Default.Save();
        }
    }
}
