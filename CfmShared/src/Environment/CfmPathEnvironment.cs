using System;
using System.IO;

namespace CfmShared.Environment
{
	/// <summary>
	/// Every path is rebuilt on each read. None of these getters creates the folder.
	/// </summary>
	public static class CfmPathEnvironment
	{
		/// <summary>
		/// Represents the path to the default application configuration file.
		/// </summary>
		public static string DefaultConfiguratonFilePath
		{
			// Relative to the running executable's folder, so it follows the install location.
			get { return Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), @"Configuration"); }
		}

		/// <summary>
		/// Represents the path to the service configuration file.
		/// </summary>
		public static string ServiceConfigurationFilePath
		{
			// Under the machine-wide CommonApplicationData folder, shared by all users of the
			// computer, as are the paths below.
			get { return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), @"Rentavia\CFM\ServiceConfiguration"); }
		}

		/// <summary>
		/// Represents the path to the common application configuration file.
		/// </summary>
		public static string CommonConfigurationFilePath
		{
			get { return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), @"Rentavia\CFM\Configuration"); }
		}
	    
		/// <summary>
		/// Gets the licenses file path.
		/// </summary>
		/// <value>The CFM licenses file path.</value>
		public static string CfmLicensesFilePath
		{
			get { return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), @"Rentavia\CFM\Licenses"); }
		}

		/// <summary>
		/// Represents the path to the location information file.
		/// </summary>
		public static string CommonApplicationDataLocationFolder
		{
			get { return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), @"Rentavia\CFM\Data\Locations"); }
		}
	}
}
