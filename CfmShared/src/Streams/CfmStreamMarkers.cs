using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using CfmShared.Data;

namespace CfmShared.Streams
{
	/// <summary>
	/// Public Marker stream
	/// </summary>
	[DataContract]
	[Serializable]
	public class CfmStreamMarkers : CfmStreamDiscrete, IEnumerable<CfmMarkerData>
	{
		/// <summary>
		/// Creation Date Time of this object
		/// </summary>
		[NonSerialized]
		private DateTime creationDateTime;

		/// <summary>
		/// Creation Date Time of this object
		/// </summary>
		[DataMember]
		public DateTime CreationDateTime
		{
			get { return creationDateTime; }
			private set { creationDateTime = value; }
		}

		/// <summary>
		/// List containing the all of the history of Marker data changes
		/// </summary>
		[NonSerialized]
		[DataMember]
		private List<CfmMarkerData> markerDataList = new List<CfmMarkerData>();

		/// <summary>
		/// Used by the Reviewer
		/// </summary>
		public CfmStreamMarkers(CfmTimeInterval timeFrame, int sliceId, CfmMarkerData markerData)
			: base("StudyMarkers", timeFrame, sliceId, ECfmStreamUpdatePolicy.Replace)
		{
			this.markerDataList.Add(markerData);
			this.CreationDateTime = DateTime.UtcNow;
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		public CfmStreamMarkers(CfmStreamMarkers source)
			: base("StudyMarkers", source.TimeInterval, source.TimelineSliceId, ECfmStreamUpdatePolicy.Replace)
		{
			this.Guid = source.Guid;
			this.CreationDateTime = source.CreationDateTime;
			foreach (CfmMarkerData markerData in source)
			{
				this.markerDataList.Add(markerData);
			}
		}

		/// <summary>
		/// Gets or Sets the latest Marker Data of this object
		/// </summary>
		public CfmMarkerData MarkerData
		{
			get
			{
				if (this.markerDataList.Count == 0)
				{
					return null;
				}
				return this.markerDataList[0];
			}

			set { this.markerDataList.Insert(0, value); }
		}

		/// <summary>
		/// Gets the original marker data of this object
		/// </summary>
		public CfmMarkerData OriginalMarkerData
		{
			get
			{
				if (this.markerDataList.Count > 0)
				{
					return this.markerDataList[this.markerDataList.Count - 1];
				}
				return null;
			}
		}

		/// <summary>
		/// Gets the number of revisions of <see cref="MarkerData" />
		/// </summary>
		public int RevisionCount
		{
			get { return this.markerDataList.Count; }
		}

		/// <summary>
		/// Gets the MarkerData at the given index
		/// </summary>
		/// <param name="index">Index of Marker to get</param>
		/// <returns>CfmMarkerData at the given index</returns>
		public CfmMarkerData this[int index]
		{
			get
			{
				if ((index >= this.markerDataList.Count) || (index < 0))
				{
					throw new ArgumentOutOfRangeException();
				}

				return this.markerDataList[index];
			}
		}

		/// <summary>
		/// Gets the <see cref="System.DateTime" /> this object was last updated
		/// </summary>
		public DateTime LastModifiedTime
		{
			get
			{
				DateTime? markerCreationDateTime = this.MarkerData.CreationDateTime;
				return markerCreationDateTime.HasValue ? markerCreationDateTime.Value : this.CreationDateTime;
			}
		}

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
                binaryFormatter.Serialize(stream, this.CreationDateTime);
				binaryFormatter.Serialize(stream, this.markerDataList);
				stream.Flush();
				data = stream.ToArray();
			}

			binaryWriter.Write(data.Length);
			binaryWriter.Write(data);
		}

		/// <summary>
		/// Reads in the data for this object from a binary reader
		/// </summary>
		/// <param name="binaryReader">Reader to read from</param>
		protected override void ReadData(BinaryReader binaryReader)
		{
			int length = binaryReader.ReadInt32();
			byte[] data = binaryReader.ReadBytes(length);
			using (var stream = new MemoryStream(data))
			{
                var binaryFormatter = new BinaryFormatter { Binder = new CfmStreamSerializationBinder() };
                this.CreationDateTime = (DateTime)binaryFormatter.Deserialize(stream);
				this.markerDataList = (List<CfmMarkerData>)binaryFormatter.Deserialize(stream);
			}
		}

		#region IEnumerable<CfmMarkerData> Members

		public IEnumerator<CfmMarkerData> GetEnumerator()
		{
			foreach (CfmMarkerData markerData in this.markerDataList)
			{
				yield return markerData;
			}
		}

		#endregion

		#region IEnumerable Members

		/// <summary>
		/// GetEnumerator
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			 return this.GetEnumerator();
			 
		}
		#endregion
	}
}
