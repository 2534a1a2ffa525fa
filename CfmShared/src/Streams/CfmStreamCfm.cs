/*
 * A double stream with fixed settings: every instance passes volts, no compression, not storable,
 * two-byte integer size and the same constant arguments to the base, varying only in id and data.
 * CreateEmptyInstance builds another instance of the same kind.
 */
using System;
using System.Runtime.Serialization;
using CfmShared.Data;

namespace CfmShared.Streams
{
    [Serializable]
    [DataContract]
    public class CfmStreamCfm : CfmStreamDouble
    {
        #region Public methods

        public CfmStreamCfm(String streamId, Double[] data)
            : base(streamId, ECfmUnitsOfMeasure.Volts, 100.0d, false, ECfmDataCompressionAlgorithm.NoCompression, data, ECfmIntegerTypeSize.TwoBytes, -0.002, 0.002, 0)
        {
        }

        #endregion

        public override CfmStreamDouble CreateEmptyInstance(string streamId, double[] data)
        {
            return new CfmStreamCfm(streamId, data);
        }
    }
}
