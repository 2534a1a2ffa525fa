/*
 * Holds the revision history of CfmDetectorBPCData for one detector BPC scoring event in a
 * timeline slice, using the Replace update policy. The constructor stores the first entry. Later
 * assignments through DetectorData or EventData insert at the front, so the list runs from newest
 * to oldest and its last element is the original. The indexer, RevisionCount and the enumerator
 * all read that one list in the same order.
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
	/// A class representing an BPC stream in the LTM database
	/// </summary>
	[Serializable]
	[DataContract]
	public class CfmStreamDetectorBPC : CfmStreamScoringEvent, IEnumerable<CfmDetectorBPCData>
	{
		#region Private instance data

		/// <summary>
		/// Newest revision at index 0, original at the end; the constructor always adds one entry,
		/// even when that entry is null.
		/// </summary>
		[NonSerialized]
		[DataMember]
		private List<CfmDetectorBPCData> detectorDataList = new List<CfmDetectorBPCData>();

		#endregion Private instance data

		#region Constructors

		/// <summary>
		/// Initializes an instance of the <see cref="CfmStreamDetectorBPC"/> for the Reviewer
		/// </summary>
		public CfmStreamDetectorBPC(CfmTimeInterval timeFrame, int sliceId, CfmDetectorBPCData detectorData)
			: base("DetectorBPC", timeFrame, sliceId, detectorData, ECfmStreamUpdatePolicy.Replace)
		{
			this.detectorDataList.Add(detectorData);
		}
		#endregion

		public override CfmScoringEventData EventData
		{
			get
			{
				return this.DetectorData;
			}
			set
			{
				// Only CfmDetectorBPCData passes this test; other types and null leave the history
				// as it is.
				if (value is CfmDetectorBPCData)
				{
					this.DetectorData = value as CfmDetectorBPCData;
				}
			}
		}

		#region Properties

		/// <summary>
		/// Gets or sets the latest DetectorData revision
		/// </summary>
		public CfmDetectorBPCData DetectorData
		{
			get
			{
				if (this.detectorDataList.Count == 0)
				{
					return null;
				}
				return this.detectorDataList[0];
			}
			// Inserting at 0 shifts older revisions up by one. After two assignments on a new
			// stream, index 2 holds the constructor's entry.
			set { this.detectorDataList.Insert(0, value); }
		}

		/// <summary>
		/// As the first <see cref="CfmDetectorBPCData"/> in the <see cref="detectorDataList"/>.
		/// </summary>
		public CfmDetectorBPCData OriginalDetectorData
		{
			get
			{
				if (this.detectorDataList.Count > 0)
				{
					// Count - 1 is the oldest slot, which holds the entry given to the constructor
					// because later revisions only ever go in at the front.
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
		/// Gets the CfmDetectorBPCData at the given index
		/// </summary>
		/// <param name="index">Index of BPC to get</param>
		/// <returns>CfmDetectorBPCData at the given index</returns>
		public CfmDetectorBPCData this[int index]
		{
			get
			{
				// Rejects indexes below zero, or at or past RevisionCount, with
				// ArgumentOutOfRangeException before touching the list.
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

		#region IEnumerable<CfmDetectorBPCData> Members

		/// <summary>
		/// Get an enumerator for all CfmDetectorBPCData in the Stream
		/// </summary>
		/// <returns>The Enumerator</returns>
		public IEnumerator<CfmDetectorBPCData> GetEnumerator()
		{
			// Iteration follows list order, so the latest revision comes first and the original
			// comes last.
			foreach (CfmDetectorBPCData detectorData in this.detectorDataList)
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
