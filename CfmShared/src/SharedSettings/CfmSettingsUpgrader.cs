/*
 * Decides, at startup, what to do with the per-version user settings folders of one executable
 * under a settings root. LoadBackupUpgradeCreate first scans the root into a list of version items
 * (Load). It then finds the item for the running version and the nearest older item that has
 * files. From these it creates fresh settings, carries the older version's files forward, or
 * checks the current ones. A readable user.config is copied to lastknowngood.config, while an
 * unreadable one has its folder moved aside and is rebuilt from that copy. Each path returns an
 * ECfmSettingsManipulationReturn telling the caller to continue, exit, or warn and exit.
 */
namespace CfmShared.SharedSettings
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Reflection;
	using System.Windows.Forms;

	using RENTAVIA.Utilities;
	public class CfmSettingsUpgrader
	{
        #region Constants

        internal const string ACTUALCONFIG_NAME = "user.config";
		internal const string LASTKNOWNGOOD_NAME = "lastknowngood.config";

		#endregion // Constants

		protected readonly string companySettingsRootDirectory;

		protected readonly string executableFileName;
		protected readonly string currentVersion;
		/// <summary>
		/// Version items found by the last Load call; it stays empty until Load runs.
		/// GetPreviousVersionItem re-sorts it in place.
		/// </summary>
		private List<CfmSettingsSystemAbstractionItem> items = new List<CfmSettingsSystemAbstractionItem>();

		public CfmSettingsUpgrader(string settingsRootDirectory, string pathToExecutable, string executableVersion)
		{

			if (string.IsNullOrEmpty(settingsRootDirectory))
			{
				throw new ArgumentException("Wrong settings root directory");
			}

			if (string.IsNullOrEmpty(pathToExecutable))
			{
				throw new ArgumentException("Wrong path to executable");
			}

			this.executableFileName = Path.GetFileName(pathToExecutable);

			// The null check comes first so that ParseStringVersion is only given a string; a
			// value it cannot parse is rejected here, so later ParseStringVersion(currentVersion)
			// calls always get a decoded version.
			if (executableVersion == null || CfmSettingsSystemAbstractionItem.ParseStringVersion(executableVersion) == null)
			{
				throw new ArgumentException("Wrong four digigs version");
			}

			this.currentVersion = executableVersion;

			// Ensure we have a valid path
			Path.Combine(settingsRootDirectory, "abc");

			this.companySettingsRootDirectory = settingsRootDirectory;
		}

		/// <summary>
		/// Count of version items from the last Load, including any duplicates.
		/// </summary>
		internal int NumberOfVersions { get { return items.Count; } }

		/// <summary>
		/// Returns the company and version of the executing assembly; the assembly argument is not
		/// read.
		/// </summary>
		public static void GetAssemblyStrings(Assembly assembly, string localUserAppDataPath, out string settingsRoot, out string assemblyCompany, out string assemblyVersion)
		{
			object[] customAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
			if (customAttributes.Length == 0)
			{
				assemblyCompany = string.Empty;
			}
			else
			{
				assemblyCompany = ((AssemblyCompanyAttribute)customAttributes[0]).Company;
			}

			AssemblyName assemblyName = Assembly.GetExecutingAssembly().GetName();

			assemblyVersion = assemblyName.Version.ToString();

			// Extract from the system
			settingsRoot = localUserAppDataPath.Substring(0, localUserAppDataPath.IndexOf(assemblyCompany) + assemblyCompany.Length);
		}

		public ECfmSettingsManipulationReturn LoadBackupUpgradeCreate()
		{
			var retval = ECfmSettingsManipulationReturn.KeepGoing;

			// Load must run before both lookups, since they search the items list it fills.
			Load();

			var itemForThisVersion = GetVersionItem();

			var previousVersionItem = GetPreviousVersionItem();

			// First time run. Look for settings for previous version.

			if (itemForThisVersion == null && previousVersionItem == null)
			{
				// First run ever
				var userConfigFilePath = CreateSettingsForVersion();

				if (userConfigFilePath == null)
				{
					retval = ECfmSettingsManipulationReturn.ShowWarningAndExit;
				}
				else
				{
					// Even after successful creation the caller is told to exit, not to keep
					// going.
					retval = ECfmSettingsManipulationReturn.ExitProcess;
				}
			}
			else if (itemForThisVersion == null && previousVersionItem != null)
			{
				// First time run of this subversion of the software. Need to copy settings of the previous version.

				// Move settings of the previous version
				retval = CopyPreviousVersionSettings(previousVersionItem);

			}
			else if (itemForThisVersion != null)
			{
				// This version has been run before - check its settings.
				retval = PerformSettingsCheck(itemForThisVersion);
			}

			return retval;
		}

		/// <summary>
		/// KeepGoing is returned only when the current user.config exists and can be read;
		/// otherwise the result comes from RepairSettings.
		/// </summary>
		private ECfmSettingsManipulationReturn PerformSettingsCheck(CfmSettingsSystemAbstractionItem currentVersionItem)
		{
			var retval = ECfmSettingsManipulationReturn.KeepGoing;

			// Check if the settings for this version are OK.
			if (currentVersionItem.IsUserConfigPresent && this.SettingsOk())
			{
				// Settings are OK
				try
				{
					// Deleting first is needed because File.Copy without overwrite fails when the
					// target exists; any failure here is ignored and the check still reports
					// KeepGoing.
					File.Delete(Path.Combine(currentVersionItem.FolderPath, LASTKNOWNGOOD_NAME));
					File.Copy
						(
							Path.Combine(currentVersionItem.FolderPath, ACTUALCONFIG_NAME),
							Path.Combine(currentVersionItem.FolderPath, LASTKNOWNGOOD_NAME)
						);
				}
				catch
				{
				}
			}
			else
			{
				retval = RepairSettings(currentVersionItem);
			}

			return retval;
		}

		/// <summary>
		/// Success still returns ExitProcess; only a failed move or failed copy yields
		/// ShowWarningAndExit.
		/// </summary>
		private ECfmSettingsManipulationReturn RepairSettings(CfmSettingsSystemAbstractionItem currentVersionItem)
		{
			// Go away - something is wrong and we can not deal with it
			var retval = ECfmSettingsManipulationReturn.ExitProcess;

			var renamedAddress = RenameOriginalSettingsFolder(currentVersionItem);

			if (renamedAddress == null)
			{
				retval = ECfmSettingsManipulationReturn.ShowWarningAndExit;
			}
			else
			{
				// Try to copy the old settings if they are there
				try
				{
					// The flag reflects the folder as seen at Load time; the file is read from the
					// renamed folder because the original path no longer exists after the move.
					if (currentVersionItem.IsLastKnownGoodPresent)
					{
						// The move removed the folder, so it has to be recreated before copying
						// into it.
						Directory.CreateDirectory(currentVersionItem.FolderPath);

						File.Copy
							(
								Path.Combine(renamedAddress, LASTKNOWNGOOD_NAME),
								Path.Combine(currentVersionItem.FolderPath, ACTUALCONFIG_NAME)
							);
					}
				}
				catch
				{
					retval = ECfmSettingsManipulationReturn.ShowWarningAndExit;
				}
			}

			return retval;
		}

        internal virtual string RenameOriginalSettingsFolder(CfmSettingsSystemAbstractionItem currentVersionItem)
		{
			var parentDirectory = Path.GetDirectoryName(currentVersionItem.FolderPath);

			var timeStamp = string.Format("-{0:yyyy-dd-HH-mm-ss-fff}-", DateTime.Now);

			// The new name is a sibling of the original folder, with a timestamp prefix added to
			// its name, so repeated repairs leave separate backups.
			var retval = Path.Combine(parentDirectory, timeStamp + currentVersionItem.FolderName);

			try
			{
				Directory.Move(currentVersionItem.FolderPath, retval);
			}
			catch
			{
				// A null result tells RepairSettings that the folder could not be moved.
				retval = null;
			}

			return retval;
		}


        internal virtual bool SettingsOk()
        {
            var retval = true;

            try
            {
                // Reading any setting makes the settings class load the user config file; an
                // exception at that point is treated as a broken file.
                var dummy = Properties.Settings.Default.IsUpgradeRequired;
            }
            catch
            {
                retval = false;
            }

            return retval;
        }

		private ECfmSettingsManipulationReturn CopyPreviousVersionSettings(CfmSettingsSystemAbstractionItem previousVersionItem)
		{
			// ExitProcess is kept as the result after a successful copy; any file error in the
			// branches below turns it into ShowWarningAndExit.
			var retval = ECfmSettingsManipulationReturn.ExitProcess;

			// Create the destination - emit the file name
			var userConfigFileName = CreateSettingsForVersion();

			// A null result means CreateSettingsForVersion failed, and nothing is copied.
			if (userConfigFileName == null)
			{
				retval = ECfmSettingsManipulationReturn.ShowWarningAndExit;
			}
			else // Do not return - process the rest of the code
			{
				try
				{
					// Delete that file since original software may not recreate it :)
					File.Delete(userConfigFileName);

					// Process roll-back based on the number of files that's present
					var settingsDirectory = Path.GetDirectoryName(userConfigFileName);

					// The four branches cover every combination of the two flags; whichever files
					// exist are copied into the new version folder, with a lone last-known-good
					// copy becoming user.config.
					if (previousVersionItem.IsUserConfigPresent && previousVersionItem.IsLastKnownGoodPresent)
					{
						// Both are present
						File.Copy
							(
								Path.Combine(previousVersionItem.FolderPath, ACTUALCONFIG_NAME),
								Path.Combine(settingsDirectory, ACTUALCONFIG_NAME)
							);

						File.Copy
							(
								Path.Combine(previousVersionItem.FolderPath, LASTKNOWNGOOD_NAME),
								Path.Combine(settingsDirectory, LASTKNOWNGOOD_NAME)
							);
					}
					else if (previousVersionItem.IsUserConfigPresent && !previousVersionItem.IsLastKnownGoodPresent)
					{
						// No known good - may be a new installation? Copy the user.config only
						File.Copy
							(
								Path.Combine(previousVersionItem.FolderPath, ACTUALCONFIG_NAME),
								Path.Combine(settingsDirectory, ACTUALCONFIG_NAME)
							);
					}
					else if (!previousVersionItem.IsUserConfigPresent && previousVersionItem.IsLastKnownGoodPresent)
					{
						// By some reason, only known good present. Copy to user.config
						File.Copy
							(
								Path.Combine(previousVersionItem.FolderPath, LASTKNOWNGOOD_NAME),
								Path.Combine(settingsDirectory, ACTUALCONFIG_NAME)
							);
					}
					else if (!previousVersionItem.IsUserConfigPresent && !previousVersionItem.IsLastKnownGoodPresent)
					{
						// Weird case - why item was created?
						throw new ApplicationException("Exceptional case in CopyPreviousVersionSettings");
					}
				}
				catch
				{
					retval = ECfmSettingsManipulationReturn.ShowWarningAndExit;
				}
			}

			return retval;
		}

        /// <summary>
        /// Returns the path of the current version's user config file after writing it, or null
        /// when any step throws.
        /// </summary>
        protected virtual string CreateSettingsForVersion()
        {
            string retval = null;

            try
            {
                // This is to enforce new settings creation under new directory
                Properties.Settings.Default.Upgrade();

                // PerUserRoamingAndLocal makes FilePath point at the local user.config of the
                // running version.
                var configFile = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.PerUserRoamingAndLocal);

                // Saving here writes the file, so the returned path exists when this method
                // succeeds.
                Properties.Settings.Default.IsUpgradeRequired = false;
                Properties.Settings.Default.Save();

                retval = configFile.FilePath;
            }
            catch
            {
                // Ignore since we MUST have default
            }

            return retval;
        }

		internal void Load()
		{
			this.items = LoadList(executableFileName, companySettingsRootDirectory);
		}

		internal static List<CfmSettingsSystemAbstractionItem> LoadList(string executableFileName, string companySettingsRootDirectory)
		{
			var retval = new List<CfmSettingsSystemAbstractionItem>();

			// Matches folders whose names start with the executable file name followed by an
			// underscore; each subfolder of such a folder is treated as one version.
			var softwareDirTemplate = executableFileName + @"_*";

			if (Directory.Exists(companySettingsRootDirectory))
			{
				var softwareDirs = Directory.GetDirectories(companySettingsRootDirectory, softwareDirTemplate);

				foreach (var sw in softwareDirs)
				{
					var subversions = Directory.GetDirectories(sw);

					foreach (var subv in subversions)
					{
						var itm = LoadItem(subv);

						// Subfolders whose names do not parse as a version are skipped.
						if (itm != null)
						{
							retval.Add(itm);
						}
					}
				}
			}

			return retval;
		}

		private static CfmSettingsSystemAbstractionItem LoadItem(string subversionDirectory)
		{
			CfmSettingsSystemAbstractionItem retval = null;

			var dirName = Path.GetFileName(subversionDirectory);

			// Validate
			if (CfmSettingsSystemAbstractionItem.ParseStringVersion(dirName) != null)
			{
				// User Config
				var isUC = File.Exists(Path.Combine(subversionDirectory, ACTUALCONFIG_NAME));

				// Last Known Good
				var isLKG = File.Exists(Path.Combine(subversionDirectory, LASTKNOWNGOOD_NAME));

				// The presence flags are taken once here and are not refreshed when files change
				// later.
				retval = new CfmSettingsSystemAbstractionItem(subversionDirectory, dirName, isUC, isLKG);
			}

			return retval;
		}

		internal CfmSettingsSystemAbstractionItem GetVersionItem()
		{
			var versionDecoded = CfmSettingsSystemAbstractionItem.ParseStringVersion(this.currentVersion);

			// Find returns the first match, so if two scanned folders hold the same version, the
			// one listed first wins.
			var retval = items.Find(item => CfmSettingsSystemAbstractionItem.CompareArrays(versionDecoded, item.DecodedVersion) == 0);

			return retval;
		}

		/// <summary>
		/// Returns the highest item below the running version that has at least one settings file.
		/// The smallest item is the starting point whether or not it has files, and null is
		/// returned when the list is empty or the running version is below every item.
		/// </summary>
		internal CfmSettingsSystemAbstractionItem GetPreviousVersionItem()
		{
			CfmSettingsSystemAbstractionItem retval = null;

			if (items.Count != 0)
			{
				// Make sure we have something at all

				var versionDecoded = CfmSettingsSystemAbstractionItem.ParseStringVersion(this.currentVersion);

				this.items.Sort();

				// After sorting, items[0] is the smallest; a running version that is smaller than
				// every item has no predecessor.
				if (CfmSettingsSystemAbstractionItem.CompareArrays(versionDecoded, items[0].DecodedVersion) >= 0)
				{
					for (var c = 0; c < items.Count; c++)
					{
						if (retval == null)
						{
							// get the smallest item as the lower limit
							retval = items[0];
						}
						else if (retval.CompareTo(items[c]) == -1 && CfmSettingsSystemAbstractionItem.CompareArrays(items[c].DecodedVersion, versionDecoded) == -1)
						{
							// Current item is greater than retval and less that this one - retval becomes this
							// Current version directory should contain something
							if (items[c].IsUserConfigPresent || items[c].IsLastKnownGoodPresent)
							{
								retval = items[c];
							}
						}
					}
				}
			}

			return retval;
		}
	}
}
