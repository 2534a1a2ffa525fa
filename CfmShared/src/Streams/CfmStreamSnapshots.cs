/*
 * Keeps one snapshot payload and its description as a discrete stream and stores both as one
 * length-prefixed block. WriteData serializes the snapshot and then the description into a buffer,
 * writes the buffer's byte count and then the bytes. ReadData reads that count, takes that many
 * bytes, and deserializes the two values in the same order.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using CfmShared.Data;


namespace CfmShared.Streams
{
	[DataContract]
	[Serializable]
	public class CfmStreamSnapshots : CfmStreamDiscrete
	{
		[NonSerialized]
		private CfmSnapshotData snapshotData;

		[NonSerialized]
		private string description;

		[DataMember]
		public CfmSnapshotData SnapshotData { get { return this.snapshotData; } set { this.snapshotData = value; } }
		
		[DataMember]
		public string Description { get { return this.description; } set { this.description = value; } }

		// Constructor used by the Reviewer
		public CfmStreamSnapshots(CfmTimeInterval timeInterval, int sliceId, string description, CfmSnapshotData additionalData)
			: base("StudySnapshots", timeInterval, sliceId, ECfmStreamUpdatePolicy.Replace)
		{
			this.PreferedDataCompressionAlgorithm = (byte)ECfmDataCompressionAlgorithm.NoCompression;
			this.Description = description;
			this.SnapshotData = additionalData;
		}

		public override void WriteData(BinaryWriter binaryWriter)
		{
			byte[] data;
			using (var stream = new MemoryStream())
			{
                var binaryFormatter = new BinaryFormatter();
                binaryFormatter.Serialize(stream, this.SnapshotData);
				binaryFormatter.Serialize(stream, this.Description);
				stream.Flush();
				data = stream.ToArray();
			}

			// The length prefix lets ReadData take exactly this stream's bytes from a shared
			// reader, leaving any data after it unread.
			binaryWriter.Write(data.Length);
			binaryWriter.Write(data);
		}

		protected override void ReadData(BinaryReader binaryReader)
		{
			int length = binaryReader.ReadInt32();
			byte[] data = binaryReader.ReadBytes(length);
			using (var stream = new MemoryStream(data))
			{
                // Only reading passes types through CfmStreamSerializationBinder; writing uses a
                // plain formatter.
                var binaryFormatter = new BinaryFormatter { Binder = new CfmStreamSerializationBinder() };
				// Must follow WriteData's order, snapshot before description, or the casts fail.
				this.SnapshotData = (CfmSnapshotData)binaryFormatter.Deserialize(stream);
                this.Description = (string)binaryFormatter.Deserialize(stream);
			}
		}
	}
}
