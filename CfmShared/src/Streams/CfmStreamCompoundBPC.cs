namespace CfmShared.Streams
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System.Runtime.Serialization;
	using System.Runtime.Serialization.Formatters.Binary;
	using CfmShared.Data;

	[Serializable]
	[DataContract]
	public class CfmStreamCompoundBPC : CfmStreamScoringEvent, IEnumerable<CfmDetectorBPCData>
	{
		#region Private instance data

		[NonSerialized]
		[DataMember]
		private List<CfmDetectorBPCData> detectorDataList = new List<CfmDetectorBPCData>();

		#endregion Private instance data

		#region Constructors		
		public CfmStreamCompoundBPC(CfmTimeInterval timeFrame, int sliceId,  CfmDetectorBPCData detectorData)
			: base("CompoundBPC", timeFrame, sliceId, detectorData, ECfmStreamUpdatePolicy.Replace)
		{
			this.detectorDataList.Add(detectorData);
		}
		#endregion

		public TimeSpan Interval
		{
			get { return this.BufferInterval; }
			set { this.BufferInterval = value; }
		}

		public override CfmScoringEventData EventData
		{
			get
			{
				return this.DetectorData;
			}
			set
			{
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
			byte[] data;
			using (var stream = new MemoryStream())
			{
                var binaryFormatter = new BinaryFormatter();
				binaryFormatter.Serialize(stream, this.detectorDataList);
				stream.Flush();
				data = stream.ToArray();
			}

			binaryWriter.Write(data.Length);
			binaryWriter.Write(data);
		}

		/// <summary>
		/// Reads the data in this object from a binary reader
		/// </summary>
		/// <param name="binaryReader">The binary reader.</param>
		protected override void ReadData(BinaryReader binaryReader)
		{
			int length = binaryReader.ReadInt32();
			byte[] data = binaryReader.ReadBytes(length);
			using (var stream = new MemoryStream(data))
			{
                var binaryFormatter = new BinaryFormatter { Binder = new CfmStreamSerializationBinder() };
				this.detectorDataList = (List<CfmDetectorBPCData>)binaryFormatter.Deserialize(stream);
			}
		}
		#endregion Methods

		#region IEnumerable<CfmDetectorBPCData> Members

		/// <summary>
		/// Get an enumerator for all CfmDetectorBPCData in the Stream
		/// </summary>
		/// <returns>The Enumerator</returns>
		public IEnumerator<CfmDetectorBPCData> GetEnumerator()
		{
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
