using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Xml;

using CfmShared.Environment;

using NLog;

namespace CfmShared.LocationConfiguration
{
    //--------------------------------------------------------------------------------------------------------
    /// <summary>
    /// Needs additional machine configuration for non-admins to be able to save the configuration files
    /// under the special-case folders there.
    /// </summary>
    //--------------------------------------------------------------------------------------------------------
    internal class CfmLocationsConfiguration : ICfmLocationsConfiguration
    {
        //--------------------------------------------------------------------------------------------------------
        /// <summary> Performs a version upgrade over an xml configuration document</summary>
        //--------------------------------------------------------------------------------------------------------
        delegate XmlDocument Upgrader( XmlDocument previousVersion );

        //--------------------------------------------------------------------------------------------------------
        /// <summary> Defines an upgrade step from a certain version</summary>
        //--------------------------------------------------------------------------------------------------------
        struct UpdgradeStep
        {
            //--------------------------------------------------------------------------------------------------------
            /// <summary> The version upgraded to</summary>
            //--------------------------------------------------------------------------------------------------------
            public string _upgradeTo;

            //--------------------------------------------------------------------------------------------------------
            /// <summary> The upgrade to perform (null when only the schema version changes)</summary>
            //--------------------------------------------------------------------------------------------------------
            public Upgrader _upgrader;
        }

        //--------------------------------------------------------------------------------------------------------
        /// <summary> Logging support</summary>
        //--------------------------------------------------------------------------------------------------------
        private static Logger _log = LogManager.GetCurrentClassLogger();

        //--------------------------------------------------------------------------------------------------------
        /// <summary> The path to the configuration files' folder modality subfolder</summary>
        //--------------------------------------------------------------------------------------------------------
        private readonly string configurationPathRoot;

        //--------------------------------------------------------------------------------------------------------
        /// <summary> The modality context (context determines the configuration file to load)</summary>
        //--------------------------------------------------------------------------------------------------------
        private readonly ECfmApplicationContext context;

        //--------------------------------------------------------------------------------------------------------
        /// <summary> The current software version (determines the configuration file to load)</summary>
        //--------------------------------------------------------------------------------------------------------
        private readonly System.Version currentVersion;

        //--------------------------------------------------------------------------------------------------------
        /// <summary> Needed upgrades for configuration files</summary>
        //--------------------------------------------------------------------------------------------------------
        private static List<UpdgradeStep> upgradeSteps = new List<UpdgradeStep>
        {
            new UpdgradeStep { _upgradeTo = "3.1.1", _upgrader = null },
            new UpdgradeStep { _upgradeTo = "3.1.2", _upgrader = null },
            new UpdgradeStep { _upgradeTo = "3.1.3", _upgrader = null }
        };

        //--------------------------------------------------------------------------------------------------------
        /// <summary>Initializes a new instance of the <see cref="T:CfmLocationsConfiguration" /> class.</summary>
        /// <param name="configurationPathRoot">The configuration path root.</param>
        /// <param name="context">The context.</param>
        /// <param name="currentVersion">The current version.</param>
        //--------------------------------------------------------------------------------------------------------
        public CfmLocationsConfiguration( string configurationPathRoot, ECfmApplicationContext context, Version currentVersion )
        {
            this.configurationPathRoot = configurationPathRoot;
            this.context               = context;
            this.currentVersion        = currentVersion;

            // Locations starts as an empty concrete collection, because the load and upgrade paths
            // cast it to CfmLocationConfigurationElements and fill it in place.
            Locations = new CfmLocationConfigurationElements();
        }

