/*
 * Carries live impedance items in a discrete, atomic, non-storable stream whose buffer interval is
 * zero.
 */
using System;
using System.IO;


using CfmShared.Data;

namespace CfmShared.Streams
{
	[Serializable]
	[System.Runtime.Serialization.DataContract]
	public class CfmStreamLiveImpedance : CfmStreamTemplate<CfmLiveImpedanceData>
	{
		public CfmStreamLiveImpedance(string name, CfmLiveImpedanceData[] payload)
			: base(name, ECfmStreamNature.Discrete, ECfmStreamComplexity.Atomic, ECfmUnitsOfMeasure.Volts, 100, false, payload)
		{
			this.BufferInterval = new TimeSpan(0, 0, 0, 0);
		}

		protected override void WriteDataItem(BinaryWriter binaryWriter, CfmLiveImpedanceData dataItem)
		{
		}

		protected override bool ReadDataItem(BinaryReader binaryReader, out CfmLiveImpedanceData dataItem)
		{
			// Reading always fails with a null item and WriteDataItem writes nothing, so these
			// items never pass through the binary item format.
			dataItem = null;
			return false;
		}
	}
}
