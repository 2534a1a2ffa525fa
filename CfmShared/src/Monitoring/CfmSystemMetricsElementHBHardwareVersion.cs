/*
 * Keeps a string metric that callers set verbatim and mirrors it to a machine-scoped
 * isolated-storage file named after the runtime type's full name. Persist writes it in
 * BinaryWriter's length-prefixed format and RestoreFromPersistence reads it back with ReadString,
 * so the two must stay matched. Storage errors are logged and swallowed, leaving the in-memory
 * value unchanged.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;

namespace CfmShared.Monitoring
{
	public class CfmSystemMetricsElementHBHardwareVersion : CfmSystemMetricsElement
	{
		private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
		private IsolatedStorageFile countersStorage = IsolatedStorageFile.GetMachineStoreForAssembly();

		public CfmSystemMetricsElementHBHardwareVersion()
			: base("DABHardwareVersion", "DAB hardware version", CfmShared.Properties.Resources.MetricsHardwareVersion)
		{ }

		public override void SetElementValue(string element)
		{
			elementValue = element;
		}

		public override string GetLocalizedValue()
		{
			return elementValue;
		}

		/// <summary>
		/// Clears the value to an empty string and writes it out at once, so a later restore also
		/// yields empty.
		/// </summary>
		public override void ResetToDefault()
		{
			elementValue = "";
			Persist();
		}

		public override void Persist()
		{
			try
			{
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
				log.ErrorException("EXCEPTION:\r\n", x);
			}
		}

		/// <summary>
		/// FileMode.Open throws when nothing has been persisted yet; the catch only logs, so
		/// elementValue keeps whatever it held.
		/// </summary>
		public override void RestoreFromPersistence()
		{
			try
			{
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