        //--------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Loads from current version configuration, if fails upgrades an older version to the current xml format.
        /// Writes for the first time a default configuration file if non exists anywhere.
        /// </summary>
        //--------------------------------------------------------------------------------------------------------
        [ ExcludeFromCodeCoverage( Justification = "Unable to unit test, depends on OS special folders" ) ]
        public void Load( )
        {
            // The order matters: a current-version file always wins, an older file is upgraded
            // only when none exists, and a default is written only when neither works.
            bool ok = LoadFromCurrentVersionConfiguration( );

            if ( !ok )
            {
                ok = UpgradeFromPreviousVersionConfiguration( );
            }

            if ( !ok )
            {
                ok = CreateDefaultVersionConfiguration( );
            }

            // Each step reports failure by returning false; this throw is the one place where
            // failure escapes Load.
            if ( !ok )
            {
                throw new InvalidOperationException( "Couldn't load/upgrade/create location configuration file" );
            }
        }

        //--------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Searches and uses a configuration file with the same version >= then the current application version.
        /// </summary>
        /// <returns>
        /// true, if loads successfully to the current Locations member
        /// false, if couldn't find/load a valid configuration for the current version
        /// </returns>
        //--------------------------------------------------------------------------------------------------------
        [ExcludeFromCodeCoverage(Justification = "Unable to unit test, depends on OS special folders")]
        private bool LoadFromCurrentVersionConfiguration()
        {
            bool ok = true;

            string abbreviatedVersion = AbbreviateVersion(currentVersion);
            string versionConfigurationFilePath = CreateVersionConfigurationFilePath(configurationPathRoot, context, abbreviatedVersion);
            // An empty path means combining the parts failed, and that failure has already been
            // logged; it counts as "not found" so the upgrade path gets a chance.
            if (String.IsNullOrEmpty(versionConfigurationFilePath))
            {
                ok = false;
            }
            else
            {
                if (!File.Exists(versionConfigurationFilePath))
                {
                    ok = false;
                }
                else
                {
                    // A file that exists but whose schemaVersion differs from the folder version
                    // is rejected, so it falls through to the upgrade step and is not loaded as
                    // is.
                    XmlDocument versionConfigurationXML = LoadAndCheckDocumentVersion(versionConfigurationFilePath, abbreviatedVersion);
                    if (versionConfigurationXML != null)
                    {
                        // FromXml decides whether the content itself is valid; a false result here
                        // also sends Load on to the upgrade step.
                        ok = ((CfmLocationConfigurationElements)Locations).FromXml(versionConfigurationXML);
                    }
                    else
                    {
                        ok = false;
                    }
                }
            }
            return ok;
        }

        //--------------------------------------------------------------------------------------------------------
        /// <summary>Tries to load the configuration document and checks if its version matches that embedded in
        /// the document.</summary>
        /// <param name="versionConfigurationFilePath">The file to try to load.</param>
        /// <param name="abbreviatedVersion">A string with the version (loaded document's version will be checked
        /// for match).</param>
        /// <returns>
        /// null, if couldn't load file
        /// null, if version embedded in xml doesn't equal abbreviatedVersion
        /// Loaded xml document (if conditions above don't happen).
        ///</returns>
        //--------------------------------------------------------------------------------------------------------
        [ExcludeFromCodeCoverage(Justification = "Unable to unit test, depends on OS special folders")]
        private static XmlDocument LoadAndCheckDocumentVersion(string versionConfigurationFilePath, string abbreviatedVersion)
        {
            XmlDocument versionConfigurationXML = new XmlDocument();
            // With no resolver, external DTDs and entities in the file are never fetched while
            // loading.
            versionConfigurationXML.XmlResolver = null;
            try
            {
                versionConfigurationXML.Load(versionConfigurationFilePath);
            }
            catch (System.Exception x)
            {
                _log.ErrorException(String.Format("Couldn't load configuration file {0}", versionConfigurationFilePath), x);
                return null;
            }

            String versionFromConfigurationFileVersionInformation = String.Empty;
            try
            {
                // A missing root element or attribute shows up here as a null reference; it is
                // caught and returned as null, never thrown.
                XmlNode locationsConfiguration = versionConfigurationXML.SelectSingleNode("LocationsConfiguration");
                XmlAttribute schemaVersionAttribute = locationsConfiguration.Attributes["schemaVersion"];
                versionFromConfigurationFileVersionInformation = schemaVersionAttribute.Value;
            }
            catch (System.Exception x)
            {
                _log.ErrorException( String.Format("Couldn't access version information attribute in {0}", versionConfigurationFilePath), x );
                return null;
            }

            return (String.Compare( abbreviatedVersion, versionFromConfigurationFileVersionInformation ) == 0) ?
                versionConfigurationXML : null;
        }

