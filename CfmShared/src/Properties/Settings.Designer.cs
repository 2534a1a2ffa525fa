namespace CfmShared.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ActivateBPCDetector {
            get {
                return ((string)(this["ActivateBPCDetector"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ActivateIBIDetector {
            get {
                return ((string)(this["ActivateIBIDetector"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ActivateNSZDetector {
            get {
                return ((string)(this["ActivateNSZDetector"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int ActiveStudiesPanelHeight {
            get {
                return ((int)(this["ActiveStudiesPanelHeight"]));
            }
            set {
                this["ActiveStudiesPanelHeight"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int ActiveStudiesSortColumn {
            get {
                return ((int)(this["ActiveStudiesSortColumn"]));
            }
            set {
                this["ActiveStudiesSortColumn"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Ascending")]
        public global::System.Windows.Forms.SortOrder ActiveStudiesSortOrder {
            get {
                return ((global::System.Windows.Forms.SortOrder)(this["ActiveStudiesSortOrder"]));
            }
            set {
                this["ActiveStudiesSortOrder"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ADMIN_PASSWORD_PLACEHOLDER")]
        public string AdminOverridePassword {
            get {
                return ((string)(this["AdminOverridePassword"]));
            }
            set {
                this["AdminOverridePassword"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("15")]
        public double AlertsSnoozeTime {
            get {
                return ((double)(this["AlertsSnoozeTime"]));
            }
            set {
                this["AlertsSnoozeTime"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ApplyNotchFilter {
            get {
                return ((bool)(this["ApplyNotchFilter"]));
            }
            set {
                this["ApplyNotchFilter"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int ArchiveQueuePanelHeight {
            get {
                return ((int)(this["ArchiveQueuePanelHeight"]));
            }
            set {
                this["ArchiveQueuePanelHeight"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int ArchiveQueueSortColumn {
            get {
                return ((int)(this["ArchiveQueueSortColumn"]));
            }
            set {
                this["ArchiveQueueSortColumn"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Ascending")]
        public global::System.Windows.Forms.SortOrder ArchiveQueueSortOrder {
            get {
                return ((global::System.Windows.Forms.SortOrder)(this["ArchiveQueueSortOrder"]));
            }
            set {
                this["ArchiveQueueSortOrder"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int ArchiveStudiesPanelHeight {
            get {
                return ((int)(this["ArchiveStudiesPanelHeight"]));
            }
            set {
                this["ArchiveStudiesPanelHeight"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int ArchiveStudiesSortColumn {
            get {
                return ((int)(this["ArchiveStudiesSortColumn"]));
            }
            set {
                this["ArchiveStudiesSortColumn"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Ascending")]
        public global::System.Windows.Forms.SortOrder ArchiveStudiesSortOrder {
            get {
                return ((global::System.Windows.Forms.SortOrder)(this["ArchiveStudiesSortOrder"]));
            }
            set {
                this["ArchiveStudiesSortOrder"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool BPCDetectorTrialExpiryNotificationGiven {
            get {
                return ((bool)(this["BPCDetectorTrialExpiryNotificationGiven"]));
            }
            set {
                this["BPCDetectorTrialExpiryNotificationGiven"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool BlindaEEGDisplay {
            get {
                return ((bool)(this["BlindaEEGDisplay"]));
            }
            set {
                this["BlindaEEGDisplay"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Unmonitored")]
        public string ClinicalAlertsLabelForRestrictedLicense {
            get {
                return ((string)(this["ClinicalAlertsLabelForRestrictedLicense"]));
            }
            set {
                this["ClinicalAlertsLabelForRestrictedLicense"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Record Only")]
        public string ClinicalLEDLabelForRestrictedLicense {
            get {
                return ((string)(this["ClinicalLEDLabelForRestrictedLicense"]));
            }
            set {
                this["ClinicalLEDLabelForRestrictedLicense"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DebugDisableHeadboxPings {
            get {
                return ((bool)(this["DebugDisableHeadboxPings"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int DebugEegFilterAlgorithm {
            get {
                return ((int)(this["DebugEegFilterAlgorithm"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DebugEnableBPCDetector {
            get {
                return ((string)(this["DebugEnableBPCDetector"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DebugEnableIBIDetector {
            get {
                return ((string)(this["DebugEnableIBIDetector"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DebugEnableNSZDetector {
            get {
                return ((string)(this["DebugEnableNSZDetector"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DebugFakeImpedance {
            get {
                return ((bool)(this["DebugFakeImpedance"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DebugHeadboxSelfTestDisabled {
            get {
                return ((bool)(this["DebugHeadboxSelfTestDisabled"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int DebugHeadboxSelfTestExecTime {
            get {
                return ((int)(this["DebugHeadboxSelfTestExecTime"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int DebugHeadboxSelfTestMaxImpedance {
            get {
                return ((int)(this["DebugHeadboxSelfTestMaxImpedance"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int DebugHeadboxSelfTestPostTime {
            get {
                return ((int)(this["DebugHeadboxSelfTestPostTime"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int DebugHeadboxSelfTestPrepTime {
            get {
                return ((int)(this["DebugHeadboxSelfTestPrepTime"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DefaultPrinterName {
            get {
                return ((string)(this["DefaultPrinterName"]));
            }
            set {
                this["DefaultPrinterName"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("60")]
        public int DetectorLineFrequency {
            get {
                return ((int)(this["DetectorLineFrequency"]));
            }
            set {
                this["DetectorLineFrequency"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("OK")]
        public string DismissLabelForRestrictedLicense {
            get {
                return ((string)(this["DismissLabelForRestrictedLicense"]));
            }
            set {
                this["DismissLabelForRestrictedLicense"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public int DisplayBrightness {
            get {
                return ((int)(this["DisplayBrightness"]));
            }
            set {
                this["DisplayBrightness"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.270")]
        public double DisplayDotPitchMmPixel {
            get {
                return ((double)(this["DisplayDotPitchMmPixel"]));
            }
            set {
                this["DisplayDotPitchMmPixel"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?><ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><string>PatientMrn</string><string>PatientFirstName</string></ArrayOfString>")]
        public global::System.Collections.Specialized.StringCollection DisplayFieldsAll {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["DisplayFieldsAll"]));
            }
            set {
                this["DisplayFieldsAll"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?><ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><string>PatientMrn</string></ArrayOfString>")]
        public global::System.Collections.Specialized.StringCollection DisplayFieldsSelected {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["DisplayFieldsSelected"]));
            }
            set {
                this["DisplayFieldsSelected"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("HighQuality")]
        public global::System.Drawing.Drawing2D.SmoothingMode EEGGraphSmoothingModeUser {
            get {
                return ((global::System.Drawing.Drawing2D.SmoothingMode)(this["EEGGraphSmoothingModeUser"]));
            }
            set {
                this["EEGGraphSmoothingModeUser"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int EegFilterAlgorithm {
            get {
                return ((int)(this["EegFilterAlgorithm"]));
            }
            set {
                this["EegFilterAlgorithm"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Amplitude")]
        public global::CfmShared.Data.ECfmEegScalingMode EegScalingMode {
            get {
                return ((global::CfmShared.Data.ECfmEegScalingMode)(this["EegScalingMode"]));
            }
            set {
                this["EegScalingMode"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool EnableAlertsDisableFeature {
            get {
                return ((bool)(this["EnableAlertsDisableFeature"]));
            }
            set {
                this["EnableAlertsDisableFeature"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool EnableBPCClinicalAlertChime {
            get {
                return ((bool)(this["EnableBPCClinicalAlertChime"]));
            }
            set {
                this["EnableBPCClinicalAlertChime"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool EnableBPCClinicalAlerts {
            get {
                return ((bool)(this["EnableBPCClinicalAlerts"]));
            }
            set {
                this["EnableBPCClinicalAlerts"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool EnableBPCDetector {
            get {
                return ((bool)(this["EnableBPCDetector"]));
            }
            set {
                this["EnableBPCDetector"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool EnableBPCImpedanceChecking {
            get {
                return ((bool)(this["EnableBPCImpedanceChecking"]));
            }
            set {
                this["EnableBPCImpedanceChecking"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool EnableIBIClinicalAlertChime {
            get {
                return ((bool)(this["EnableIBIClinicalAlertChime"]));
            }
            set {
                this["EnableIBIClinicalAlertChime"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool EnableIBIClinicalAlerts {
            get {
                return ((bool)(this["EnableIBIClinicalAlerts"]));
            }
            set {
                this["EnableIBIClinicalAlerts"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool EnableIBIDetector {
            get {
                return ((bool)(this["EnableIBIDetector"]));
            }
            set {
                this["EnableIBIDetector"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool EnableIBIImpedanceChecking {
            get {
                return ((bool)(this["EnableIBIImpedanceChecking"]));
            }
            set {
                this["EnableIBIImpedanceChecking"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool EnableInsight {
            get {
                return ((bool)(this["EnableInsight"]));
            }
            set {
                this["EnableInsight"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool EnableNSZClinicalAlertChime {
            get {
                return ((bool)(this["EnableNSZClinicalAlertChime"]));
            }
            set {
                this["EnableNSZClinicalAlertChime"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool EnableNSZClinicalAlerts {
            get {
                return ((bool)(this["EnableNSZClinicalAlerts"]));
            }
            set {
                this["EnableNSZClinicalAlerts"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool EnableNSZDetector {
            get {
                return ((bool)(this["EnableNSZDetector"]));
            }
            set {
                this["EnableNSZDetector"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool EnableNSZImpedanceChecking {
            get {
                return ((bool)(this["EnableNSZImpedanceChecking"]));
            }
            set {
                this["EnableNSZImpedanceChecking"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool EnableUserControlOfFiltering {
            get {
                return ((bool)(this["EnableUserControlOfFiltering"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int HistogramContrast {
            get {
                return ((int)(this["HistogramContrast"]));
            }
            set {
                this["HistogramContrast"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public double IBIDetectorIBIDuration {
            get {
                return ((double)(this["IBIDetectorIBIDuration"]));
            }
            set {
                this["IBIDetectorIBIDuration"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("15.0")]
        public double IBIDetectorMaxIBIAmp {
            get {
                return ((double)(this["IBIDetectorMaxIBIAmp"]));
            }
            set {
                this["IBIDetectorMaxIBIAmp"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("20.0")]
        public double IBIDetectorMinBurstAmp {
            get {
                return ((double)(this["IBIDetectorMinBurstAmp"]));
            }
            set {
                this["IBIDetectorMinBurstAmp"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.3")]
        public double IBIDetectorMinBurstDuration {
            get {
                return ((double)(this["IBIDetectorMinBurstDuration"]));
            }
            set {
                this["IBIDetectorMinBurstDuration"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IBIDetectorTrialExpiryNotificationGiven {
            get {
                return ((bool)(this["IBIDetectorTrialExpiryNotificationGiven"]));
            }
            set {
                this["IBIDetectorTrialExpiryNotificationGiven"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public int ImpedanceAlertHysteresisInSeconds {
            get {
                return ((int)(this["ImpedanceAlertHysteresisInSeconds"]));
            }
            set {
                this["ImpedanceAlertHysteresisInSeconds"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("25")]
        public double ImpedanceCautionThreshold {
            get {
                return ((double)(this["ImpedanceCautionThreshold"]));
            }
            set {
                this["ImpedanceCautionThreshold"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("30")]
        public double ImpedanceWarningThreshold {
            get {
                return ((double)(this["ImpedanceWarningThreshold"]));
            }
            set {
                this["ImpedanceWarningThreshold"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IsUpgradeRequired {
            get {
                return ((bool)(this["IsUpgradeRequired"]));
            }
            set {
                this["IsUpgradeRequired"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastBpcTransitionDetected {
            get {
                return ((string)(this["LastBpcTransitionDetected"]));
            }
            set {
                this["LastBpcTransitionDetected"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastEEGAmplitudeSetting {
            get {
                return ((string)(this["LastEEGAmplitudeSetting"]));
            }
            set {
                this["LastEEGAmplitudeSetting"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastEEGSpeedSetting {
            get {
                return ((string)(this["LastEEGSpeedSetting"]));
            }
            set {
                this["LastEEGSpeedSetting"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("60")]
        public int LineFrequency {
            get {
                return ((int)(this["LineFrequency"]));
            }
            set {
                this["LineFrequency"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("15")]
        public int LocationConnectionOpenTimeoutSec {
            get {
                return ((int)(this["LocationConnectionOpenTimeoutSec"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("60")]
        public int LocationConnectionSendReceiveTimeoutSec {
            get {
                return ((int)(this["LocationConnectionSendReceiveTimeoutSec"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int LockdownBackdoorCount {
            get {
                return ((int)(this["LockdownBackdoorCount"]));
            }
            set {
                this["LockdownBackdoorCount"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public int LockdownBackdoorMaxCount {
            get {
                return ((int)(this["LockdownBackdoorMaxCount"]));
            }
            set {
                this["LockdownBackdoorMaxCount"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool LockdownEnabled {
            get {
                return ((bool)(this["LockdownEnabled"]));
            }
            set {
                this["LockdownEnabled"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool LockdownOnStartup {
            get {
                return ((bool)(this["LockdownOnStartup"]));
            }
            set {
                this["LockdownOnStartup"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LockdownPassword {
            get {
                return ((string)(this["LockdownPassword"]));
            }
            set {
                this["LockdownPassword"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("600")]
        public int LockdownTimeoutInSeconds {
            get {
                return ((int)(this["LockdownTimeoutInSeconds"]));
            }
            set {
                this["LockdownTimeoutInSeconds"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public double LowpassFrequencyEEG {
            get {
                return ((double)(this["LowpassFrequencyEEG"]));
            }
            set {
                this["LowpassFrequencyEEG"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public int NSZDetectorSensitivity {
            get {
                return ((int)(this["NSZDetectorSensitivity"]));
            }
            set {
                this["NSZDetectorSensitivity"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool NSZDetectorTrialExpiryNotificationGiven {
            get {
                return ((bool)(this["NSZDetectorTrialExpiryNotificationGiven"]));
            }
            set {
                this["NSZDetectorTrialExpiryNotificationGiven"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PatientIdentity {
            get {
                return ((bool)(this["PatientIdentity"]));
            }
            set {
                this["PatientIdentity"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int PatientInfoPanelHeight {
            get {
                return ((int)(this["PatientInfoPanelHeight"]));
            }
            set {
                this["PatientInfoPanelHeight"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int PatientOpenSortColumn {
            get {
                return ((int)(this["PatientOpenSortColumn"]));
            }
            set {
                this["PatientOpenSortColumn"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Ascending")]
        public global::System.Windows.Forms.SortOrder PatientOpenSortOrder {
            get {
                return ((global::System.Windows.Forms.SortOrder)(this["PatientOpenSortOrder"]));
            }
            set {
                this["PatientOpenSortOrder"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?><ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />")]
        public global::System.Collections.Specialized.StringCollection PreinstalledGenericPrinters {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["PreinstalledGenericPrinters"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RestrictBPCToCrossChannel {
            get {
                return ((bool)(this["RestrictBPCToCrossChannel"]));
            }
            set {
                this["RestrictBPCToCrossChannel"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public int RulerPosition {
            get {
                return ((int)(this["RulerPosition"]));
            }
            set {
                this["RulerPosition"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("mm")]
        public string RulerUnits {
            get {
                return ((string)(this["RulerUnits"]));
            }
            set {
                this["RulerUnits"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ScreenCalibrationApplicationPath {
            get {
                return ((string)(this["ScreenCalibrationApplicationPath"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ScreenCalibrationApplicationPathAlt1 {
            get {
                return ((string)(this["ScreenCalibrationApplicationPathAlt1"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ScreenCalibrationApplicationPathAlt2 {
            get {
                return ((string)(this["ScreenCalibrationApplicationPathAlt2"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowAdditionalGridlinesOnCross {
            get {
                return ((bool)(this["ShowAdditionalGridlinesOnCross"]));
            }
            set {
                this["ShowAdditionalGridlinesOnCross"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("OK")]
        public string SnoozeLabelForRestrictedLicense {
            get {
                return ((string)(this["SnoozeLabelForRestrictedLicense"]));
            }
            set {
                this["SnoozeLabelForRestrictedLicense"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("15")]
        public int StudyConnectionOpenTimeoutSec {
            get {
                return ((int)(this["StudyConnectionOpenTimeoutSec"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("60")]
        public int StudyConnectionSendReceiveTimeoutSec {
            get {
                return ((int)(this["StudyConnectionSendReceiveTimeoutSec"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool TouchScreenKeyboard {
            get {
                return ((bool)(this["TouchScreenKeyboard"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int TrashStudiesPanelHeight {
            get {
                return ((int)(this["TrashStudiesPanelHeight"]));
            }
            set {
                this["TrashStudiesPanelHeight"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int TrashStudiesSortColumn {
            get {
                return ((int)(this["TrashStudiesSortColumn"]));
            }
            set {
                this["TrashStudiesSortColumn"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Ascending")]
        public global::System.Windows.Forms.SortOrder TrashStudiesSortOrder {
            get {
                return ((global::System.Windows.Forms.SortOrder)(this["TrashStudiesSortOrder"]));
            }
            set {
                this["TrashStudiesSortOrder"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("en")]
        public string UILanguage {
            get {
                return ((string)(this["UILanguage"]));
            }
            set {
                this["UILanguage"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string UpdaterManufacturer {
            get {
                return ((string)(this["UpdaterManufacturer"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string UpdaterProductName {
            get {
                return ((string)(this["UpdaterProductName"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UserCanAdjustBlindSettings {
            get {
                return ((bool)(this["UserCanAdjustBlindSettings"]));
            }
            set {
                this["UserCanAdjustBlindSettings"] = value;
            }
        }
    }
}
