/*
 * Wraps impedance samples in a CfmStreamDouble with fixed settings: ohms as the unit, GZip
 * compression and two-byte integer storage.
 */
using System;
using System.Runtime.Serialization;

using CfmShared.Data;

namespace CfmShared.Streams
{
	/// <summary>
	/// Defines the data container that holds impedance data.
	/// </summary>
	[Serializable]
    [DataContractAttribute]
	public class CfmStreamImpedance : CfmStreamDouble
	{
		/// <summary>
		/// Defaults to a storable stream by passing true to the three-argument constructor.
		/// </summary>
		public CfmStreamImpedance(string streamId, double[] data)
			: this(streamId, data, true)
		{
		}

		public CfmStreamImpedance(string streamId, double[] data, bool isStorable)
			: base(streamId, ECfmUnitsOfMeasure.Ohms, 100, isStorable, ECfmDataCompressionAlgorithm.DotNetGZip, data, ECfmIntegerTypeSize.TwoBytes, 0, 25000, 255)
		{
		}

		/// <summary>
		/// Builds a fresh instance through the two-argument constructor, so the result is always
		/// storable.
		/// </summary>
		public override CfmStreamDouble CreateEmptyInstance(string streamId, double[] data)
		{
			return new CfmStreamImpedance(streamId, data);
		}
	}
}