        //--------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Loads the previous version configuration and upgrades it to the current xml schema.
        /// </summary>
        /// <returns>
        /// true, if loads successfully to the current Locations member
        /// false, if couldn't find/load a valid configuration for the current version
        /// </returns>
        //--------------------------------------------------------------------------------------------------------
        [ExcludeFromCodeCoverage(Justification = "Unable to unit test, depends on OS special folders")]
        private bool UpgradeFromPreviousVersionConfiguration()
        {
            // Every exception in the upgrade chain, including the ArgumentException from
            // PerformVersionUpgrade, is logged and turned into false, so Load moves on to creating
            // a default.
            bool ok = false;
            try
            {
                XmlDocument previousConfigurationFileVersionXML = GetPreviousConfigurationFileVersion(configurationPathRoot, context, currentVersion);
                if (previousConfigurationFileVersionXML != null)
                {
                    XmlDocument upgradedConfigurationFileVersionXML = PerformVersionUpgrade(previousConfigurationFileVersionXML, currentVersion);
                    if (upgradedConfigurationFileVersionXML != null)
                    {
                        ok = ((CfmLocationConfigurationElements)Locations).FromXml(upgradedConfigurationFileVersionXML);

                        if (ok)
                        {
                            // The upgraded content is saved right away under the current version
                            // folder, so the next Load finds it directly and does not upgrade
                            // again.
                            Save();
                        }
                    }
                }
            }
            catch (Exception x)
            {
                _log.ErrorException("Couldn't upgrade from previous configuration", x);
            }

            return ok;
        }

        //--------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Iterates upgrade steps from the configuration for a version up to the currentVersion.
        /// Full upgrade steps are in upgradeSteps list.
        /// </summary>
        /// <param name="previousConfigurationFileVersionXml">The xml document for the version to upgrade.</param>
        /// <param name="currentVersion">The current software version.</param>
        /// <returns>A new xml document with its schema updated to the software version.</returns>
        //--------------------------------------------------------------------------------------------------------
        private static XmlDocument PerformVersionUpgrade(XmlDocument previousConfigurationFileVersionXml, Version currentVersion)
        {
            string currentAbbreviatedVersion = AbbreviateVersion(currentVersion);
            // This reads the schemaVersion that LoadAndCheckDocumentVersion has already confirmed,
            // so here it is known to be present.
            string previousAbbreviatedVersion = previousConfigurationFileVersionXml.SelectSingleNode("LocationsConfiguration").Attributes["schemaVersion"].Value;
            // The step whose target equals the old version is applied again; that only rewrites
            // the attribute to the same value. An old version not in the list starts from the
            // first step.
            int startUpgradeStepToRun = upgradeSteps.FindIndex(toFind => toFind._upgradeTo.CompareTo(previousAbbreviatedVersion) == 0);
            startUpgradeStepToRun = (startUpgradeStepToRun == -1) ? 0 : startUpgradeStepToRun;
            // The current version must be one of the listed upgrade targets. With the list as it
            // stands, only 3.1.1, 3.1.2 and 3.1.3 can upgrade, and any other version throws.
            int endUpgradeStepToRun = upgradeSteps.FindIndex(toFind => toFind._upgradeTo.CompareTo(currentAbbreviatedVersion) == 0);

            if (endUpgradeStepToRun == -1)
            {
                throw new ArgumentException(String.Format("Invalid current version number {0} passed for upgrade", currentAbbreviatedVersion));
            }

            // The end index is inclusive, so the step that produces the current version always
            // runs. Example: going from 3.1.1 to 3.1.3 runs indices 0, 1 and 2.
            for(int i = startUpgradeStepToRun; i <= endUpgradeStepToRun; ++i )
            {
                if(upgradeSteps[i]._upgrader == null)
                {
                    // A step with no upgrader only changes the schema version; the document is
                    // changed in place.
                    previousConfigurationFileVersionXml.SelectSingleNode("LocationsConfiguration").Attributes["schemaVersion"].Value = upgradeSteps[i]._upgradeTo;
                }
                else
                {
                    // An upgrader may return a new document, and later steps continue from
                    // whatever it returns.
                    previousConfigurationFileVersionXml = upgradeSteps[i]._upgrader(previousConfigurationFileVersionXml);
                }
            }

            return previousConfigurationFileVersionXml;
        }

