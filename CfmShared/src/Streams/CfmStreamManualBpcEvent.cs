/*
 * Holds one manual BPC scoring event, with its data, in a timeline slice under the Replace update
 * policy.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;


using CfmShared.Data;

namespace CfmShared.Streams
{
	[DataContract]
	[Serializable]
	public class CfmStreamManualBpcEvent : CfmStreamScoringEvent
	{
		[NonSerialized]
		[DataMember]
		private CfmManualBpcEventData eventData;

		/// <summary>
		/// The setter casts directly, so a value of another type throws InvalidCastException, while
		/// null is stored.
		/// </summary>
		public override CfmScoringEventData EventData { get { return this.eventData; } set { this.eventData = (CfmManualBpcEventData)value; } }

		// Used by the Reviewer
		public CfmStreamManualBpcEvent(CfmTimeInterval timeFrame, int sliceId, CfmManualBpcEventData data)
			: base("Manual_BPC", timeFrame, sliceId, data, ECfmStreamUpdatePolicy.Replace)
		{ }
	}
}
