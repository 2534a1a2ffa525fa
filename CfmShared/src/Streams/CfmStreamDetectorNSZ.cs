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
	/// A class representing an NSZ stream in the LTM database
	/// </summary>
	[Serializable]
	[DataContract]
	public class CfmStreamDetectorNSZ : CfmStreamScoringEvent, IEnumerable<CfmDetectorNSZData>
	{
		/// <summary>
		/// Marks the type of event causing the stream to add or update events.
		/// </summary>
		public enum EventTrigger
		{
			/// <summary>
			/// Event Trigger: Start Time OR Heartbeat
			/// </summary>
			StartOrHartbeat,
			/// <summary>
			/// Event Trigger: End Time
			/// </summary>
			End
		}

		#region Private instance variables

		[NonSerialized]
		[DataMember]
		private List<CfmDetectorNSZData> detectorDataList = new List<CfmDetectorNSZData>();

		#endregion Private instance variables

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CfmStreamDetectorNSZ" /> class for the reviewer app
		/// </summary>
		public CfmStreamDetectorNSZ(CfmTimeInterval timeFrame, int sliceId, CfmDetectorNSZData detectorData)
			: base("DetectorNSZ", timeFrame, sliceId, detectorData, ECfmStreamUpdatePolicy.Merge)
		{
			this.CurrentTrigger = EventTrigger.StartOrHartbeat;
			this.detectorDataList.Add(detectorData);
		}

		#endregion Constructors

		public EventTrigger CurrentTrigger
		{
			get;
			set;
		}

		public void SetInterval(TimeSpan newInterval)
		{
			this.BufferInterval = newInterval;
		}

		public override CfmScoringEventData EventData
		{
			get
			{
				return this.DetectorData;
			}
			set
			{
				if (value is CfmDetectorNSZData)
				{
					this.DetectorData = value as CfmDetectorNSZData;
				}
			}
		}

		#region Properties

		/// <summary>
		/// Gets or sets the latest DetectorData revision
		/// </summary>
		public CfmDetectorNSZData DetectorData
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
		/// As the first <see cref="CfmDetectorNSZData"/> in the <see cref="detectorDataList"/>.
		/// </summary>
		public CfmDetectorNSZData OriginalDetectorData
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
		/// Gets the CfmDetectorNSZData at the given index
		/// </summary>
		/// <param name="index">Index of NSZ to get</param>
		/// <returns>CfmDetectorNSZData at the given index</returns>
		public CfmDetectorNSZData this[int index]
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
				this.detectorDataList = (List<CfmDetectorNSZData>)binaryFormatter.Deserialize(stream);
			}
		}
		#endregion Methods

		#region IEnumerable<CfmDetectorNSZData> Members

		/// <summary>
		/// Get an enumerator for all CfmDetectorNSZData in the Stream
		/// </summary>
		/// <returns>The Enumerator</returns>
		public IEnumerator<CfmDetectorNSZData> GetEnumerator()
		{
			foreach (CfmDetectorNSZData detectorData in this.detectorDataList)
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
