/*
 * Persists measurement streams to files with a fixed layout: a UInt16 header length, one algorithm
 * byte, a GZip-compressed BinaryFormatter header holding the stream object, then the payload.
 * PrepareForSavingData writes the header with the algorithm byte set to NoCompression and returns
 * an open writer for the subclass's WriteData. CompressStream can later reread such a file and
 * either rewrite it compressed or patch the algorithm byte to PreferedCompressionFailed. FromFile
 * reads the header back, keeps the payload in rawStreamData and parses it through DecompressData
 * and the subclass's ReadData, either at once or on the first data access in CfmStreamTemplate.
 * CfmStreamDouble stores doubles as scaled integers through a linear mapping, and compression
 * settings are cached per settings name in a static dictionary.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.Diagnostics;
using System.Globalization;
using NLog;
using ZalrorioWinApiHelpers;
using CfmShared.Properties;

namespace CfmShared.Data
{
	[Serializable]
	[DataContract]
	public abstract class CfmStream
	{
		private static readonly Logger log = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// NonSerialized keeps the payload out of the BinaryFormatter header. A non-null value
		/// means the payload has not been parsed yet; DecompressData parses it and sets the field
		/// back to null.
		/// </summary>
		[NonSerialized]
		[DataMember(IsRequired=true)]
		protected byte[] rawStreamData;

		/// <summary>
		/// Shared by all instances. A name is read from settings only the first time a stream using
		/// it is constructed, and a null result is cached as well, so a bad setting is not reread.
		/// </summary>
		private static Dictionary<string, CompressionParameters> compressionParametersSet = new Dictionary<string, CompressionParameters>();

		/// <summary>
		/// Assigning StreamId appends to StreamIdHistory. The GZip and 0.9 defaults stay unless the
		/// subclass names a settings entry that parses. The virtual settings-name property runs
		/// before the subclass constructor body, so an override must not rely on fields that body
		/// sets.
		/// </summary>
		public CfmStream(string streamId, ECfmStreamNature streamNature, ECfmStreamComplexity streamComplexity, ECfmUnitsOfMeasure streamUnitsOfMeasure, double streamFrequency, bool isStorable)
		{
			this.StreamId                        = streamId;
			this.Nature                          = streamNature;
			this.Complexity                      = streamComplexity;
			this.UnitsOfMeasure                  = streamUnitsOfMeasure;
			this.Frequency                       = streamFrequency;
			this.IsStorable                      = isStorable;

			// Setting default values.
			this.PreferedDataCompressionAlgorithm = (byte)ECfmDataCompressionAlgorithm.DotNetGZip;
			this.LowCompressionTreshold           = 0.9;

			string compressionParametersSetName = this.CompressionParametersSettingsName;

			CompressionParameters parameters = null;
			// Short-circuit: a null name skips the cache entirely and leaves parameters null,
			// keeping the defaults.
			if (compressionParametersSetName != null && 
				!compressionParametersSet.TryGetValue(compressionParametersSetName, out parameters))
			{
				parameters = CompressionParameters.FromSettings(this.CompressionParametersSettingsName);
				compressionParametersSet.Add(compressionParametersSetName, parameters);
			}

			if (parameters != null)
			{
				this.PreferedDataCompressionAlgorithm = (byte)parameters.preferedAlgorithm;
				this.LowCompressionTreshold = parameters.lowCompressionTreshold;
			}
		}

		/// <summary>
		/// Null in the base class means no settings lookup; subclasses override this to choose a
		/// settings entry.
		/// </summary>
		protected virtual string CompressionParametersSettingsName
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// The deserialized value does not survive loading, because FromFile always overwrites it.
		/// </summary>
		[DataMember(IsRequired = true)]
		public TimeSpan BufferInterval { get; protected set; }

		/// <summary>
		/// Each assignment to StreamId appends here, so the last entry is the current id and
		/// earlier entries record previous ids.
		/// </summary>
		[DataMember(IsRequired=true)]
		public string[]                 StreamIdHistory { get; private set; }

		[DataMember(IsRequired=true)]
		public ECfmStreamNature       Nature { get; private set; }

		[DataMember(IsRequired=true)]
		public ECfmStreamComplexity   Complexity { get; private set; }

		[DataMember(IsRequired=true)]
		public ECfmUnitsOfMeasure     UnitsOfMeasure { get; private set; }

		[DataMember(IsRequired=true)]
		public double                 Frequency { get; private set; }

		[DataMember(IsRequired=true)]
		public bool                   IsStorable { get; protected set; }

		[DataMember(IsRequired=true)]
		public byte PreferedDataCompressionAlgorithm { get; protected set; }

		/// <summary>
		/// Set by FromFile from the file's algorithm byte. DecompressData switches on it to choose
		/// how to decode rawStreamData.
		/// </summary>
		[DataMember(IsRequired = true)]
		public byte ActualDataCompressionAlgorithm { get; set; }

		/// <summary>
		/// Copied from the compression parameters. A ratio of 0.9 means compressed output must be
		/// at most 90% of the original size to be kept.
		/// </summary>
		[DataMember(IsRequired=true)]
		public double LowCompressionTreshold { get; protected set; }

		/// <summary>
		/// Example: with history ["a"], setting "b" builds ["a","b"] and the getter then returns
		/// "b". An empty or null history yields null.
		/// </summary>
		public string StreamId
		{
			get
			{
				if (	this.StreamIdHistory == null ||
					this.StreamIdHistory.Length == 0)
				{
					return null;
				}

				return this.StreamIdHistory[this.StreamIdHistory.Length - 1];
			}

			set
			{
				if (this.StreamIdHistory == null)
				{
					this.StreamIdHistory = new string[] { value };
				}
				else
				{
					string[] newHistory = new string[this.StreamIdHistory.Length + 1];
					this.StreamIdHistory.CopyTo(newHistory, 0);
					newHistory[newHistory.Length - 1] = value;
					this.StreamIdHistory = newHistory;
				}
			}
		}

		/// <summary>
		/// Reads the whole file, rebuilds the stream object from the header, attaches the payload
		/// bytes and then decides whether to parse them now. A missing file or a corrupt header
		/// throws to the caller.
		/// </summary>
		public static CfmStream FromFile(string filePath, TimeSpan bufferPeriod, bool decompressData, bool adjustTimeIntervalForContinuousStreams)
		{
			CfmStream streamInfo = null;
			byte[] headerBytes;
			byte[] dataBytes;

			// Passing true fills both arrays whatever algorithm byte the file carries.
			ECfmDataCompressionAlgorithm compressionAlgorithm = ReadDataFile(filePath, out headerBytes, out dataBytes, true);

			using (MemoryStream headerMemoryStream = new MemoryStream(headerBytes))
			{
				// The header is always GZip-compressed, independently of the payload algorithm
				// byte, matching PrepareForSavingData.
				using (GZipStream zipStream = new GZipStream(headerMemoryStream, CompressionMode.Decompress))
				{
					BinaryFormatter formatter = new BinaryFormatter { Binder = new CfmStreamSerializationBinder() };
					streamInfo = (CfmStream)formatter.Deserialize(zipStream);
				}
			}

			// Must be set before any DecompressData call, because it selects the decoding branch.
			streamInfo.ActualDataCompressionAlgorithm = (byte)compressionAlgorithm;
			streamInfo.rawStreamData = dataBytes;

			// Discrete streams are always parsed at load.
			if (decompressData || streamInfo is CfmStreamDiscrete)
			{
				streamInfo.DecompressData();
			}

			// The sample count is needed to derive the interval, so the payload is parsed first.
			// The null check avoids a second DecompressData, which throws on a null buffer.
			// Example: 1000 samples at 100 Hz give 10 seconds.
			if (adjustTimeIntervalForContinuousStreams && streamInfo is CfmStreamDouble)
			{
				if (streamInfo.rawStreamData != null)
				{
					streamInfo.DecompressData();
				}
				streamInfo.BufferInterval = TimeSpan.FromSeconds((streamInfo as CfmStreamDouble).Count / streamInfo.Frequency);
			}
			else
			{
				// In every other case the caller's period replaces the deserialized value,
				// discrete streams included.
				streamInfo.BufferInterval = bufferPeriod;
			}

			return streamInfo;
		}

		/// <summary>
		/// Serves two roles: values read from settings, with an empty filePath, configure new
		/// streams; an instance with a real filePath is the argument that CompressStream takes.
		/// </summary>
		public class CompressionParameters
		{
			public readonly string                         filePath;
			public readonly double                         lowCompressionTreshold;
			public readonly ECfmDataCompressionAlgorithm preferedAlgorithm;

			public CompressionParameters(string                       filePath, 
				ECfmDataCompressionAlgorithm preferedAlgorithm, 
				double                       lowCompressionTreshold)
			{
				this.filePath               = filePath;
				this.preferedAlgorithm      = preferedAlgorithm;
				this.lowCompressionTreshold = lowCompressionTreshold;
			}

			/// <summary>
			/// Expects two comma-separated parts: a byte parsed as the algorithm and an
			/// invariant-culture double as the threshold. A string with any other number of parts
			/// returns null without a warning. A missing setting or a parse error is caught,
			/// logged, and also yields null.
			/// </summary>
			public static CompressionParameters FromSettings(string settingsName)
			{
				CompressionParameters parameters = null;

				if (settingsName != null && settingsName != string.Empty)
				{
					Settings settings = new Settings();

					try
					{
						string settingsString = (string)settings[settingsName];
						string[] settingsStringPieces = settingsString.Split(new char[] { ',' });

						if (settingsStringPieces.Length == 2)
						{
							ECfmDataCompressionAlgorithm settingsPreferedCompressionAlgorithm = (ECfmDataCompressionAlgorithm)byte.Parse(settingsStringPieces[0].Trim());
							double settingsLowCompressionThreshold = double.Parse(settingsStringPieces[1].Trim(), CultureInfo.InvariantCulture);

							parameters = new CompressionParameters(
								string.Empty,
								settingsPreferedCompressionAlgorithm,
								settingsLowCompressionThreshold);
						}
					}
					catch
					{
						CfmStream.log.Warn("Could not desipher compression settings {0}. Using default values.", settingsName);
					}
				}

				return parameters;
			}
		}

		/// <summary>
		/// The object parameter fits the ParameterizedThreadStart and WaitCallback signatures. The
		/// cast sits outside the try, so an argument of another type throws to the caller, while
		/// later failures are only logged.
		/// </summary>
		public static void CompressStream(object o)
		{
			log.Trace("@@@@@@@@@@@@@ Thread from {0} id {1}", "CfmStream", WinApi.GetCurrentThreadId());

			CompressionParameters compressionParameters = (CompressionParameters)o;

			try
			{
				if (compressionParameters.preferedAlgorithm != ECfmDataCompressionAlgorithm.NoCompression)
				{
					byte[] headerBytes;
					byte[] dataBytes;
					// Passing false leaves the arrays null unless the file is still uncompressed,
					// so files already compressed or marked as failed are skipped.
					ECfmDataCompressionAlgorithm compressionAlgorithm = ReadDataFile(compressionParameters.filePath, out headerBytes, out dataBytes, false);

					if (compressionAlgorithm == ECfmDataCompressionAlgorithm.NoCompression)
					{
						byte[] compressedBytes = CompressFileContent(dataBytes, compressionParameters.preferedAlgorithm);
						// Example: 10000 bytes compressing to 4000 gives 0.4, which passes a 0.9
						// threshold. An empty payload divides a non-zero GZip length by zero,
						// giving infinity, so the file is marked failed.
						double compressionRatio = ((double)compressedBytes.Length) / ((double)dataBytes.Length);

						if (compressionRatio > compressionParameters.lowCompressionTreshold)
						{
							log.Trace("Stream {0}. Failed to compress. Desired compression ratio {1}, actual compression ratio {2}", 
								compressionParameters.filePath, 
								compressionParameters.lowCompressionTreshold,
								compressionRatio);

							try
							{
								// Changing the algorithm byte makes later CompressStream calls
								// skip this file, since it no longer reads as NoCompression.
								MarkSourceFileCompressionFailed(compressionParameters.filePath);
							}
							catch (Exception ex)
							{
								log.Warn("Attempt to mark file {0} as uncompressable failed with exception <<{1}>>", compressionParameters.filePath, ex.Message);
							}
						}
						else
						{
							ReplaceFile(compressionParameters, headerBytes, compressedBytes);

							log.Trace("Stream {0}. Compressed. Desired compression ratio {1}, actual compression ratio {2}",
								compressionParameters.filePath,
								compressionParameters.lowCompressionTreshold,
								compressionRatio);
						}
					}
				}
			}
			catch (Exception ex)
			{
				log.Warn("Attempt to compress file {0} failed with exception <<{1}>>", compressionParameters.filePath, ex.Message);
			}
		}


		/// <summary>
		/// Overwrites only the byte at offset 2, just after the UInt16 header length. The payload
		/// stays uncompressed, and DecompressData reads this value as plain data.
		/// </summary>
		private static void MarkSourceFileCompressionFailed(string filePath)
		{
			using (FileStream writeStream = new FileStream(filePath, FileMode.Open, FileAccess.Write, FileShare.None))
			{
				using (BinaryWriter binaryWriter = new BinaryWriter(writeStream))
				{
					binaryWriter.Seek(2, SeekOrigin.Begin);
					binaryWriter.Write((byte)(ECfmDataCompressionAlgorithm.PreferedCompressionFailed));
				}
			}
		}

		/// <summary>
		/// Layout: UInt16 header length, algorithm byte, header, payload. FileShare.ReadWrite lets
		/// this open a file that PrepareForSavingData's writer still holds with write access.
		/// </summary>
		private static ECfmDataCompressionAlgorithm ReadDataFile(string filePath, out byte[] headerBytes, out byte[] dataBytes, bool readCompressedData)
		{
			headerBytes = null;
			dataBytes = null;
			ECfmDataCompressionAlgorithm compressionAlgorithm = ECfmDataCompressionAlgorithm.PreferedCompressionFailed;

			using (FileStream readStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				using (BinaryReader binaryReader = new BinaryReader(readStream))
				{
					int headerLength = binaryReader.ReadUInt16();

					compressionAlgorithm = (ECfmDataCompressionAlgorithm)binaryReader.ReadByte();

					if (compressionAlgorithm == ECfmDataCompressionAlgorithm.NoCompression || readCompressedData)
					{
						headerBytes = binaryReader.ReadBytes(headerLength);
						// The payload is the rest of the file. Example: a 5000-byte file with a
						// 200-byte header leaves 5000 − 2 − 1 − 200 = 4797 bytes.
						dataBytes = binaryReader.ReadBytes((int)(readStream.Length - sizeof(short) - sizeof(byte) - headerLength));
					}
				}
			}

			return compressionAlgorithm;
		}

		/// <summary>
		/// FileMode.Create truncates and rewrites the whole file. It makes up to 11 attempts, 0
		/// through 10, sleeping one second after each failure. Final failure is logged, not thrown.
		/// The header length must fit in a UInt16.
		/// </summary>
		private static void ReplaceFile(CompressionParameters parameters, byte[] headerBytes, byte[] compressedDataBytes)
		{
			bool successfulWrite = false;

			for (int attemptCounter = 0; attemptCounter <= 10; attemptCounter++)
			{
				try
				{
					using (FileStream writeStream = new FileStream(parameters.filePath, FileMode.Create, FileAccess.Write, FileShare.None))
					{
						using (BinaryWriter binaryWriter = new BinaryWriter(writeStream))
						{
							binaryWriter.Write((UInt16)(headerBytes.Length));
							// The preferred algorithm becomes the file's algorithm byte, which
							// FromFile later reads back as ActualDataCompressionAlgorithm.
							binaryWriter.Write((byte)(parameters.preferedAlgorithm));

							binaryWriter.Write(headerBytes);
							binaryWriter.Write(compressedDataBytes);
						}
					}

					successfulWrite = true;
					break;
				}
				catch (Exception ex)
				{
					log.Warn("Attempt to override uncompressed data file with compressed data failed <<{0}>>", ex.Message);
					System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1.0));
				}
			}

			if (!successfulWrite)
			{
				log.Error("Couldn't override uncompressed data file {0}", parameters.filePath);
			}
		}

		/// <summary>
		/// Only GZip is implemented; any other algorithm throws, and CompressStream's catch logs
		/// it. CompressStream filters out NoCompression before calling here.
		/// </summary>
		private static byte[] CompressFileContent(byte[] uncompressedDataBytes, ECfmDataCompressionAlgorithm compressionAlgorithm)
		{
			byte[] compressedDataBytes = null;

			switch (compressionAlgorithm)
			{
				case ECfmDataCompressionAlgorithm.DotNetGZip:
					{
						using (MemoryStream memoryStream = new MemoryStream())
						{
							using (GZipStream zipStream = new GZipStream(memoryStream, CompressionMode.Compress))
							{
								zipStream.Write(uncompressedDataBytes, 0, uncompressedDataBytes.Length);
							}

							// Runs after the GZipStream is disposed, so its final block and footer
							// are already in the buffer; ToArray still works on the closed
							// MemoryStream.
							compressedDataBytes = memoryStream.ToArray();
						}
					}
					break;
				default:
					throw new ApplicationException("Unknown compression algorithm during stream compression.");
			}

			return compressedDataBytes;
		}

		/// <summary>
		/// Precondition: rawStreamData is non-null, so callers check it first. NoCompression and
		/// PreferedCompressionFailed both hand the bytes straight to ReadData, and GZip inflates
		/// them first.
		/// </summary>
		protected void DecompressData()
		{
			if (this.rawStreamData == null)
			{
				throw new ApplicationException("Attempt to uncompress empty compressed data buffer.");
			}

			using (MemoryStream memoryStream = new MemoryStream(this.rawStreamData))
			{
				switch ((ECfmDataCompressionAlgorithm)this.ActualDataCompressionAlgorithm)
				{
					case ECfmDataCompressionAlgorithm.NoCompression:
						{
							using (BinaryReader binaryReader = new BinaryReader(memoryStream))
							{
								this.ReadData(binaryReader);
							}
						}
						break;
					case ECfmDataCompressionAlgorithm.DotNetGZip:
						{
							using (GZipStream zipStream = new GZipStream(memoryStream, CompressionMode.Decompress))
							{
								using (BinaryReader binaryReader = new BinaryReader(zipStream))
								{
									this.ReadData(binaryReader);
								}
							}
						}
						break;
					case ECfmDataCompressionAlgorithm.PreferedCompressionFailed:
						{
							using (BinaryReader binaryReader = new BinaryReader(memoryStream))
							{
								this.ReadData(binaryReader);
							}
						}
						break;
					default:
						throw new ApplicationException("Unknown compression algorithm during stream decompression.");
				}
			}

			{
				// The buffer's generation is read before the reference is dropped, so that
				// collecting that generation can reclaim the possibly large raw buffer right away.
				int generation = GC.GetGeneration(this.rawStreamData);
				this.rawStreamData = null;
				GC.Collect(generation);
			}
		}

		/// <summary>
		/// The caller owns the returned writer. It must write the payload, normally through
		/// WriteData, and dispose the writer to close the file. The NoCompression byte leaves the
		/// file eligible for a later CompressStream call. No binder is set when serializing the
		/// header.
		/// </summary>
		public static BinaryWriter PrepareForSavingData(string filePath, CfmStream streamInfo)
		{
			BinaryWriter writer = null;

			byte[] headerBytes;

			using (MemoryStream headerMemoryStream = new MemoryStream())
			{
				using (GZipStream zipStream = new GZipStream(headerMemoryStream, CompressionMode.Compress))
				{
					BinaryFormatter formatter = new BinaryFormatter();
					
					formatter.Serialize(zipStream, streamInfo);
				}

				headerBytes = headerMemoryStream.ToArray();
			}

			if (File.Exists(filePath))
			{
				log.Warn("The file {0} existed prior to the current write attempt. Deleting", filePath);
				File.Delete(filePath);
			}

			// CreateNew throws if the file reappears between the delete and this call.
			// FileShare.Read lets readers open the file while the payload is still being written.
			FileStream fileStream = new FileStream(filePath, FileMode.CreateNew, FileAccess.Write, FileShare.Read);

			writer = new BinaryWriter(fileStream);

			// Write the header byte count.
			writer.Write((UInt16)(headerBytes.Length));

			// Write out the compression algorithm type.
			writer.Write((byte)ECfmDataCompressionAlgorithm.NoCompression);

			// Write out the header bytes.
			writer.Write(headerBytes);

			// Puts the header on disk before the caller appends the payload.
			writer.Flush();

			{
				// We explicitly call garbage collector on this process
				// to help improve memory performance for very large data buffers.
				headerBytes = null;
				GC.Collect();
			}

			return writer;
		}

		public abstract int Count { get; }

		/// <summary>
		/// Implementations must consume the reader until the payload ends, because the byte count
		/// is not passed in.
		/// </summary>
		protected abstract void ReadData(BinaryReader binaryReader);

		/// <summary>
		/// Must write the same format that ReadData parses.
		/// </summary>
		public abstract void WriteData(BinaryWriter binaryWriter);
	}

	/// <summary>
	/// Count is always 1 and Frequency is 0. FromFile parses a discrete stream's payload
	/// immediately and replaces BufferInterval with the caller's period.
	/// </summary>
	[Serializable]
	[DataContract]
	public abstract class CfmStreamDiscrete : CfmStream
	{ 
		/// <summary>
		/// NonSerialized keeps this out of the BinaryFormatter header, so a stream loaded by
		/// FromFile has the enum's default value until it is set again.
		/// </summary>
		[NonSerialized] private ECfmStreamUpdatePolicy updatePolicy;

		/// <summary>
		/// Creates a discrete stream.
		/// </summary>
		/// <param name="streamId">Stream name.</param>
		/// <param name="timeInterval">Time interval covered by the stream.</param>
		/// <param name="timelineSliceId">Time slice name.</param>
		/// <param name="policy">Frame update policy.</param>
		public CfmStreamDiscrete(String streamId, CfmTimeInterval timeInterval, Int32 timelineSliceId, ECfmStreamUpdatePolicy policy)
			: base(streamId, ECfmStreamNature.Discrete, ECfmStreamComplexity.Complex, ECfmUnitsOfMeasure.ComplexData, 0, true)
		{
			this.Guid = System.Guid.NewGuid();
			this.StartTime = timeInterval.Start;
			this.BufferInterval = timeInterval.Period;
			this.TimelineSliceId = timelineSliceId;
			this.UpdatePolicy = policy;
		}

		/// <summary>
		/// A zero period makes EndTime equal StartTime.
		/// </summary>
		public CfmStreamDiscrete(String streamId, DateTime timeMark, Int32 timelineSliceId, ECfmStreamUpdatePolicy policy)
			: this(streamId, new CfmTimeInterval(timeMark, TimeSpan.Zero), timelineSliceId, policy)
		{
		}

		[DataMember] public Guid   Guid { get; protected set; }
		[DataMember] public DateTime StartTime { get; private set; }
		[DataMember] public Int32    TimelineSliceId { get; private set; }
		[DataMember]
		public ECfmStreamUpdatePolicy UpdatePolicy
		{
			get { return this.updatePolicy; }
			set { this.updatePolicy = value; }
		}

		/// <summary>
		/// The base implementation does nothing.
		/// </summary>
		public virtual void Merge(CfmStreamDiscrete stream) { }

		/// <summary>
		/// A new instance is built on every read, so changing its Period does not alter the stream.
		/// </summary>
		public CfmTimeInterval TimeInterval
		{
			get { return new CfmTimeInterval(this.StartTime, this.BufferInterval); }
		}

		public override int Count
		{
			get { return 1; }
		}

		public DateTime EndTime
		{
			get { return StartTime + BufferInterval; }
		}
	}

	[Serializable]
	[DataContract]
	public abstract class CfmStreamTemplate<T> : CfmStream, IEnumerable<T>
	{
		/// <summary>
		/// Filled by the constructor, or by ReadData when rawStreamData is parsed. Every accessor
		/// below first parses any pending raw data.
		/// </summary>
		[NonSerialized]
		[DataMember(IsRequired=true)]
		protected T[] InternalData;

		#region Constructors

		public CfmStreamTemplate(String streamId, ECfmStreamNature streamNature, ECfmStreamComplexity streamComplexity, ECfmUnitsOfMeasure streamUnitsOfMeasure, double streamFrequency, bool isStorable, T[] data)
			: base(streamId, streamNature, streamComplexity, streamUnitsOfMeasure, streamFrequency, isStorable)
		{
			this.InternalData = data;
		}

		#endregion

		#region Internal data

		/// <summary>
		/// "as" returns the same array, not a copy, when its runtime type is compatible with W[],
		/// and null otherwise. For a value type such as double, W must be exactly T.
		/// </summary>
		public W[] GetInternalData<W>()
			where W : T
		{
			if (this.rawStreamData != null)
			{
				this.DecompressData();
			}

			return this.InternalData as W[];
		}

		public override int Count
		{
			get
			{
				if (this.rawStreamData != null)
				{
					this.DecompressData();
				}

				return this.InternalData.Length;
			}
		}

		public T this[int index]
		{
			get
			{
				if (this.rawStreamData != null)
				{
					this.DecompressData();
				}

				return this.InternalData[index];
			}
		}

		#endregion

		#region Serialization

		protected abstract bool ReadDataItem(BinaryReader binaryReader, out T dataItem);

		/// <summary>
		/// Reads items until ReadDataItem returns false, which ends the loop at the end of the
		/// stream or on any read error. A partial trailing item is dropped.
		/// </summary>
		protected override void ReadData(BinaryReader binaryReader)
		{
			List<T> data = new List<T>();
			T dataItem;

			while (this.ReadDataItem(binaryReader, out dataItem))
			{
				data.Add(dataItem);
			}

			this.InternalData = data.ToArray();
		}

		protected abstract void WriteDataItem(BinaryWriter binaryWriter, T dataItem);

		/// <summary>
		/// Parsing first ensures InternalData holds the loaded samples before they are rewritten.
		/// </summary>
		public override void WriteData(BinaryWriter binaryWriter)
		{
			if (this.rawStreamData != null)
			{
				this.DecompressData();
			}

			foreach (T dataItem in this.InternalData)
			{
				this.WriteDataItem(binaryWriter, dataItem);
			}
		}

		#endregion

		#region Collection item enumerator.

		/// <summary>
		/// Because this is an iterator, the decompression check runs at the first MoveNext, not
		/// when GetEnumerator is called.
		/// </summary>
		public IEnumerator<T> GetEnumerator()
		{
			if (this.rawStreamData != null)
			{
				this.DecompressData();
			}

			foreach (T item in this.InternalData)
			{
				yield return item;
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		#endregion
	}

	/// <summary>
	/// Maps each double linearly from [sourceMin, sourceMax] onto the full range of the chosen
	/// signed integer type for storage, and back on read.
	/// </summary>
	[Serializable]
	[DataContract]
	public abstract class CfmStreamDouble : CfmStreamTemplate<double>
	{
		[DataMember(IsRequired=true)]
		private ECfmIntegerTypeSize storeTypeSize;

		[DataMember(IsRequired=true)]
		protected double sourceMin;

		[DataMember(IsRequired=true)]
		protected double sourceMax;

		/// <summary>
		/// On read, the bits set here are cleared from each stored integer. Example: mask 3 turns a
		/// stored 1001 into 1000. The byte is promoted to int before ~, so on Int64 values the sign
		/// extension keeps the high bits.
		/// </summary>
		[DataMember(IsRequired=true)]
		protected byte lowBitsMask;

		[DataMember(IsRequired=true)]
		protected double conversionMultiplier;

		[DataMember(IsRequired=true)]
		protected double conversionOffset;

		public abstract CfmStreamDouble CreateEmptyInstance(string streamId, double[] data);

		public CfmStreamDouble(String streamId, ECfmUnitsOfMeasure streamUnitsOfMeasure, double streamFrequency, bool isStorable, ECfmDataCompressionAlgorithm preferedCompressionAlgorithm, double[] data, ECfmIntegerTypeSize storeTypeSize, double sourceMin, double sourceMax, byte lowBitsMask)
			: base(streamId, ECfmStreamNature.Continous, ECfmStreamComplexity.Atomic, streamUnitsOfMeasure, streamFrequency, isStorable, data)
		{
			this.storeTypeSize = storeTypeSize;
			this.sourceMin = sourceMin;
			this.sourceMax = sourceMax;
			this.lowBitsMask = lowBitsMask;

			#region Calculate conversion constants.

			double destMin = 0;
			double destMax = 0;

			switch (storeTypeSize)
			{
				case ECfmIntegerTypeSize.TwoBytes:
					destMin = Int16.MinValue;
					destMax = Int16.MaxValue;
					break;
				case ECfmIntegerTypeSize.FourBytes:
					destMin = Int32.MinValue;
					destMax = Int32.MaxValue;
					break;
				case ECfmIntegerTypeSize.EightBytes:
					destMin = Int64.MinValue;
					destMax = Int64.MaxValue;
					break;
				default:
					throw new ArgumentException("Invalid type parameter passed to CfmStreamDouble constructor.");
			}

			// Example: TwoBytes with source 0..100 gives a multiplier of 65535/100 = 655.35 and an
			// offset of −32768. Writing 50 scales to −0.5, which truncates to 0; reading 0 gives
			// 32768/655.35 ≈ 50.00076. Equal sourceMin and sourceMax divide by zero.
			this.conversionMultiplier = (destMax - destMin) / (sourceMax - sourceMin);
			this.conversionOffset = destMin - this.conversionMultiplier * sourceMin;

			#endregion

			#region Calculate time interval

			// Uses the Frequency set by the base constructor. Example: 2500 samples at 1000 Hz
			// give 2.5 s, split into 2 seconds and 500 milliseconds.
			double bufferSeconds = data.Length / this.Frequency;
			double bufferMilliseconds = (bufferSeconds - Math.Truncate(bufferSeconds)) * 1000;

			this.BufferInterval = new TimeSpan(0, 0, 0, (int)Math.Truncate(bufferSeconds), (int)bufferMilliseconds);

			#endregion
		}

		protected override bool ReadDataItem(BinaryReader binaryReader, out double dataItem)
		{
			bool        success = false;
			dataItem = double.NaN;

			try
			{
				switch (this.storeTypeSize)
				{
					case ECfmIntegerTypeSize.TwoBytes:
						dataItem = binaryReader.ReadInt16() & ~this.lowBitsMask;
						break;
					case ECfmIntegerTypeSize.FourBytes:
						dataItem = binaryReader.ReadInt32() & ~this.lowBitsMask;
						break;
					case ECfmIntegerTypeSize.EightBytes:
						dataItem = binaryReader.ReadInt64() & ~this.lowBitsMask;
						break;
					default:
						throw new ApplicationException("Invalid type member encountered in CfmStreamDouble.ReadDataItem.");
				}

				// Inverts the write mapping: value = (stored − offset) / multiplier.
				dataItem = (dataItem - this.conversionOffset) / this.conversionMultiplier;

				success = true;
			}
			catch (Exception ex)
			{
				// A read past the end of the payload lands here, which is how ReadData's loop
				// ends.
				LogManager.GetCurrentClassLogger().Trace("Error thrown in ReadDataItem <<{0}>>", ex.Message);
				success = false;
			}

			return success;
		}

		protected override void WriteDataItem(BinaryWriter binaryWriter, double dataItem)
		{
			// Clamping keeps the scaled value inside the integer range computed in the
			// constructor.
			if (dataItem > this.sourceMax)
			{
				dataItem = this.sourceMax;
			}
			else if (dataItem < this.sourceMin)
			{
				dataItem = this.sourceMin;
			}

			double scaledDataItem = dataItem * this.conversionMultiplier + this.conversionOffset;

			switch (this.storeTypeSize)
			{
				case ECfmIntegerTypeSize.TwoBytes:
					binaryWriter.Write((Int16)scaledDataItem);
					break;
				case ECfmIntegerTypeSize.FourBytes:
					binaryWriter.Write((Int32)scaledDataItem);
					break;
				case ECfmIntegerTypeSize.EightBytes:
					// (double)Int64.MaxValue rounds up to 2^63, so sourceMax scales beyond the
					// long range; the comparison writes Int64.MaxValue for that case.
					binaryWriter.Write(scaledDataItem >= Int64.MaxValue ? Int64.MaxValue : (Int64)scaledDataItem);
					break;
				default:
					throw new ApplicationException("Invalid type member encountered in CfmStreamDouble.WriteDataItem.");
			}
		}

		public double SourceMin
		{
			get { return this.sourceMin; }
		}

		public double SourceMax
		{
			get { return this.sourceMax; }
		}
	}

	/// <summary>
	/// Defines a time interval or period.
	/// </summary>
	[DataContract]
	public class CfmTimeInterval
	{
		[DataMember(IsRequired=true)]
		public readonly DateTime Start;

		[DataMember(IsRequired=true)]
		public TimeSpan Period { get; set; }

		public CfmTimeInterval(DateTime frameStart, TimeSpan framePeriod)
		{
			this.Start = frameStart;
			this.Period = framePeriod;
		}

		/// <summary>
		/// Calculated end timestamp for this time interval ( Frame.Start + Frame.Period )
		/// </summary>
		public DateTime End
		{
			// End is always Start plus Period; Start is readonly, while Period can change after
			// construction.
			get { return Start.Add(Period); }
		}
	}
}
