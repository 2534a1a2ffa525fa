/*
 * Stores a caller-supplied string metric in memory and in a machine-scoped isolated-storage file
 * whose name is the runtime type's full name. Persist and RestoreFromPersistence use
 * BinaryWriter.Write(string) and BinaryReader.ReadString, a length-prefixed pair that must stay
 * matched, and ResetToDefault empties the value and persists it. Failures in either direction are
 * logged by message alone, and the value stays as it was.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;

namespace CfmShared.Monitoring
{
	public class CfmSystemMetricsElementHBSoftwareVersion : CfmSystemMetricsElement
	{
		private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
		private IsolatedStorageFile countersStorage = IsolatedStorageFile.GetMachineStoreForAssembly();

		public CfmSystemMetricsElementHBSoftwareVersion()
			: base("DABSoftwareVersion", "DAB software version", CfmShared.Properties.Resources.MetricsSoftwareVersion)
		{
		}

		public override void SetElementValue(string element)
		{
			elementValue = element;
		}

		public override string GetLocalizedValue()
		{
			return this.elementValue;
		}

		public override void ResetToDefault()
		{
			elementValue = "";
			Persist();
		}

		public override void Persist()
		{
			try
			{
				// OpenOrCreate lets the first Persist create the file; later calls open the
				// existing file and write from its start.
				using (IsolatedStorageFileStream countersWriteStream =
							new IsolatedStorageFileStream(
								GetType().ToString(),
								FileMode.OpenOrCreate,
								countersStorage))
				{
					BinaryWriter storageWriter = new BinaryWriter(countersWriteStream);
					storageWriter.Write(elementValue);
					countersWriteStream.Close();
				}

			}
			catch (Exception x)
			{
				log.Error("Couldn't persist element {0}. <<{1}>>", GetType().ToString(), x.Message);
			}
		}

		public override void RestoreFromPersistence()
		{
			try
			{
				// Open fails when no file exists yet, which ends in the log-only catch below.
				using (IsolatedStorageFileStream counterReadStream =
							new IsolatedStorageFileStream(GetType().ToString(),
										FileMode.Open,
										countersStorage))
				{
					BinaryReader storageReader = new BinaryReader(counterReadStream);
					elementValue = storageReader.ReadString();
					counterReadStream.Close();
				}
			}
			catch (Exception x)
			{
				log.Error("Couldn't restore element {0}. <<{1}>>", GetType().ToString(), x.Message);
			}
		}
	}

}