        //--------------------------------------------------------------------------------------------------------
        /// <summary> Gets the previous configuration file version from disk. </summary>
        /// <param name="configurationPathRoot">The configuration path root.</param>
        /// <param name="context">The context.</param>
        /// <param name="currentVersion">The current version.</param>
        /// <returns>An xml document for the previous version or null if fails</returns>
        //--------------------------------------------------------------------------------------------------------
        [ ExcludeFromCodeCoverage( Justification = "Unable to unit test, depends on OS special folders" ) ]
        private static XmlDocument GetPreviousConfigurationFileVersion
        ( string configurationPathRoot,
          ECfmApplicationContext context,
          Version currentVersion )
        {
            XmlDocument previousConfigurationFileVersionXML = null;

            string modalityConfigurationRoot = CreateModalityConfigurationRoot( configurationPathRoot, context );

            // An empty root means the path could not be combined, and that has already been
            // logged; no previous configuration can be found.
            if ( String.IsNullOrEmpty( modalityConfigurationRoot ) )
            {
                return previousConfigurationFileVersionXML;
            }

            DirectoryInfo[ ] configurationSubdirectories = null;
            try
            {
                var modalityConfigurationDirectory = new DirectoryInfo( modalityConfigurationRoot );
                // Only the immediate subfolders are looked at, one per saved version, for example
                // "3.1.2".
                configurationSubdirectories = modalityConfigurationDirectory.GetDirectories( );
            }
            catch ( Exception x )
            {
                // An unreadable or missing modality folder is logged, and the method then returns
                // null.
                _log.ErrorException( String.Format( "Error accessing configuration directory {0}", modalityConfigurationRoot ), x );
            }

            if ( configurationSubdirectories != null )
            {
                var lstPreviousVersions = new List<int[ ]>();

                var currentVersionNumeric = new [ ] { currentVersion.Major, currentVersion.Minor, currentVersion.Build };

                foreach ( DirectoryInfo dir in configurationSubdirectories )
                {
                    // Folder names that do not parse as exactly three integers are skipped.
                    var versionNumeric = ParseToNumericVersion( dir.Name );
                    // Only versions strictly lower than the current one count; newer or equal
                    // folders are never upgrade sources.
                    if ( versionNumeric != null && CompareVersions( currentVersionNumeric, versionNumeric ) > 0 )
                    {
                        lstPreviousVersions.Add( versionNumeric );
                    }
                }

                // The list is sorted in ascending order, so the newest previous version ends up
                // last.
                lstPreviousVersions.Sort( CompareVersions );

                previousConfigurationFileVersionXML = LoadLatestVersionXml( configurationPathRoot, context, lstPreviousVersions );
            }

            return previousConfigurationFileVersionXML;
        }

