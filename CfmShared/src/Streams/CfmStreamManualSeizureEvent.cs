/*
 * Holds one manual seizure scoring event and its data for a timeline slice, created under the
 * Replace update policy. It keeps only the latest value rather than a revision history.
 */
namespace CfmShared.Streams
{
	using System;
	using System.Runtime.Serialization;
	using System.Runtime.Serialization.Formatters.Binary;
	using CfmShared.Data;

	/// <summary>
	/// A class representing a Manual Seizure event stream in the LTM database
	/// </summary>
	[DataContract]
	[Serializable]
	public class CfmStreamManualSeizureEvent : CfmStreamScoringEvent
	{
		#region Constructors

		[NonSerialized]
		[DataMember]
		private CfmManualSeizureEventData eventData;

		/// <summary>
		/// Gets or sets the actual data for the scoring event
		/// </summary>
		public override CfmScoringEventData EventData
		{
			get
			{
				return eventData;
			}
			set
			{
				// Direct cast: any type other than CfmManualSeizureEventData throws
				// InvalidCastException, and each assignment overwrites the previous value.
				this.eventData = (CfmManualSeizureEventData)value;
			}
		}

		/// <summary>
		/// Initializes an instance of the <see cref="CfmStreamManualSeizureEvent"/> for the Reviewer
		/// </summary>
		public CfmStreamManualSeizureEvent(CfmTimeInterval timeFrame, int sliceId, CfmManualSeizureEventData data)
			: base("Manual_Seizure", timeFrame, sliceId, data, ECfmStreamUpdatePolicy.Replace)
		{
		}
		#endregion
	}
}
