/*
 * Maps the location list in the application configuration onto typed objects: a section holding a
 * schema version and a collection of location elements, and an element type holding one location's
 * attributes. Both classes build a static set of ConfigurationProperty descriptors once per type,
 * hand it to the configuration system through the Properties override, and route every getter and
 * setter through the base indexer with those descriptors, so an unset value comes back as its
 * descriptor's default. The section can copy its current location list into the per-user
 * configuration of the running executable and save it there. When loaded, elements also accept one
 * alternate attribute name for the archive flag.
 */
using CfmShared.LocationConfiguration;
using CfmShared.SharedSettings;
using NLog;
using System.Configuration;

namespace CfmShared.SharedSettings
{
    /// <summary>
    /// Configuration section holding the schema version and the list of recording locations. Its
    /// property set is built once in the static constructor and returned from Properties, so those
    /// definitions are what the configuration system reads and writes.
    /// </summary>
    class CfmLocationConfigurationSection : ConfigurationSection, ICfmLocationsConfiguration
    {
        /// <summary>
        /// Default value of schemaVersion in the static constructor.
        /// </summary>
        public const string CURRENT_SCHEMA_VERSION = "1.1";

        static Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Descriptors are static, so every section instance uses the same objects as keys into its
        /// own stored values, while the values themselves stay per instance.
        /// </summary>
        private static ConfigurationProperty _schemaVersion;
        private static ConfigurationProperty _locations;

        static private ConfigurationPropertyCollection properties;

        static CfmLocationConfigurationSection()
        {
            // Built without options, so this descriptor does not make the attribute required, and
            // a file without schemaVersion reads as CURRENT_SCHEMA_VERSION.
            _schemaVersion = new ConfigurationProperty("schemaVersion", typeof(string), CURRENT_SCHEMA_VERSION);
            // The collection type given here is the type the configuration system builds when it
            // reads the locations child element.
            _locations = new ConfigurationProperty("locations", typeof(CfmLocationConfigurationElementCollection), null);
            
            properties = new ConfigurationPropertyCollection();
            properties.Add(_schemaVersion);
            properties.Add(_locations);
        }

        [ConfigurationProperty("schemaVersion", IsRequired = true)]
        internal string SchemaVersion
        {
            get
            {
                // Read-only from code. Only the configuration file sets it.
                return ((string)(base[_schemaVersion]));
            }
        }

        /// <summary>
        /// Concrete-typed view of the location list. Save uses its setter to pass the list from
        /// this instance to the section loaded from the per-user configuration.
        /// </summary>
        [ConfigurationProperty("locations", IsRequired = true)]
        internal CfmLocationConfigurationElementCollection LocationsImplementation
        {
            get
            {
                return ((CfmLocationConfigurationElementCollection)(base[_locations]));
            }
            set
            {
                // Replaces the stored reference for this instance only. Nothing reaches disk until
                // a Configuration that holds the section is saved.
                base[_locations] = value;
            }
        }

        /// <summary>
        /// Writes the location list into the running executable's per-user configuration (roaming
        /// and local levels), not the shared executable config. The target section is looked up by
        /// the name "CfmLocations".
        /// </summary>
        public void Save()
        {
            // The Configuration returned merges the executable file with the roaming and local
            // user files, so the section read from it reflects all of those levels.
            Configuration cfg = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
            // If no section named CfmLocations of this class is registered, the as-cast yields
            // null and the assignment below throws NullReferenceException before anything is
            // saved.
            CfmLocationConfigurationSection section = cfg.Sections["CfmLocations"] as CfmLocationConfigurationSection;
            // The list is copied across because the Configuration opened here holds its own
            // section instance, separate from this one.
            section.LocationsImplementation = this.LocationsImplementation;
            // Full mode writes every property, including those still at their defaults.
            cfg.Save(ConfigurationSaveMode.Full);
        }

        #region ICfmLocationsConfiguration Members

        /// <summary>
        /// Same stored value as LocationsImplementation, exposed through the interface type.
        /// </summary>
        public ICfmLocationConfigurationElements Locations
        {
            get
            {
                // Edits made through the interface therefore change the same list that Save copies
                // and writes.
                return ((CfmLocationConfigurationElementCollection)(base[_locations]));
            }
            set
            {
                // Stored under the same descriptor as LocationsImplementation, so a later read
                // through either property returns this value.
                base[_locations] = value;
            }
        }

        #endregion

        protected override ConfigurationPropertyCollection Properties
        {
            get
            {
                // Returning the static collection makes these definitions, not the attributes on
                // the properties, the ones the configuration system uses.
                return properties;
            }
        }
    }

    /// <summary>
    /// Represents a single CfmLocation configuration
    /// </summary>
    class CfmLocationConfigurationElement : ConfigurationElement, ICfmLocationConfigurationElement
    {
        public const string USB_PREFIX = "{usb}";
        public const string COMMON_APPLICATION_DATA_PREFIX = "{appdatalocations}";