        //--------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Loads the latest version (higher version number) from the versions collection provided.
        /// </summary>
        /// <param name="configurationPathRoot">The configuration path root.</param>
        /// <param name="context">The context.</param>
        /// <param name="versions">The versions to search for the latest to load.</param>
        /// <returns>A loaded XML document</returns>
        //--------------------------------------------------------------------------------------------------------
        [ExcludeFromCodeCoverage(Justification = "Unable to unit test, depends on OS special folders")]
        private static XmlDocument LoadLatestVersionXml(string configurationPathRoot, ECfmApplicationContext context,
                                                        List<int[]> versions)
        {
            var lastVersionXML = (XmlDocument)null;

            string modalityConfigurationRoot = CreateModalityConfigurationRoot(configurationPathRoot, context);

            if (!String.IsNullOrEmpty(modalityConfigurationRoot))
            {
                // go from the bigger version to the smaller
                for (int i = versions.Count - 1; i >= 0; i--)
                {
                    var abbreviatedVersion = AbbreviateVersion(versions[i]);
                    var configurationFilePath = CreateVersionConfigurationFilePath(configurationPathRoot, context, abbreviatedVersion);
                    if(!String.IsNullOrEmpty(configurationFilePath))
                    {
                        lastVersionXML = LoadAndCheckDocumentVersion(configurationFilePath, abbreviatedVersion);

                        if (lastVersionXML != null)
                        {
                            break;
                        }
                    }
                }
            }

            return lastVersionXML;
        }

        //--------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Parses to a 3 int array. First is major version, second is minor version third is build number.
        /// </summary>
        /// <param name="versionString">A string with with a 1.1.1 format (only numbers).</param>
        /// <returns>A version int array (with 1.1.1 numeric version) or null if parsing fails.</returns>
        //--------------------------------------------------------------------------------------------------------
        [ ExcludeFromCodeCoverage( Justification = "Unable to unit test, depends on OS special folders" ) ]
        private static int [ ] ParseToNumericVersion( string versionString )
        {
            int [ ] numericVersion = null;
            string [ ] versionComponents = null;
            try
            {
                // Split does not throw for a non-null string, so this catch only matters for a
                // null name.
                versionComponents = versionString.Split( new [ ] { '.' } );
            }
            catch ( Exception x )
            {
                _log.ErrorException( String.Format( "Error parsing configuration directory {0}", versionString ), x );
            }

            if ( versionComponents != null )
            {
                bool stillOK = true;

                if ( versionComponents.Length != 3 )
                {
                    _log.Error( "Wrong version directory format {0}", versionString );
                }
                else
                {
                    int [ ] lastVersionParsed = new [ ] { 0, 0, 0 };

                    for ( int i = 0; i < versionComponents.Length; i++ )
                    {
                        try
                        {
                            // int.Parse accepts leading signs and surrounding whitespace, so "
                            // 3.-1.2" would parse as well.
                            lastVersionParsed[ i ] = int.Parse( versionComponents[ i ] );
                        }
                        catch ( Exception x )
                        {
                            _log.ErrorException( String.Format( "Error parsing configuration directory component {0}",
                                                                versionString ), x );
                            stillOK = false;
                            break;
                        }
                    }

                    if ( stillOK )
                    {
                        numericVersion = lastVersionParsed;
                    }
                }
            }
            return numericVersion;
        }

        //--------------------------------------------------------------------------------------------------------
        /// <summary> Compares the version of the first version with the second version. </summary>
        /// <param name="first">The first version.</param>
        /// <param name="second">The second version.</param>
        /// <returns>
        /// a number greater than zero if first is greater than second
        /// a number equals to zero if first is the same version as second
        /// a number lower than zero if first is lower then second
        /// </returns>
        //--------------------------------------------------------------------------------------------------------
        private static int CompareVersions( int [ ] first, int [ ] second )
        {
            int result = 0;

            // Components are compared in order major, minor, build. Example: [3,1,2] compared with
            // [3,0,9] is 1, because the minor versions decide.
            if ( first[ 0 ] != second[ 0 ] )
            {
                result = (first[ 0 ] > second[ 0 ]) ? 1 : -1;
            }
            else if ( first[ 1 ] != second[ 1 ] )
            {
                result = (first[ 1 ] > second[ 1 ]) ? 1 : -1;
            }
            else if ( first[ 2 ] != second[ 2 ] )
            {
                result = (first[ 2 ] > second[ 2 ]) ? 1 : -1;
            }

            return result;
        }

