/*
 * Sets up a persistent 64-bit item counter under the key "SelfTest" with its description and
 * resource text, and gives the base class one static lock that every instance of this type shares
 * when persisting.
 */
using System.IO.IsolatedStorage;

namespace CfmShared.Monitoring
{
	public class CfmPerformanceCounterSelfTest : CfmPerformanceCounterNumberOfItems64Persistent
	{
		private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

		private IsolatedStorageFile countersStorage = IsolatedStorageFile.GetMachineStoreForAssembly();

		private static readonly object persistLock = new object();

		public CfmPerformanceCounterSelfTest()
			: base("SelfTest", "Total number failed self tests", CfmShared.Properties.Resources.CounterSelfTest)
		{
		}

		protected override object TypePersistenceLock
		{
			get { return persistLock; }
		}
	}
}
