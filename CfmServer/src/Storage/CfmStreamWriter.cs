using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using CfmShared;
using CfmShared.Data;
using NLog;

namespace CfmServer.Storage
{
    /// <summary>
    /// A class that writes new incoming data to file system for a particular stream
    /// </summary>
    internal class CfmStreamWriter
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Destination stream file length
        /// </summary>
        private const double FILE_LENGTH_SEC = 600;

        /// <summary>
        /// File commit interval (i.e after a given time file is flushed)
        /// </summary>
        private const double COMMIT_INTERVAL_SEC = 59;


        /// <summary>
        /// Unused by this class.
        /// </summary>
        private const int BUFFER_SIZE_BYTES = 4096;


        private string streamDirectory;
        private string filePath;
        private ECfmDataCompressionAlgorithm dataCompressionAlgorithm;
        private double compressionTreshold;
        private DateTime currentStreamStart;
        private TimeSpan currentStreamDuration;
        private TimeSpan periodSinceLastCommit;
        private CfmStudyInfo studyInfo;


        /// <summary>
        /// File writer object
        /// </summary>
        private BinaryWriter binaryWriter;

        /// <summary>
        /// Construct Stream writer instance
        /// </summary>
        internal CfmStreamWriter(string locationRootDirectory, CfmStudyInfo studyInfo, string streamId, ECfmDataCompressionAlgorithm dataCompressionAlgorithm,
                                 double compressionTreshold)
        {
            this.studyInfo = studyInfo;
            StreamId = streamId;
            this.dataCompressionAlgorithm = dataCompressionAlgorithm;
            this.compressionTreshold = compressionTreshold;
            streamDirectory = CfmFileSystemUtilities.GetStreamDirectory(locationRootDirectory, studyInfo, streamId, ECfmStudyPersistenceTarget.RegularStudy);
        }

        /// <summary>
        /// Gets current stream id
        /// </summary>
        internal string StreamId
        {
            get;
            private set;
        }

        /// <summary>
        /// Writes new stream of data to file system; handles file closing and re-open
        /// </summary>
        /// <param name="dataStream">New data stream from the device</param>
        /// <param name="frameTime">Time of the first sample within the frame</param>
        /// <returns>True when the file has just been closed or flushed</returns>
        internal bool WriteStream(CfmStream dataStream, DateTime frameTime)
        {
            // Indicates that a file has been just closed
            bool fileClosed = false;

            // Create new file if there isn't one
            if (binaryWriter == null)
            {
                // Get a new file's name
                string fileName = CfmFileSystemUtilities.GetStreamFileName(frameTime, dataStream.BufferInterval);

                // Build a file full path
                filePath = Path.Combine(streamDirectory, fileName);

                // Check if the directory exists - if not create it
                if (!Directory.Exists(filePath))
                {
                    // The check tests the file path rather than the directory, but CreateDirectory
                    // does nothing when the folder already exists, so this still just ensures the
                    // folder is there.
                    Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                }

                // Open a file writer
                binaryWriter = CfmStream.PrepareForSavingData(filePath, dataStream); 

                currentStreamStart = frameTime;
                currentStreamDuration = new TimeSpan(0);
                periodSinceLastCommit = new TimeSpan(0);
            }

            // Write a frame data to binary writer
            dataStream.WriteData(binaryWriter);

            // Add incoming frame duration to current one
            currentStreamDuration += dataStream.BufferInterval;
            periodSinceLastCommit += dataStream.BufferInterval;

            // A file is closed once the summed frame intervals reach 600 seconds. For example, 60
            // frames of 10 seconds close the file after the 60th frame. The frame that crosses the
            // limit stays in this file.
            if (currentStreamDuration.TotalSeconds >= FILE_LENGTH_SEC)
            {
                // Close the file
                Close();
                fileClosed = true;
            }
            else if (periodSinceLastCommit.TotalSeconds > COMMIT_INTERVAL_SEC)
            {
                binaryWriter.Flush();
                periodSinceLastCommit = new TimeSpan(0);
                fileClosed = true;
            }

            return fileClosed;
        }

        /// <summary>
        /// Force current file to finalize, move it to stream directory and queue file compression
        /// </summary>
        internal void Close()
        {
            log.Trace("Finalizing file {0}", StreamId);
            // Close current file
            if (binaryWriter != null)
            {
                // Pass the generation number of old handle to GC.Collect(GC disposing binary writer) so as to release file 
                // resource in time for release the lock on file before moving file
                int gen = GC.GetGeneration(binaryWriter);
                binaryWriter.Close();
                using (binaryWriter) { }
                // Collecting the writer's generation is meant to free the file handle before
                // File.Move, which fails while the file is still open.
                GC.Collect(gen);
                binaryWriter = null;

                // Build a name with its final duration:
                string fileName = CfmFileSystemUtilities.GetStreamFileName(currentStreamStart, currentStreamDuration);

                // Build the complete file path
                string finalFilePath = Path.Combine(streamDirectory, fileName);

                // Move the file where it belongs
                File.Move(filePath, finalFilePath);

                // Queue a task to compress finalized file
                ThreadPool.QueueUserWorkItem(CfmStream.CompressStream, new CfmStream.CompressionParameters(finalFilePath, dataCompressionAlgorithm, compressionTreshold));
            }
        }
    }
}