        //--------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Creates default version configuration.
        /// </summary>
        /// <returns>
        /// true, in case of success on creating the default configuration
        /// false, in case of failures.
        /// </returns>
        //--------------------------------------------------------------------------------------------------------
        private bool CreateDefaultVersionConfiguration( )
        {
            bool ok = true;

            // Only the Service context has a default. Bedside and Viewer throw out of Load
            // directly, without going through the InvalidOperationException path.
            switch ( context )
            {
                case ECfmApplicationContext.Bedside:
                    throw new ApplicationException( "Wrong context for CreateDefaultVersionConfiguration" );
                case ECfmApplicationContext.Viewer:
                    throw new ApplicationException( "Wrong context for CreateDefaultVersionConfiguration" );
                case ECfmApplicationContext.Service:
                    var serviceLocation = new CfmLocationConfigurationElementService( );

                    CfmShared.SharedSettings.CommonLocalSettings.FillDefaultLocation( context, serviceLocation );

                    Locations.Add( serviceLocation );
                    break;
            }

            // For any context not named in the switch, the empty Locations collection is saved as
            // the default.
            try
            {
                Save( );
            }
            catch ( Exception x )
            {
                _log.ErrorException( "Couldn't save default location configuration", x );
                ok = false;
            }

            return ok;
        }

        //--------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Gets or sets the locations configuration collection.
        /// </summary>
        //--------------------------------------------------------------------------------------------------------
        public ICfmLocationConfigurationElements Locations { get; set; }

        //--------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Saves the configuration.
        /// </summary>
        //--------------------------------------------------------------------------------------------------------
        [ ExcludeFromCodeCoverage( Justification = "Unable to unit test, depends on OS special folders" ) ]
        public void Save( )
        {
            // Save always writes under the current version folder, never under the folder the data
            // was upgraded from.
            string configurationFilePath = CreateVersionConfigurationFilePath(configurationPathRoot, context, AbbreviateVersion(currentVersion));
            var configurationFolderPath = Path.GetDirectoryName( configurationFilePath );
            // The version folder may not exist yet for a first run or a new version;
            // CreateDirectory also creates the missing parent folders.
            if ( !Directory.Exists( configurationFolderPath ) )
            {
                Directory.CreateDirectory( configurationFolderPath );
            }

            XmlDocument xml = ToXml( );

            // xml.Save overwrites any existing file. Save lets its exceptions propagate, and
            // callers catch them.
            xml.Save( configurationFilePath );
        }

        //--------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Creates and xml out of the locations member.
        /// </summary>
        //--------------------------------------------------------------------------------------------------------
        [ ExcludeFromCodeCoverage( Justification = "Unable to unit test, depends on OS special folders" ) ]
        private XmlDocument ToXml( )
        {
            var doc = new XmlDocument( );

            XmlNode rootNode = doc.CreateElement( "LocationsConfiguration" );
            doc.AppendChild( rootNode );
            XmlAttribute schemaVersionAttribute = doc.CreateAttribute( "schemaVersion" );
            // The attribute written here is the same value that LoadAndCheckDocumentVersion
            // compares on the next load, so the folder and the attribute stay in step.
            schemaVersionAttribute.Value = AbbreviateVersion(currentVersion);
            rootNode.Attributes.Append( schemaVersionAttribute );

            XmlNode locationsNode = ((CfmLocationConfigurationElements)Locations).ToXml( doc );
            rootNode.AppendChild( locationsNode );

            return doc;
        }

