/*
 * Builds and maintains the storage-location configuration for the Bedside, Viewer and Service
 * contexts. InstantiateLocationsConfiguration first makes sure the per-user exe configuration
 * holds a "CfmLocations" section of schema 1.1, writing a default one when it is missing,
 * unparsable or of another version. It then returns that section for Bedside and Viewer, or loads
 * a separate file-based configuration for Service. Each context has a base port (6001, 16001,
 * 26001), and the fixed locations sit at offsets from it: default +0, archive +1, USB +2. The Fill
 * methods overwrite fields of a location element with preset values, and the Create methods append
 * a new numbered server or share to an existing section.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Configuration;
using System.Globalization;
using System.Windows.Forms;
using CfmShared.Environment;
using CfmShared.LocationConfiguration;
using CfmShared.Properties;
using NLog;

namespace CfmShared.SharedSettings
{
    public class CommonLocalSettings
    {
        private const string DEFAULT_DEFAULT_NAME = "default";
        private const string DEFAULT_ARCHIVE_NAME = "archive";
        private const string DEFAULT_USB_NAME = "usb";
        /// <summary>
        /// GetBasePort maps a context to one of these, and the OFFSET values below are added to it;
        /// for example, the Bedside archive uses 6002 and the Viewer USB location 16003.
        /// </summary>
        private const Int32 DEFAULTBASEPORT_BEDSIDE = 6001;
        private const Int32 DEFAULTBASEPORT_VIEWER = 16001;
        private const Int32 DEFAULTBASEPORT_SERVICE = 26001;
        private const Int32 OFFSET_DEFAULT = 0;
        private const Int32 OFFSET_ARCHIVER = 1;
        private const Int32 OFFSET_USB = 2;
        /// <summary>
        /// Quota thresholds in megabytes: USB locations get 10 and 20, while the default location
        /// and network shares get 1024 and 4096.
        /// </summary>
        private const Int32 USB_QUOTA_WARNING_MEGABYTES = 10;
        private const Int32 USB_QUOTA_CAUTION_MEGABYTES = 20;
        private const Int32 HD_QUOTA_WARNING_MEGABYTES = 1024;
        private const Int32 HD_QUOTA_CAUTION_MEGABYTES = 4096;
        /// <summary>
        /// Because this is false, the default Viewer configuration gets no archive location; only
        /// Bedside does.
        /// </summary>
        private static Boolean CREATE_ARCHIVE_FOR_VIEWER = false;

        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        #region Public properties


        /// <summary>
        /// Runs the default-configuration check first, so the per-user section exists with schema
        /// 1.1 before anything reads it. Service does not read that section; it loads a
        /// configuration under the service configuration path's Locations folder, tagged with the
        /// running assembly's version. Any other context throws ArgumentException after logging.
        /// </summary>
        public static ICfmLocationsConfiguration InstantiateLocationsConfiguration(ECfmApplicationContext configurationType)
        {
            CreateDefaultLocationsConfigurationIfRequired(configurationType);

            ICfmLocationsConfiguration result = null;

            if (configurationType == ECfmApplicationContext.Bedside || configurationType == ECfmApplicationContext.Viewer)
            {
                System.Configuration.Configuration cfmConfiguration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
                // The "as" cast yields null instead of throwing if the stored section has another
                // type.
                result = cfmConfiguration.Sections["CfmLocations"] as CfmLocationConfigurationSection;
            }
            else if (configurationType == ECfmApplicationContext.Service)
            {
                Version executingVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                String configurationPathRoot = Path.Combine(CfmPathEnvironment.ServiceConfigurationFilePath, "Locations");
                result = new CfmLocationsConfiguration(configurationPathRoot, ECfmApplicationContext.Service, executingVersion);
                ((CfmLocationsConfiguration)result).Load();
            }
            else
            {
                log.Error("Unknown configuration type passed as method parameter. Throwing.");
                throw new ArgumentException();
            }

            return result;
        }

        /// <summary>
        /// Makes the element the active archive share on localhost at base port + 1, for example
        /// 16002 for Viewer, with the caller's root path and read-only flag.
        /// </summary>
        public static void FillNetworkShareArchiveLocation(
            ECfmApplicationContext configurationType,
            ICfmLocationConfigurationElement destination,
            Boolean isReadonly,
            String rootPath,
            String clientDescription,
            String networkDescription)
        {
            destination.IsActive = true;

            FillNetworkShare(
                destination,
                isReadonly,
                true,
                DEFAULT_ARCHIVE_NAME,
                GetBasePort(configurationType) + OFFSET_ARCHIVER,
                rootPath,
                clientDescription,
                networkDescription);

            // These are written after FillNetworkShare because that call sets IsRemovable to true;
            // reversing the order would leave the archive removable.
            destination.IsArchiveDestination = true;
            destination.IsRemovable = false;
            destination.AllowStudiesOverride = false;
        }

        /// <summary>
        /// The port comes from the caller rather than from the base port, so nothing here depends
        /// on the application context.
        /// </summary>
        public static void FillServerArchiveLocation(
            ICfmLocationConfigurationElement destination,
            String address,
            Int32 port,
            String clientDescription)
        {
            destination.IsActive = true;

            FillServerLocation(
                destination,
                true,
                DEFAULT_ARCHIVE_NAME,
                address,
                port,
                clientDescription);

            // As with the share archive, these overrides must follow FillServerLocation, which
            // sets IsRemovable to true.
            destination.IsArchiveDestination = true;
            destination.IsRemovable = false;
            destination.AllowStudiesOverride = false;
        }

        /// <summary>
        /// Unlike the other fill methods, it leaves IsRemovable, IsHosted and IsReadonly untouched,
        /// so those keep whatever the element already held. The port is the base port + 2, for
        /// example 6003 for Bedside.
        /// </summary>
        public static void FillUSBLocation(
            ECfmApplicationContext configurationType,
            ICfmLocationConfigurationElement destination,
            Boolean isActive,
            String clientDescription,
            String networkDescription)
        {
            destination.IsActive = isActive;
            destination.Name = DEFAULT_USB_NAME;
            destination.Address = "localhost";
            destination.Port = GetBasePort(configurationType) + OFFSET_USB;
            destination.RootPath = "CfmShare";
            destination.Description = networkDescription;
            destination.ClientDescription = clientDescription;
            destination.LocationType = ECfmLocationType.USB;
            destination.AllowStudiesOverride = true;
            destination.IsArchiveDestination = false;
            destination.QuotaWarningThresholdMegabytes = USB_QUOTA_WARNING_MEGABYTES;
            destination.QuotaCautionThresholdMegabytes = USB_QUOTA_CAUTION_MEGABYTES;
        }

        /// <summary>
        /// Marks the element as a removable, non-hosted remote server and clears Description and
        /// RootPath. IsArchiveDestination, AllowStudiesOverride and the quotas keep their previous
        /// values.
        /// </summary>
        public static void FillServerLocation(
            ICfmLocationConfigurationElement destination,
            Boolean isActive,
            String name,
            String address,
            Int32 port,
            String clientDescription)
        {
            destination.IsActive = isActive;
            destination.IsRemovable = true;
            destination.IsHosted = false;
            destination.Name = name;
            destination.Address = address;
            destination.Port = port;
            destination.ClientDescription = clientDescription;
            destination.Description = String.Empty;
            destination.RootPath = String.Empty;
            destination.LocationType = ECfmLocationType.RemoteServer;
        }

        /// <summary>
        /// Sets up a hosted share on localhost. Hosting is what makes its port count in
        /// GetNextFreePort. The parameter order is isReadonly before isActive, and the network
        /// description goes to Description while the client description goes to ClientDescription.
        /// </summary>
        public static void FillNetworkShare(
            ICfmLocationConfigurationElement destination,
            Boolean isReadonly,
            Boolean isActive,
            String name,
            Int32 port,
            String rootPath,
            String clientDescription,
            String networkDescription)
        {
            destination.IsReadonly = isReadonly;
            destination.IsActive = isActive;
            destination.IsRemovable = true;
            destination.IsHosted = true;
            destination.Name = name;
            destination.Address = "localhost";
            destination.Port = port;
            destination.RootPath = rootPath;
            destination.ClientDescription = clientDescription;
            destination.Description = networkDescription;
            destination.LocationType = ECfmLocationType.NetworkShare;
            destination.QuotaWarningThresholdMegabytes = HD_QUOTA_WARNING_MEGABYTES;
            destination.QuotaCautionThresholdMegabytes = HD_QUOTA_CAUTION_MEGABYTES;
        }

        /// <summary>
        /// A fixed USB archive, not removable and hosted on localhost at base port + 1 under root
        /// "CfmArchive", with the USB quotas. Because it is hosted, its port also counts in
        /// GetNextFreePort.
        /// </summary>
        public static void FillUSBArchiveLocation(
            ECfmApplicationContext configurationType,
            ICfmLocationConfigurationElement destination,
            String clientDescription,
            String networkDescription)
        {
            destination.IsActive = true;
            destination.IsRemovable = false;
            destination.IsHosted = true;
            destination.Name = DEFAULT_ARCHIVE_NAME;
            destination.Address = "localhost";
            destination.Port = GetBasePort(configurationType) + OFFSET_ARCHIVER;
            destination.RootPath = "CfmArchive";
            destination.ClientDescription = clientDescription;
            destination.Description = networkDescription;
            destination.LocationType = ECfmLocationType.USB;
            destination.AllowStudiesOverride = false;
            destination.IsArchiveDestination = true;
            destination.QuotaWarningThresholdMegabytes = USB_QUOTA_WARNING_MEGABYTES;
            destination.QuotaCautionThresholdMegabytes = USB_QUOTA_CAUTION_MEGABYTES;
        }

        public static ICfmLocationConfigurationElement CreateServerLocation(
            ICfmLocationsConfiguration section)
        {
            // The name comes from GetNextUniqueName: with existing P1 and P3 for prefix P, the new
            // server is P4. The client description is formatted from the same prefix, the
            // placeholder host and port 6001, whatever the context.
            CfmLocationConfigurationElement result = new CfmLocationConfigurationElement();

            // File Locations insist on the port for Bedside.
            // Host name part of address, "???", must be replaced
            FillServerLocation(
                result,
                true,
                GetNextUniqueName(section, Resources.LocationConfigurationNameOfServer),
                "???",
                DEFAULTBASEPORT_BEDSIDE,
                String.Format(
                Resources.LocationConfigurationServerNameClientFormat,
                Resources.LocationConfigurationNameOfServer,
                "???",
                DEFAULTBASEPORT_BEDSIDE));
            
            // The element is only added to the in-memory section and nothing is saved here, so
            // persisting it is left to the caller, which also receives the element.
            section.Locations.Add(result);

            return result;
        }

        /// <summary>
        /// Builds an active, writable hosted share with an empty root path. Its port is one above
        /// the highest port among hosted locations: if hosted locations use 6002 and 6010, the new
        /// share gets 6011.
        /// </summary>
        public static ICfmLocationConfigurationElement CreateNetworkShareLocation(
            ICfmLocationsConfiguration section)
        {
            CfmLocationConfigurationElement result = new CfmLocationConfigurationElement();
            // Computed once and used three times: as the name, as the client description and
            // inside the formatted description together with the machine name.
            String nextUniqueName = GetNextUniqueName(section, Resources.LocationConfigurationNameOfShare);

            FillNetworkShare(
                result,
                false,
                true,
                nextUniqueName,
                GetNextFreePort(section),
                String.Empty,
                nextUniqueName,
                String.Format(
                Resources.LocationConfigurationShareDescriptionFormat,
                nextUniqueName,
                System.Environment.MachineName));

            section.Locations.Add(result);

            return result;
        }

        /// <summary>
        /// Public access to GetBasePort; an unknown context throws InvalidOperationException.
        /// </summary>
        public static Int32 GetBasePortForConfiguration(ECfmApplicationContext configurationType)
        {
            return GetBasePort(configurationType);
        }

        #endregion

        /// <summary>
        /// Opens the per-user roaming-and-local exe configuration and writes a default
        /// "CfmLocations" section when none exists. An existing section whose SchemaVersion is
        /// unparsable or differs from 1.1 is removed and replaced with a fresh default, which
        /// discards every location added to it. A 1.1 section is kept as it is, whatever context
        /// created it.
        /// </summary>
        internal static void CreateDefaultLocationsConfigurationIfRequired(ECfmApplicationContext configurationType)
        {
            System.Configuration.Configuration cfmConfiguration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);

            CfmLocationConfigurationSection existingSection = cfmConfiguration.Sections["CfmLocations"] as CfmLocationConfigurationSection;
            // NaN stays only until parsing succeeds; every failure path returns before the
            // comparison.
            Double existingSchemaVersion = Double.NaN;

            if (existingSection == null)
            {
                log.Info("Locations configuration isn't present in system configuration set. Creating default configuration.");
                DoCreatedefaultConfiguration(cfmConfiguration, configurationType);
                return;
            }

            try
            {
                // Parsed with the invariant culture so a "." decimal separator works under any
                // system locale; a null or non-numeric value throws and lands in the catch.
                existingSchemaVersion = Double.Parse(existingSection.SchemaVersion, CultureInfo.InvariantCulture);
            }
            catch
            {
                log.Error("Couldn't parse locations configuration schema number. Recreating default configuration.");
                DoReCreatedefaultConfiguration(cfmConfiguration, configurationType);
                return;
            }

            // Both sides are parsed doubles, so "1.10" also matches, while "1.2" or "2" triggers
            // recreation.
            if (existingSchemaVersion != Double.Parse("1.1", CultureInfo.InvariantCulture))
            {
                log.Error("Locations configuration schema mismatch. Schema required {0}, present {1}. Recreating default configuration.", "1.1", existingSchemaVersion);
                DoReCreatedefaultConfiguration(cfmConfiguration, configurationType);
                return;
            }
        }

        /// <summary>
        /// Only hosted locations count, and the result starts at 0, so with no hosted location the
        /// port is 1. With hosted ports 6002 and 6005 it returns 6006; gaps below the maximum are
        /// never reused.
        /// </summary>
        private static Int32 GetNextFreePort(ICfmLocationsConfiguration section)
        {
            Int32 result = 0;

            foreach (ICfmLocationConfigurationElement location in section.Locations)
            {
                if (!location.IsHosted)
                {
                    continue;
                }

                if (location.Port > result)
                {
                    result = location.Port;
                }
            }

            result++;

            return result;
        }

        /// <summary>
        /// The removal is saved before DoCreatedefaultConfiguration adds and saves the new section,
        /// so the old section is dropped from the file first.
        /// </summary>
        private static void DoReCreatedefaultConfiguration(System.Configuration.Configuration configuration, ECfmApplicationContext configurationType)
        {
            configuration.Sections.Remove("CfmLocations");

            configuration.Save(ConfigurationSaveMode.Full, true);

            DoCreatedefaultConfiguration(configuration, configurationType);
        }

        /// <summary>
        /// Stored under "CfmLocations", the same key that the check and
        /// InstantiateLocationsConfiguration read; ConfigurationSaveMode.Full with forceSaveAll
        /// writes every setting, not only the changed ones.
        /// </summary>
        private static void DoCreatedefaultConfiguration(
            System.Configuration.Configuration configuration,
            ECfmApplicationContext configurationType)
        {
            CfmLocationConfigurationSection newSection = CreateLocationsConfigurationSection(configurationType);

            configuration.Sections.Add("CfmLocations", newSection);

            configuration.Save(ConfigurationSaveMode.Full, true);
        }

        /// <summary>
        /// Collects the numbers after the prefix in names that start with it; tails that are not an
        /// Int32, such as the bare prefix or "P-a", are skipped by the empty catch. The result is
        /// prefix plus the highest number plus one, or prefix plus 1 when none parse, so P1 and P5
        /// give P6.
        /// </summary>
        private static String GetNextUniqueName(ICfmLocationsConfiguration section, String prefix)
        {
            String resultFormat = "{0}{1}";
            String result = String.Format(resultFormat, prefix, 1);
            List<Int32> existingNumbers = new List<Int32>();

            foreach (CfmLocationConfigurationElement element in section.Locations)
            {
                if (element.Name.StartsWith(prefix))
                {
                    try
                    {
                        String tailPart = element.Name.Substring(prefix.Length);
                        Int32 tailNumber = Int32.Parse(tailPart);

                        existingNumbers.Add(tailNumber);
                    }
                    catch
                    { }
                }
            }

            if (existingNumbers.Count > 0)
            {
                // Sorting and taking the last item gives the maximum: numbers 3, 1 and 7 make the
                // next name end in 8.
                existingNumbers.Sort();

                Int32 nextFreeNumber = existingNumbers[existingNumbers.Count - 1] + 1;

                result = String.Format(resultFormat, prefix, nextFreeNumber);
            }
            
            return result;
        }

        /// <summary>
        /// The section always holds the default location first. Bedside adds a USB archive (Viewer
        /// only when CREATE_ARCHIVE_FOR_VIEWER is set), and both add a USB location; Service gets
        /// only the default location.
        /// </summary>
        private static CfmLocationConfigurationSection CreateLocationsConfigurationSection(ECfmApplicationContext configurationType)
        {
            CfmLocationConfigurationElement defaultLocation = new CfmLocationConfigurationElement();

            // An unknown context already throws InvalidOperationException here, before the switch
            // below.
            FillDefaultLocation(configurationType, defaultLocation);

            CfmLocationConfigurationElement archiveLocation = null;
            CfmLocationConfigurationElement usbLocation = null;

            switch (configurationType)
            {
                case ECfmApplicationContext.Bedside:
                case ECfmApplicationContext.Viewer:

                    if (configurationType == ECfmApplicationContext.Bedside || CREATE_ARCHIVE_FOR_VIEWER)
                    {
                        archiveLocation = new CfmLocationConfigurationElement();

                        FillUSBArchiveLocation(
                            configurationType,
                            archiveLocation,
                            String.Format(Resources.LocationConfigurationArchiveDescriptionFormat, System.Environment.MachineName),
                            Resources.LocationConfigurationNameOfArchive);
                    }

                    usbLocation = new CfmLocationConfigurationElement();
                    
                    FillUSBLocation(
                        configurationType, 
                        usbLocation, 
                        true, 
                        String.Format(Resources.LocationConfigurationUSBDescriptionFormat, System.Environment.MachineName), 
                        Resources.LocationConfigurationUSBNameClient);

                    break;
                case ECfmApplicationContext.Service:
                    break;
                default:
                    log.Error("Wrong function parameter passed");
                    throw new InvalidOperationException();
            }

            CfmLocationConfigurationSection result = new CfmLocationConfigurationSection();

            // Lets the section be defined down to the local-user level, which allows it to be
            // stored in the per-user configuration these methods open.
            result.SectionInformation.AllowExeDefinition = ConfigurationAllowExeDefinition.MachineToLocalUser;
            // The order is default, archive, then USB, matching the port offsets 0, 1 and 2.
            result.Locations.Add(defaultLocation);

            if (archiveLocation != null)
            {
                result.Locations.Add(archiveLocation);
            }

            if (usbLocation != null)
            {
                result.Locations.Add(usbLocation);
            }

            return result;
        }

        /// <summary>
        /// Returns one of the three base ports; any other context is logged and throws
        /// InvalidOperationException.
        /// </summary>
        private static Int32 GetBasePort(ECfmApplicationContext configurationType)
        {
            Int32 result = -1;

            switch (configurationType)
            {
                case ECfmApplicationContext.Bedside:
                    result = DEFAULTBASEPORT_BEDSIDE;
                    break;
                case ECfmApplicationContext.Viewer:
                    result = DEFAULTBASEPORT_VIEWER;
                    break;
                case ECfmApplicationContext.Service:
                    result = DEFAULTBASEPORT_SERVICE;
                    break;
                default:
                    log.Error("Wrong function parameter passed");
                    throw new InvalidOperationException();
            }

            return result;
        }

        /// <summary>
        /// Points the default location at a per-context folder under the common application data
        /// folder, creating it when absent, and uses the base port with no offset. Only Bedside
        /// names a logical headbox implementation, and only Service makes the default location the
        /// archive destination.
        /// </summary>
        internal static void FillDefaultLocation(ECfmApplicationContext configurationType, ICfmLocationConfigurationElement destination)
        {
            String diskRootPath;
            String defLogicalHeadboxImplementation;

            switch (configurationType)
            {
                case ECfmApplicationContext.Bedside:
                    diskRootPath = Path.Combine(CfmPathEnvironment.CommonApplicationDataLocationFolder, "Bedside");
                    defLogicalHeadboxImplementation = "CfmLogicalHeadboxHWCfm30.dll";
                    break;
                case ECfmApplicationContext.Viewer:
                    diskRootPath = Path.Combine(CfmPathEnvironment.CommonApplicationDataLocationFolder, "Viewer");
                    defLogicalHeadboxImplementation = String.Empty;
                    break;
                case ECfmApplicationContext.Service:
                    diskRootPath = Path.Combine(CfmPathEnvironment.CommonApplicationDataLocationFolder, "Service");
                    defLogicalHeadboxImplementation = String.Empty;
                    break;
                default:
                    log.Error("Wrong function parameter passed");
                    throw new InvalidOperationException();
            }

            // Directory.CreateDirectory also creates missing parent folders; access or path errors
            // propagate to the caller.
            if (!Directory.Exists(diskRootPath))
            {
                Directory.CreateDirectory(diskRootPath);
            }

            destination.IsActive = true;
            destination.Name = DEFAULT_DEFAULT_NAME;
            destination.Port = GetBasePort(configurationType);
            destination.RootPath = diskRootPath;
            destination.Description = String.Format(Resources.LocationConfigurationDefaultDescriptionFormat, System.Environment.MachineName);
            destination.ClientDescription = Resources.LocationConfigurationDefaultNameOfDefault;
            destination.LocationType = ECfmLocationType.LocalHardDrive;
            destination.AllowStudiesOverride = false;
            destination.IsArchiveDestination = (configurationType == ECfmApplicationContext.Service);
            destination.LogicalHeadboxImplementation = defLogicalHeadboxImplementation;
            destination.QuotaWarningThresholdMegabytes = HD_QUOTA_WARNING_MEGABYTES;
            destination.QuotaCautionThresholdMegabytes = HD_QUOTA_CAUTION_MEGABYTES;
        }
    }
}