        /// <summary>
        /// One descriptor per attribute, shared by all elements, and each element keeps its own
        /// values keyed by these objects.
        /// </summary>
        static private ConfigurationProperty _isReadonly;
        static private ConfigurationProperty _isActive;
        static private ConfigurationProperty _isRemovable;
        static private ConfigurationProperty _isHosted;
        static private ConfigurationProperty _name;
        static private ConfigurationProperty _address;
        static private ConfigurationProperty _port;
        static private ConfigurationProperty _rootPath;
        static private ConfigurationProperty _description;
        static private ConfigurationProperty _clientDescription;
        static private ConfigurationProperty _exposeMex;


        static private ConfigurationProperty _isArchiveDestination;
        static private ConfigurationProperty _locationType;
        static private ConfigurationProperty _allowStudiesOverride;
        static private ConfigurationProperty _quotaCautionThresholdMegabytes;
        static private ConfigurationProperty _quotaWarningThresholdMegabytes;
        static private ConfigurationProperty _logicalHeadboxImplementation;
        static private ConfigurationPropertyCollection properties;

        /// <summary>
        /// These defaults apply when an attribute is missing from the file. A location is active,
        /// hosted, not read-only and not removable, with address "localhost" and port 8001. Its
        /// type is local hard drive, with a caution threshold of 4096 MB and a warning threshold of
        /// 1024 MB. Built once per type and shared by all elements.
        /// </summary>
        static CfmLocationConfigurationElement()
        {
            _isReadonly = new ConfigurationProperty("isReadonly", typeof(bool), false);
            _isActive = new ConfigurationProperty("isActive", typeof(bool), true);
            _isRemovable = new ConfigurationProperty("isRemovable", typeof(bool), false);
            _isHosted = new ConfigurationProperty("isHosted", typeof(bool), true);
            _name = new ConfigurationProperty("name", typeof(string), string.Empty);
            _address = new ConfigurationProperty("address", typeof(string), "localhost");
            _port = new ConfigurationProperty("port", typeof(int), 8001);
            _rootPath = new ConfigurationProperty("rootPath", typeof(string), string.Empty);
            _description = new ConfigurationProperty("description", typeof(string), string.Empty);
            _clientDescription = new ConfigurationProperty("clientDescription", typeof(string), string.Empty);
            _exposeMex = new ConfigurationProperty("exposeMex", typeof(bool), false);

            // Also set by the archiveDestination path in OnDeserializeUnrecognizedAttribute. A
            // save writes the value back under the name isArchiveDestination only.
            _isArchiveDestination = new ConfigurationProperty("isArchiveDestination", typeof(bool), false);
            // The file holds the text form of the value, which the configuration system converts
            // to ECfmLocationType when read.
            _locationType = new ConfigurationProperty("locationType", typeof(ECfmLocationType), ECfmLocationType.LocalHardDrive );
            _allowStudiesOverride = new ConfigurationProperty("allowStudiesOverride", typeof(bool), false);
            _quotaCautionThresholdMegabytes = new ConfigurationProperty("quotaCautionThresholdMegabytes", typeof(int), 4096);
            _quotaWarningThresholdMegabytes = new ConfigurationProperty("quotaWarningThresholdMegabytes", typeof(int), 1024);
            _logicalHeadboxImplementation = new ConfigurationProperty("logicalHeadboxImplementation", typeof(string), string.Empty);

            // While a file is loaded, each attribute is matched by name against this collection.
            // Any name not listed here is passed to OnDeserializeUnrecognizedAttribute.
            properties = new ConfigurationPropertyCollection();
            properties.Add(_isReadonly);
            properties.Add(_isActive);
            properties.Add(_isRemovable);
            properties.Add(_isHosted);
            properties.Add(_name);
            properties.Add(_address);
            properties.Add(_port);
            properties.Add(_rootPath);
            properties.Add(_description);
            properties.Add(_clientDescription);
            properties.Add(_exposeMex);

            properties.Add(_isArchiveDestination);
            properties.Add(_locationType);
            properties.Add(_allowStudiesOverride);
            properties.Add(_quotaCautionThresholdMegabytes);
            properties.Add(_quotaWarningThresholdMegabytes);
            properties.Add(_logicalHeadboxImplementation);
        }

        /// <summary>
        /// Every property below follows one pattern: it reads and writes the base indexer with its
        /// static descriptor, so a value set neither in the file nor in code returns that
        /// descriptor's default, such as true for IsActive or 8001 for Port.
        /// </summary>
        [ConfigurationProperty("isReadonly", IsRequired = false)]
        public bool IsReadonly
        {
            get
            {
                return ((bool)(base[_isReadonly]));
            }
            set
            {
                base[_isReadonly] = value;
            }
        }

        [ConfigurationProperty("isActive", IsRequired = false)]
        public bool IsActive
        {
            get
            {
                return ((bool)(base[_isActive]));
            }
            set
            {
                base[_isActive] = value;
            }
        }