        //--------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Given a numeric representation of a version (1.1.1) creates a string representation.
        /// </summary>
        /// <param name="version">The current version numeric representation.</param>
        /// <returns>
        /// A string with version representation
        /// </returns>
        /// <exception cref="System.ArgumentException"></exception>
        //--------------------------------------------------------------------------------------------------------
        [ ExcludeFromCodeCoverage( Justification = "Unable to unit test, depends on OS special folders" ) ]
        private static string AbbreviateVersion( int [ ] version )
        {
            string abbreviatedVersion = String.Empty;
            // Anything with fewer than three components is rejected. Extra components are ignored.
            if ( version == null || version.Length < 3 )
            {
                throw new ArgumentException();
            }

            abbreviatedVersion = String.Format( "{0}.{1}.{2}", version[ 0 ], version[ 1 ], version[ 2 ] );

            return abbreviatedVersion;
        }

        //--------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Given a currentVersion creates a string representation.
        /// </summary>
        /// <param name="currentVersion">The current version.</param>
        /// <returns>
        /// A string with version representation
        /// </returns>
        //--------------------------------------------------------------------------------------------------------
        [ ExcludeFromCodeCoverage( Justification = "Unable to unit test, depends on OS special folders" ) ]
        private static string AbbreviateVersion( Version currentVersion )
        {
            string abbreviatedVersion = String.Empty;

            // If Build is undefined (-1), for example for a Version made from "3.1", this gives
            // "3.1.-1".
            abbreviatedVersion = String.Format( "{0}.{1}.{2}", currentVersion.Major, currentVersion.Minor, currentVersion.Build );

            return abbreviatedVersion;
        }

        //--------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Concatenates the components of the modality root path (common system folder + current context)
        /// </summary>
        /// <param name="configurationPathRoot">The common system path (e.g. a folder under C:\ProgramData).</param>
        /// <param name="context">The context.</param>
        /// <returns>
        /// A string with concatenate contents or an empty string if fails.
        /// </returns>
        //--------------------------------------------------------------------------------------------------------
        [ ExcludeFromCodeCoverage( Justification = "Unable to unit test, depends on OS special folders" ) ]
        private static string CreateModalityConfigurationRoot( string configurationPathRoot,
            ECfmApplicationContext context )
        {
            string modalityConfigurationRoot = String.Empty;

            try
            {
                // The enum name becomes the subfolder, so renaming an enum member moves where its
                // files are looked for.
                modalityConfigurationRoot = Path.Combine( configurationPathRoot, context.ToString( ) );
            }
            catch ( Exception x )
            {
                _log.ErrorException( "Couldn't combine modality configuration root", x );
            }

            return modalityConfigurationRoot;
        }

        //--------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Concatenates the components of the configuration file path (modality subfolder + version subfolder)
        /// </summary>
        /// <param name="configurationPathRoot">The common system subfolder.</param>
        /// <param name="context">The context.</param>
        /// <param name="abreviatedVersion">The abreviated version.</param>
        /// <returns>
        /// A string with concatenated contents or an empty string if fails.
        /// </returns>
        //--------------------------------------------------------------------------------------------------------
        [ ExcludeFromCodeCoverage( Justification = "Unable to unit test, depends on OS special folders" ) ]
        private static string CreateVersionConfigurationFilePath(String configurationPathRoot,
                                        ECfmApplicationContext context, String abreviatedVersion)
        {
            String configurationFilePath = String.Empty;

            String modalityConfigurationRoot = CreateModalityConfigurationRoot(configurationPathRoot, context);

            if (!String.IsNullOrEmpty(modalityConfigurationRoot))
            {
                try
                {
                    configurationFilePath = Path.Combine(modalityConfigurationRoot, abreviatedVersion);
                    // Each version keeps exactly one file with this fixed name, inside its own
                    // version folder.
                    configurationFilePath = Path.Combine(configurationFilePath, "locations.config");
                }
                catch (Exception x)
                {
                    _log.ErrorException("Couldn't combine configuration file path", x);
                }
            }

            return configurationFilePath;
        }
    }
}
