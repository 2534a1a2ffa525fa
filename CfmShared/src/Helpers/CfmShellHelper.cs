using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using NLog;

namespace CfmShared.Helpers
{
    /// <summary>
    /// Holds the startup options the kiosk shell passes on the command line and writes the hand-off
    /// file naming what to launch next. Values set in the constructor stay in force for any option
    /// not given.
    /// </summary>
    public class CfmShellHelper
    {

        #region Singleton

        /// <summary>
        /// Shared instance, created when the type is first used. The constructor is public, so
        /// other instances can exist, and options parsed into one are not seen by another.
        /// </summary>
        public static CfmShellHelper Default
        {
            get { return defaultInstance; }
        }

        #endregion

        #region Members

        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        private static CfmShellHelper defaultInstance = new CfmShellHelper();

        #endregion

        #region Enums

        /// <summary>
        /// An application target for the CfmShell
        /// </summary>
        public enum ApplicationName : int
        {
            /// <summary>
            /// Clinical UI
            /// </summary>
            ClinicalUI = 0,

            /// <summary>
            /// Maintance UI
            /// </summary>
            MaintanceUI = 1,

            /// <summary>
            /// Location Service
            /// </summary>
            LocationService = 2,
        }

        /// <summary>
        /// Specifies the types of targets that the CfmShell can start
        /// </summary>
        public enum ShellTargetType : int
        {
            /// <summary>
            /// The launch target is an application
            /// </summary>
            Application = 0,

            /// <summary>
            /// The launch target is a ShellCommand
            /// </summary>
            ShellCommand = 1,
        }

        #endregion

        #region Internal Classes

        /// <summary>
        /// Contains the configuration for CfmShell ping. The settings specify whether to ping, and the ping interval
        /// </summary>
        public class PingConfiguration
        {
            /// <summary>
            /// Gets or sets the windows message string.
            /// </summary>
            /// <value>The windows message string.</value>
            public string WindowsMessageString { get; set; }
            /// <summary>
            /// Gets or sets a value indicating whether to enable, otherwise disable.
            /// </summary>
            /// <value><c>true</c> if enable ping; otherwise, <c>false</c>.</value>
            public bool Enable { get; set; }
            /// <summary>
            /// Gets or sets the interval.
            /// </summary>
            /// <value>The interval.</value>
            public int Interval { get; set; }

            public PingConfiguration( string messageString, bool enable, int interval )
            {
                WindowsMessageString = messageString;
                Enable = enable;
                Interval = interval;
            }
        }

        /// <summary>
        /// Class contains information about a target to start in the Cfm Shell
        /// </summary>
        public class ShellTarget
        {
            /// <summary>
            /// Target Name
            /// </summary>
            /// <value>The name of the application.</value>
            public string Name { get; private set; }
            /// <summary>
            /// Launch parameter
            /// </summary>
            /// <value>The launch parameter.</value>
            /// <remarks>
            /// if the launch command is maintance UI the parameter is the maintance UI mode
            /// </remarks>
            public string Parameter { get; private set; }

            /// <summary>
            /// Gets the type of the target.
            /// </summary>
            /// <value>The type of the target.</value>
            public ShellTargetType TargetType { get; private set; }

            /// <summary>
            /// Gets or sets the next target, this will always be null, unless the first shell command is an applicaiton
            /// </summary>
            /// <value>The next target.</value>
            public ShellTarget NextTarget { get; set; }

            /// <summary>
            /// TargetType stays at Application (0) and Parameter stays null.
            /// </summary>
            public ShellTarget( string appName)
            {
                this.Name = appName;
            }
            public ShellTarget( string appName, string parameter, ShellTargetType type )
            {
                Name = appName;
                Parameter = parameter;
                TargetType = type;
            }

            /// <summary>
            /// Only a non-empty Name makes a target writable. SetNextShellTarget and
            /// WriteTargetElement skip invalid targets silently.
            /// </summary>
            public bool IsValid()
            {
                return !System.String.IsNullOrEmpty( Name );
            }
        }
        #endregion

        #region Constructors

        public CfmShellHelper()
        {
            // Default hand-off location, replaced by the /CommunicationFile option.
            CommunicationFilePath = @"c:\CfmShellTarget.xml";
            BedsideUIApplicationGroupName = "BedsideUI";
            MaintanceUIApplicationGroupName = "MaintanceUI";
            UpdaterApplicationGroupName = "Updater";
            // Ping defaults are message "CfmShellPingMessage", enabled, interval 5. The /Ping
            // option overwrites the fields of this same object.
            PingConfig = new PingConfiguration( "CfmShellPingMessage", true, 5 );
            // Stays null when no /Updater option is given.
            UpdaterExitCode = null;

            LaunchingTarget = ApplicationName.ClinicalUI;
        }