        [ConfigurationProperty("isRemovable", IsRequired = false)]
        public bool IsRemovable
        {
            get
            {
                return ((bool)(base[_isRemovable]));
            }
            set
            {
                base[_isRemovable] = value;
            }
        }

        [ConfigurationProperty("isHosted", IsRequired = false)]
        public bool IsHosted
        {
            get
            {
                return ((bool)(base[_isHosted]));
            }
            set
            {
                base[_isHosted] = value;
            }
        }

        [ConfigurationProperty("name", IsRequired = false)]
        public string Name
        {
            get
            {
                return ((string)(base[_name]));
            }
            set
            {
                base[_name] = value;
            }
        }

        [ConfigurationProperty("address", IsRequired = false)]
        public string Address
        {
            get
            {
                return ((string)(base[_address]));
            }
            set
            {
                base[_address] = value;
            }
        }

        [ConfigurationProperty("port", IsRequired = false)]
        public int Port
        {
            get
            {
                // The file's text is converted to int when loaded, so a non-numeric port makes
                // loading the section fail rather than falling back to 8001.
                return ((int)(base[_port]));
            }
            set
            {
                base[_port] = value;
            }
        }

        [ConfigurationProperty("rootPath", IsRequired = false)]
        public string RootPath
        {
            get
            {
                return ((string)(base[_rootPath]));
            }
            set
            {
                base[_rootPath] = value;
            }
        }

        [ConfigurationProperty("description", IsRequired = false)]
        public string Description
        {
            get
            {
                return ((string)(base[_description]));
            }
            set
            {
                base[_description] = value;
            }
        }

        [ConfigurationProperty("clientDescription", IsRequired = false)]
        public string ClientDescription
        {
            get
            {
                return ((string)(base[_clientDescription]));
            }
            set
            {
                base[_clientDescription] = value;
            }
        }

        [ConfigurationProperty("exposeMex", IsRequired = false)]
        public bool ExposeMex
        {
            get
            {
                return ((bool)(base[_exposeMex]));
            }
            set
            {
                base[_exposeMex] = value;
            }
        }

        [ConfigurationProperty("isArchiveDestination", IsRequired = false)]
        public bool IsArchiveDestination
        {
            get
            {
                return ((bool)(base[_isArchiveDestination]));
            }
            set
            {
                base[_isArchiveDestination] = value;
            }
        }

        [ConfigurationProperty("locationType", IsRequired = false)]
        public ECfmLocationType LocationType
        {
            get
            {
                // Unboxes the stored value. With no locationType attribute in the file, this
                // returns LocalHardDrive.
                return ((ECfmLocationType)(base[_locationType]));
                
            }
            set
            {
                base[_locationType] = value;
            }
        }

        [ConfigurationProperty("allowStudiesOverride", IsRequired = false)]
        public bool AllowStudiesOverride
        {
            get
            {
                return ((bool)(base[_allowStudiesOverride]));
            }
            set
            {
                base[_allowStudiesOverride] = value;
            }
        }

        [ConfigurationProperty("quotaCautionThresholdMegabytes", IsRequired = false)]
        public int QuotaCautionThresholdMegabytes
        {
            get
            {
                return ((int)(base[_quotaCautionThresholdMegabytes]));
            }
            set
            {
                base[_quotaCautionThresholdMegabytes] = value;
            }
        }

        [ConfigurationProperty("quotaWarningThresholdMegabytes", IsRequired = false)]
        public int QuotaWarningThresholdMegabytes
        {
            get
            {
                return ((int)(base[_quotaWarningThresholdMegabytes]));
            }
            set
            {
                base[_quotaWarningThresholdMegabytes] = value;
            }
        }

        [ConfigurationProperty("logicalHeadboxImplementation", IsRequired = false)]
        public string LogicalHeadboxImplementation
        {
            get
            {
                return ((string)(base[_logicalHeadboxImplementation]));
            }
            set
            {
                base[_logicalHeadboxImplementation] = value;
            }
        }

        protected override ConfigurationPropertyCollection Properties
        {
            get
            {
                // Same role as in the section class: this static collection defines the element's
                // attributes and defaults.
                return properties;
            }
        }

        /// <summary>
        /// Files saved before the flag was registered under its declared name hold it as
        /// archiveDestination; they are still read.
        /// </summary>
        protected override bool OnDeserializeUnrecognizedAttribute(string name, string value)
        {
            // Any other unknown name goes to the base handler, which does not accept it, so the
            // configuration system reports the attribute as unrecognized.
            if (name != "archiveDestination")
            {
                return base.OnDeserializeUnrecognizedAttribute(name, value);
            }
            // bool.Parse accepts true or false in any letter case, with surrounding white space,
            // and throws FormatException on other text. If both spellings appear on one element,
            // the one processed last sets the value.
            IsArchiveDestination = bool.Parse(value);
            // Returning true tells the configuration system that this attribute was consumed, so
            // no unrecognized-attribute error is raised for it.
            return true;
        }
    }
}
