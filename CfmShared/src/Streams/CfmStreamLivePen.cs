/*
 * Carries live pen items as a discrete, atomic stream with a zero buffer interval.
 */
using System;
using System.IO;


using CfmShared.Data;

namespace CfmShared.Streams
{
	[Serializable]
    [System.Runtime.Serialization.DataContract]
	public class CfmStreamLivePen : CfmStreamTemplate<CfmLivePenData>
	{
		public CfmStreamLivePen(string name, CfmLivePenData[] payload)
			: base(name, ECfmStreamNature.Discrete, ECfmStreamComplexity.Atomic, ECfmUnitsOfMeasure.Volts, 100, false, payload) // Live Pen is always 100 Hz and not storable.
		{
			this.BufferInterval = new TimeSpan(0, 0, 0, 0);
		}

		/// <summary>
		/// Emits no bytes for an item; ReadDataItem matches this by always returning false with a
		/// null item.
		/// </summary>
		protected override void WriteDataItem(BinaryWriter binaryWriter, CfmLivePenData dataItem)
		{
		}

		protected override bool ReadDataItem(BinaryReader binaryReader, out CfmLivePenData dataItem)
		{
			dataItem = null;
			return false;
		}
	}
}
