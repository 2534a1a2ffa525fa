/*
 * A double stream in volts with GZip compression and two-byte integer size. The two-argument
 * constructor makes it storable. CreateEmptyInstance uses that constructor, so a created instance
 * is always storable even when the source instance was not.
 */
using System;
using System.Runtime.Serialization;
using CfmShared.Data;

namespace CfmShared.Streams
{
    [Serializable]
    [DataContract]
    public class CfmStreamEeg : CfmStreamDouble
    {
        #region Public methods

        public CfmStreamEeg(String streamId, Boolean isStorable, Double[] data)
            : base(streamId, ECfmUnitsOfMeasure.Volts, 200.0d, isStorable, ECfmDataCompressionAlgorithm.DotNetGZip, data, ECfmIntegerTypeSize.TwoBytes, -0.005, 0.005, 0)
        {
        }

        public CfmStreamEeg(String streamId, Double[] data)
            : this(streamId, true, data)
        {
        }

        #endregion

        public override CfmStreamDouble CreateEmptyInstance(string streamId, double[] data)
        {
            return new CfmStreamEeg(streamId, data);
        }
    }
}
