/*
 * Reports a machine identity read once from ActivationChecker.GetMachineID when the type is
 * initialized; construction, reset and restore all set the value to it, while SetElementValue and
 * Persist do nothing, so these members never change or store it.
 */
using CfmShared.Helpers;

namespace CfmShared.Monitoring
{
	public class CfmSystemMetricsElementMachineID : CfmSystemMetricsElement
	{
		private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
		private static string machineID = ActivationChecker.GetMachineID();

		public CfmSystemMetricsElementMachineID()
			: base("OBMMachineIdentity", "OBM machine identity", CfmShared.Properties.Resources.MetricsMachineIdentity)
		{
			elementValue = machineID;
		}

		public override void SetElementValue(string element)
		{
		}

		public override string GetLocalizedValue()
		{
			return elementValue;
		}

		public override void ResetToDefault()
		{
			elementValue = machineID;
		}

		public override void Persist()
		{
		}

		public override void RestoreFromPersistence()
		{
			elementValue = machineID;
		}
	}
}