        #endregion

        #region Properties

        public String ShellCommandReboot = "Reboot";
        public String ShellCommandShutDown = "ShutDown";
        public String ShellCommandExitToDesktop = "ExitToDesktop";

        /// <summary>
        /// Gets or sets the name of the bedside UI application group.
        /// </summary>
        /// <value>The name of the bedside UI application group.</value>
        public string BedsideUIApplicationGroupName { get; private set; }
        /// <summary>
        /// Gets or sets the name of the maintance UI application group.
        /// </summary>
        /// <value>The name of the maintance UI application group.</value>
        public string MaintanceUIApplicationGroupName { get; private set; }
        /// <summary>
        /// Gets or sets the name of the updater application group.
        /// </summary>
        /// <value>The name of the updater application group.</value>
        public string UpdaterApplicationGroupName { get; private set; }
        /// <summary>
        /// Gets or sets the communication file path.
        /// </summary>
        /// <value>The communication file path.</value>
        public string CommunicationFilePath { get; private set; }
        /// <summary>
        /// Gets or sets the ping config.
        /// </summary>
        /// <value>The ping config.</value>
        public PingConfiguration PingConfig { get; private set; }
        /// <summary>
        /// Gets or sets the target application to start.
        /// </summary>
        /// <value>The target application.</value>
        public ApplicationName LaunchingTarget { get; private set; }

        /// <summary>
        /// Gets or sets the updater exit code.
        /// </summary>
        /// <value>The updater exit code.</value>
        public int? UpdaterExitCode { get; private set; }
        #endregion

        #region Writing Target XML Communication to CfmShell

        /// <summary>
        /// Writes the data to the comm file. The CfmShell expects this set in the c:\ directory.
        /// </summary>
        /// <param name="applicationGroupName">The name of the application group.</param>
        public void SetNextShellTargetApplication(string applicationGroupName)
        {
            // A null or empty group name writes nothing, so any existing hand-off file keeps its
            // content.
            if (String.IsNullOrEmpty(applicationGroupName))
                return;

            SetNextShellTarget(new ShellTarget(applicationGroupName));
        }

        /// <summary>
        /// Replaces the whole hand-off file with one Target element. A valid next target is nested
        /// inside it. For example, an application followed by a shell command gives an outer Target
        /// with Type 0 and an inner Target with Type 1.
        /// </summary>
        public void SetNextShellTarget(ShellTarget target)
        {
            if (target == null || !target.IsValid())
                return;

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;

            XmlWriter writer = XmlWriter.Create(CommunicationFilePath, settings);
            // The first element is left open so the next target is written as its child.
            WriteTargetElement(writer, target, false);

            if (target.NextTarget != null && target.NextTarget.IsValid())
                WriteTargetElement(writer, target.NextTarget, true);

            // Closes the outer Target element left open above.
            writer.WriteEndElement();
            writer.Close();
        }

        /// <summary>
        /// Type is written as the enum's integer value, so renumbering ShellTargetType changes what
        /// the shell reads. When closeElement is false the caller must end the element.
        /// </summary>
        private void WriteTargetElement(XmlWriter writer, ShellTarget target, bool closeElement)
        {
            if (writer == null || target == null || !target.IsValid())
                return;

            writer.WriteStartElement("Target");
            writer.WriteAttributeString("Type", ((int)target.TargetType).ToString());
            writer.WriteAttributeString("Name", target.Name);
            writer.WriteAttributeString("Parameter", target.Parameter);

            if (closeElement)
                writer.WriteEndElement();
        }

        /// <summary>
        /// Parses the command line agrs.
        /// </summary>
        public void ParseCommandLineAgrs()
        {
            string[] args = null;
            // Element 0 is the program path and is dropped. With no other arguments, args stays
            // null and parsing does nothing.
            string[] cmds = System.Environment.GetCommandLineArgs();

            if (cmds.Length > 1)
            {
                args = new string[cmds.Length - 1];
                Array.Copy(cmds, 1, args, 0, args.Length);
            }

            ParseCommandLineAgrs(args);
        }

