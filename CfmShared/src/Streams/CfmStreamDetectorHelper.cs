/*
 * Keeps a newest-first history of CfmDetectorHelperData for one detector-helper scoring event in a
 * timeline slice. The stream is created with the Replace update policy and marked not storable.
 * The constructor seeds the list with the first entry, and the DetectorData and EventData setters
 * add revisions at the front. The getters, indexer and enumerator read the same list, so index 0
 * is the latest entry and the last index is the original.
 */
namespace CfmShared.Streams
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System.Runtime.Serialization;
	using System.Runtime.Serialization.Formatters.Binary;
	using CfmShared.Data;

	/// <summary>
	/// A class representing a Detector Helper stream in the CFM
	/// </summary>
	[Serializable]
	[DataContract]
	public class CfmStreamDetectorHelper : CfmStreamScoringEvent, IEnumerable<CfmDetectorHelperData>
	{
		#region Private instance data

		/// <summary>
		/// History list shared by every accessor; it always starts with the constructor's entry, so
		/// RevisionCount is at least 1.
		/// </summary>
		[NonSerialized]
		[DataMember]
		private List<CfmDetectorHelperData> detectorDataList = new List<CfmDetectorHelperData>();

		#endregion Private instance data

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CfmStreamDetectorHelper" /> class for the Reviewer
		/// </summary>
		public CfmStreamDetectorHelper(CfmTimeInterval timeFrame, int sliceId, CfmDetectorHelperData detectorData)
			: base("DetectorHelper", timeFrame, sliceId, detectorData, ECfmStreamUpdatePolicy.Replace)
		{
			// Cleared before the first entry is stored, so this constructor never leaves a new
			// helper stream flagged as storable.
			this.IsStorable = false;
			this.detectorDataList.Add(detectorData);
		}
		#endregion

		/// <summary>
		/// Gets or sets the actual data for the scoring event
		/// </summary>
		public override CfmScoringEventData EventData 
		{ 
			get 
			{ 
				return this.DetectorData; 
			}
			set
			{
				// Silently ignores anything that is not CfmDetectorHelperData, null included, so
				// the history stays unchanged.
				if (value is CfmDetectorHelperData)
				{
					this.DetectorData = value as CfmDetectorHelperData;
				}
			}
		}

		#region Properties

		/// <summary>
		/// Gets or sets the latest DetectorData revision
		/// </summary>
		public CfmDetectorHelperData DetectorData
		{
			get
			{
				if (this.detectorDataList.Count == 0)
				{
					return null;
				}

				return this.detectorDataList[0];
			}

			// Each assignment is a new revision rather than an overwrite: setting X and then Y on
			// a stream built with A yields [Y, X, A].
			set { this.detectorDataList.Insert(0, value); }
		}

		/// <summary>
		/// As the first <see cref="CfmDetectorHelperData"/> in the <see cref="detectorDataList"/>.
		/// </summary>
		public CfmDetectorHelperData OriginalDetectorData
		{
			get
			{
				if (this.detectorDataList.Count > 0)
				{
					// The oldest element sits at the end because new revisions are only inserted
					// at the front.
					return this.detectorDataList[this.detectorDataList.Count - 1];
				}
				return null;
			}
		}

		/// <summary>
		/// Gets the number of detectorDatas recorded for this object
		/// </summary>
		public int RevisionCount
		{
			get { return this.detectorDataList.Count; }
		}

		/// <summary>
		/// Gets the CfmDetectorHelperData at the given index
		/// </summary>
		/// <param name="index">Index of Helper to get</param>
		/// <returns>CfmDetectorHelperData at the given index</returns>
		public CfmDetectorHelperData this[int index]
		{
			get
			{
				// Valid indexes run from 0 (latest) to RevisionCount - 1 (original); anything else
				// throws ArgumentOutOfRangeException.
				if ((index >= this.detectorDataList.Count) || (index < 0))
				{
					throw new ArgumentOutOfRangeException();
				}

				return this.detectorDataList[index];
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Writes the data in this object to a binary writer
		/// </summary>
		/// <param name="binaryWriter">Writer to write to</param>
		public override void WriteData(BinaryWriter binaryWriter)
		{
		}

		/// <summary>
		/// Reads the data in this object from a binary reader
		/// </summary>
		/// <param name="binaryReader">The binary reader.</param>
		protected override void ReadData(BinaryReader binaryReader)
		{
		}
		#endregion Methods

		#region IEnumerable<CfmDetectorHelperData> Members

		/// <summary>
		/// Get an enumerator for all CfmDetectorHelperData in the Stream
		/// </summary>
		/// <returns>The Enumerator</returns>
		public IEnumerator<CfmDetectorHelperData> GetEnumerator()
		{
			// Yields revisions in list order, latest first.
			foreach (CfmDetectorHelperData detectorData in this.detectorDataList)
			{
				yield return detectorData;
			}
		}
		#endregion
		
		#region IEnumerable members

		IEnumerator IEnumerable.GetEnumerator()
		{
			 return this.GetEnumerator();
			 
		} 
		#endregion

	}
}
