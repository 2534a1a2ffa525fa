/*
 * A scoring-event stream with the fixed id "ExportRegion" and the replace update policy, whose
 * event data is held as export-region data. The EventData setter casts its value, so assigning
 * another scoring-event data type, including one read back by ReadData, throws
 * InvalidCastException.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using CfmShared.Data;

namespace CfmShared.Streams
{
    [Serializable]
    [DataContract]
    public class CfmStreamExportRegion : CfmStreamScoringEvent
    {
        [NonSerialized]
        [DataMember]
        private CfmExportRegionData eventData;

        public override CfmScoringEventData EventData
        {
            get
            {
                return eventData;
            }
            set
            {
                eventData = (CfmExportRegionData)value;
            }
        }

        public CfmStreamExportRegion(
            CfmTimeInterval timeFrame,
            Int32 sliceId,
            CfmExportRegionData data) :
            base("ExportRegion", timeFrame, sliceId, data, ECfmStreamUpdatePolicy.Replace)
        {
        }
    }
}