        /// <summary>
        /// Parses the command line agrs.
        /// </summary>
        /// <param name="args">The args.</param>
        public void ParseCommandLineAgrs(string[] args)
        {
            if (args == null || args.Length == 0)
                return;

            // Build a dictionary
            Dictionary<string, string[]> dict = new Dictionary<string, string[]>();

            // Find key value pairs
            string key = null;
            List<string> vals = new List<string>();
            // A token starting with "/" opens a key, and the tokens after it are its values. For
            // example, "/Ping Msg 1 10" gives Ping -> [Msg, 1, 10]. Tokens before the first key
            // are dropped. A key given twice makes Dictionary.Add throw ArgumentException.
            foreach (string s in args)
            {
                if (s.IndexOf("/") == 0)
                {
                    if (!String.IsNullOrEmpty(key))
                        dict.Add(key, vals.ToArray());

                    // A bare "/" gives an empty key, and the values after it are discarded.
                    key = s.Substring(1);
                    vals.Clear();
                }
                else
                {
                    if (!String.IsNullOrEmpty(key))
                        vals.Add(s);
                }
            }

            // Add last key value pair
            if (!String.IsNullOrEmpty(key))
                dict.Add(key, vals.ToArray());

            // Key names match case-insensitively and unknown keys are ignored. A malformed option
            // is logged and the previous value is kept.
            foreach (string s in dict.Keys)
            {
                // Get the communication file path
                if (String.Compare(s, "CommunicationFile", true, CultureInfo.InvariantCulture) == 0)
                {
                    if (dict[s] == null || dict[s].Length != 1)
                        log.Warn("ParseCommandLineAgrs, wrong {0}, {1}", s, dict[s].Length );
                    else
                        CommunicationFilePath = dict[s][0];
                }
                // Get the target application to launch
                else if (String.Compare(s, "ApplicationName", true, CultureInfo.InvariantCulture) == 0)
                {
                    // The value must be an enum member name with exact case, such as
                    // "MaintanceUI". A numeric string such as "1" is rejected by Enum.IsDefined.
                    if (dict[s] == null || dict[s].Length != 1)
                        log.Warn("ParseCommandLineAgrs, wrong {0}, {1}", s, dict[s].Length);
                    else if (!Enum.IsDefined(typeof(ApplicationName), dict[s][0]))
                        log.Warn("ParseCommandLineAgrs, wrong {0}, {1}", s, dict[s][0]);
                    else
                        LaunchingTarget = (ApplicationName)Enum.Parse(typeof(ApplicationName), dict[s][0]);
                }
                // Get application group names
                else if (String.Compare(s, "ApplicationGroups", true, CultureInfo.InvariantCulture) == 0)
                {
                    // Needs at least three values, in the order bedside, maintenance, updater.
                    // Extra values are ignored.
                    if (dict[s] == null || dict[s].Length < 3)
                        log.Warn("ParseCommandLineAgrs, wrong {0}, {1}", s, dict[s].Length);
                    else
                    {
                        BedsideUIApplicationGroupName = dict[s][0];
                        MaintanceUIApplicationGroupName = dict[s][1];
                        UpdaterApplicationGroupName = dict[s][2];
                    }
                }
                // Get ping configuration
                else if (String.Compare(s, "Ping", true, CultureInfo.InvariantCulture) == 0)
                {
                    // Values are message, enable flag and interval, and extra values are ignored.
                    // Any non-zero flag enables ping. int.Parse throws FormatException on a
                    // non-numeric flag or interval.
                    if (dict[s] == null || dict[s].Length < 3)
                        log.Warn("ParseCommandLineAgrs, wrong {0}, {1}", s, dict[s].Length);
                    else
                    {
                        PingConfig.WindowsMessageString = dict[s][0];
                        PingConfig.Enable = int.Parse(dict[s][1]) == 0 ? false : true;
                        PingConfig.Interval = int.Parse(dict[s][2]);
                    }
                }
                // Get updater exit code
                else if (String.Compare(s, "Updater", true, CultureInfo.InvariantCulture) == 0)
                {
                    // The single value must be an integer, otherwise int.Parse throws.
                    if (dict[s] == null || dict[s].Length != 1)
                        log.Warn("ParseCommandLineAgrs, wrong {0}, {1}", s, dict[s].Length);
                    else
                        UpdaterExitCode = int.Parse(dict[s][0]);
                }
            }
        } 
        #endregion
    }
}
