/*
 * Maps studies and their streams onto directories and files under a location root, and reads back
 * what that layout encodes. Study directory names carry a prefix, the study guid and the flags,
 * and stream file names carry start ticks in UTC and duration ticks, with discrete items adding an
 * item id. GetStreamFileName and TryParseStreamFileName must therefore stay in step, because path
 * building, item deletion and statistics gathering all parse these names back. Headers are written
 * through a temporary file, while free space and per-study statistics are read straight from the
 * file system.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using CfmShared.Data;
using NLog;

namespace CfmServer.Storage
{
    /// <summary>
    /// File system layout of a location: a study lives in the directory "_&lt;guid&gt;.&lt;flags&gt;"
    /// (flags as CfmStudyFlags.ToString() gives them, e.g. "AN"), a destination study is written
    /// aside in "+&lt;guid&gt;.&lt;flags&gt;", each stream in a subdirectory named after the stream,
    /// and each stream file is named after its start and duration.
    /// </summary>
    internal static class CfmFileSystemUtilities
    {
        /// <summary>
        /// Receives only Debug messages, for failures that the free space query and the statistics
        /// walk swallow.
        /// </summary>
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        internal const string STUDY_HEADER_FILE_NAME = "study.header";

        private const string STREAM_FILE_EXTENSION = ".cfm";

        /// <summary>
        /// One serializer both writes and reads headers, so PersistStudyHeader and LoadStudyHeader
        /// always agree on the format.
        /// </summary>
        private static readonly DataContractSerializer headerSerializer = new DataContractSerializer(typeof(CfmStudyInfo));

        internal static string GetStudyDirectory(string locationRootDirectory, CfmStudyInfo studyInfo, ECfmStudyPersistenceTarget target)
        {
            // "+" is used only for a destination study and "_" for every other target; for
            // example, flags "AN" give "_<guid>.AN".
            string prefix = target == ECfmStudyPersistenceTarget.DestinationStudy ? "+" : "_";
            // GatherStudiesStatistics recovers the guid by dropping the extension and the first
            // character, so the prefix must stay one character long.
            return Path.Combine(locationRootDirectory, string.Format("{0}{1}.{2}", prefix, studyInfo.Guid, studyInfo.StudyFlags));
        }

        internal static CfmStudyInfo PersistStudyHeader(string locationRootDirectory, CfmStudyInfo studyInfo, ECfmStudyPersistenceTarget target)
        {
            string studyDirectory = GetStudyDirectory(locationRootDirectory, studyInfo, target);
            // This also creates any missing parent directories and does nothing if the directory
            // already exists.
            Directory.CreateDirectory(studyDirectory);

            // Written aside and then swapped in, so a failed write never leaves a broken header.
            string headerPath = Path.Combine(studyDirectory, STUDY_HEADER_FILE_NAME);
            // The temporary file sits beside the header, so the later move stays within one
            // directory.
            string temporaryPath = headerPath + ".tmp";
            using (FileStream stream = new FileStream(temporaryPath, FileMode.Create, FileAccess.Write))
            {
                headerSerializer.WriteObject(stream, studyInfo);
            }
            // File.Move throws when the destination exists, so an old header is removed first.
            if (File.Exists(headerPath))
            {
                File.Delete(headerPath);
            }
            File.Move(temporaryPath, headerPath);

            // Returns the same instance it was given, unchanged.
            return studyInfo;
        }

        internal static CfmStudyInfo LoadStudyHeader(string studyDirectory)
        {
            // File.OpenRead throws if the directory holds no header, and callers see that
            // exception.
            using (FileStream stream = File.OpenRead(Path.Combine(studyDirectory, STUDY_HEADER_FILE_NAME)))
            {
                // Path.GetExtension below keeps the leading dot, so the flags constructor receives
                // for example ".AN".
                CfmStudyInfo studyInfo = (CfmStudyInfo)headerSerializer.ReadObject(stream);
                // The directory name is what the location's patterns see, so its flags win.
                studyInfo.StudyFlags = new CfmStudyFlags(Path.GetExtension(studyDirectory));
                return studyInfo;
            }
        }

        internal static string GetStreamDirectory(string locationRootDirectory, CfmStudyInfo studyInfo, string streamId, ECfmStudyPersistenceTarget target)
        {
            // The stream id is used verbatim as a subdirectory name.
            return Path.Combine(GetStudyDirectory(locationRootDirectory, studyInfo, target), streamId);
        }

        internal static string GetStreamFileName(DateTime start, TimeSpan duration)
        {
            // Ticks are padded to 19 digits so names sort in time order; a start of Unspecified
            // kind is treated as local before conversion. For example, 60 s of duration is
            // 600000000 ticks and is written as "0000000000600000000".
            return string.Format(CultureInfo.InvariantCulture, "{0:D19}_{1:D19}{2}", start.ToUniversalTime().Ticks, duration.Ticks, STREAM_FILE_EXTENSION);
        }

        /// <summary>
        /// The inverse of GetStreamFileName (and of the discrete item names, which add "_&lt;item id&gt;").
        /// </summary>
        internal static bool TryParseStreamFileName(string fileName, out DateTime start, out TimeSpan duration)
        {
            start = DateTime.MinValue;
            duration = TimeSpan.Zero;
            // A regular name splits into two parts and a discrete item name into three or more;
            // only the first two are parsed.
            string[] parts = Path.GetFileNameWithoutExtension(fileName).Split('_');
            long startTicks, durationTicks;
            // NumberStyles.None rejects signs and whitespace, and the extension comparison is
            // ordinal, so ".CFM" does not match.
            if (Path.GetExtension(fileName) != STREAM_FILE_EXTENSION || parts.Length < 2 ||
                !long.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out startTicks) ||
                !long.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out durationTicks))
            {
                return false;
            }
            // A parsed value beyond DateTime's tick range throws here instead of returning false.
            start = new DateTime(startTicks, DateTimeKind.Utc);
            duration = new TimeSpan(durationTicks);
            return true;
        }

        internal static string GetStreamFilePathInRegularStudy(string locationRootDirectory, CfmStudyInfo studyInfo, string streamId, DateTime startTime, TimeSpan bufferInterval, string itemId)
        {
            // Strips the extension, inserts "_<itemId>" and re-adds it, giving
            // "<start>_<duration>_<itemId>.cfm" in the regular study.
            string fileName = Path.GetFileNameWithoutExtension(GetStreamFileName(startTime, bufferInterval)) + "_" + itemId + STREAM_FILE_EXTENSION;
            return Path.Combine(GetStreamDirectory(locationRootDirectory, studyInfo, streamId, ECfmStudyPersistenceTarget.RegularStudy), fileName);
        }

        /// <summary>
        /// Removes every file of an item whatever its start and duration, and returns true if any
        /// file was deleted. When mergeFlag is set, parsable files are first loaded into one frame.
        /// Matching works only when itemId was written as the guid's default string form.
        /// </summary>
        internal static bool DeletePreviousVersionOfDiscreteStreamItem(string locationRootDirectory, CfmStudyInfo studyInfo, string streamId, Guid itemGuid, bool mergeFlag, out CfmDataFrame previousVersionOfItems)
        {
            previousVersionOfItems = null;
            string streamDirectory = GetStreamDirectory(locationRootDirectory, studyInfo, streamId, ECfmStudyPersistenceTarget.RegularStudy);
            if (!Directory.Exists(streamDirectory))
            {
                return false;
            }

            bool deleted = false;
            // Only the stream's own directory is searched, not its subdirectories.
            foreach (string filePath in Directory.GetFiles(streamDirectory, "*_" + itemGuid + STREAM_FILE_EXTENSION))
            {
                DateTime start;
                TimeSpan duration;
                if (mergeFlag && TryParseStreamFileName(filePath, out start, out duration))
                {
                    // The frame is created once, from the start of the first parsable file
                    // enumerated, and later buffers are added to it.
                    if (previousVersionOfItems == null)
                    {
                        previousVersionOfItems = new CfmDataFrame(start);
                    }
                    // The buffer is read before the delete below, because the file is gone
                    // afterwards.
                    previousVersionOfItems.AddStreamBuffer(CfmStream.FromFile(filePath, duration, true, false));
                }
                // Files are deleted even when they are not merged or their names do not parse.
                File.Delete(filePath);
                deleted = true;
            }

            return deleted;
        }

        /// <summary>
        /// Free space of the drive (mount) that holds the path; false when the path does not exist
        /// or its drive cannot be queried, as the Win32 call fails.
        /// </summary>
        internal static bool GetDiskFreeSpaceEx(string path, out ulong freeBytesAvailableToUser, out ulong totalNumberOfBytes, out ulong totalNumberOfFreeBytes)
        {
            // The outputs are zeroed first, so every false return reports zeros.
            freeBytesAvailableToUser = 0;
            totalNumberOfBytes = 0;
            totalNumberOfFreeBytes = 0;
            try
            {
                if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
                {
                    return false;
                }

                // Normalizing the path lets the prefix test below work with relative input.
                string fullPath = Path.GetFullPath(path);
                DriveInfo drive = null;
                // The longest matching root wins, so a volume mounted at "D:\data\" is chosen over
                // "D:\" for "D:\data\loc".
                foreach (DriveInfo candidate in DriveInfo.GetDrives())
                {
                    string root = candidate.RootDirectory.FullName;
                    // The boundary check keeps a root such as "D:\dat" from matching "D:\data".
                    bool contains = fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase) &&
                                    (fullPath.Length == root.Length || root.EndsWith(Path.DirectorySeparatorChar.ToString()) || fullPath[root.Length] == Path.DirectorySeparatorChar);
                    if (contains && (drive == null || root.Length > drive.RootDirectory.FullName.Length))
                    {
                        drive = candidate;
                    }
                }
                // Size properties are read only from a ready drive.
                if (drive == null || !drive.IsReady)
                {
                    return false;
                }

                freeBytesAvailableToUser = (ulong)drive.AvailableFreeSpace;
                totalNumberOfBytes = (ulong)drive.TotalSize;
                totalNumberOfFreeBytes = (ulong)drive.TotalFreeSpace;
                return true;
            }
            catch (Exception ex)
            {
                log.Debug("Free space query failed for {0} <<{1}>>", path, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Counts the study directories that match the pattern: size of their files, total period
        /// (first file start to last file end over all streams) and recording period (sum of the
        /// file durations of the given stream). Stops early when either event is set. The totals
        /// are null when the location cannot be listed.
        /// </summary>
        internal static void GatherStudiesStatistics(ManualResetEvent stopWatcherEvent, ManualResetEvent hostingStopEvent, string locationPath, string studyDirPattern,
                                                     string streamToCalculateStudyRecordingPeriod, out int? numberOfStudies, out long? totalStudiesSpaceBytes,
                                                     out Dictionary<Guid, CfmStudyAddOnStatistics> statisticsByStudy)
        {
            // Null totals mean the location could not be listed; the dictionary is always returned
            // non-null.
            numberOfStudies = null;
            totalStudiesSpaceBytes = null;
            statisticsByStudy = new Dictionary<Guid, CfmStudyAddOnStatistics>();

            DirectoryInfo[] studyDirectories;
            try
            {
                studyDirectories = new DirectoryInfo(locationPath).GetDirectories(studyDirPattern);
            }
            catch (Exception ex)
            {
                log.Debug("Cannot list studies of {0} <<{1}>>", locationPath, ex.Message);
                return;
            }

            // Once listing succeeds, an empty location reports 0 and 0 rather than null.
            numberOfStudies = 0;
            totalStudiesSpaceBytes = 0;
            foreach (DirectoryInfo studyDirectory in studyDirectories)
            {
                // WaitOne(0) polls without blocking, and counts gathered up to that point are
                // still returned.
                if (stopWatcherEvent.WaitOne(0) || hostingStopEvent.WaitOne(0))
                {
                    break;
                }

                Guid studyGuid;
                // For example, "_<guid>.AN" becomes "<guid>"; directories whose names do not parse
                // are skipped and not counted.
                if (!Guid.TryParse(Path.GetFileNameWithoutExtension(studyDirectory.Name).Substring(1), out studyGuid))
                {
                    continue;
                }

                CfmStudyAddOnStatistics statistics = new CfmStudyAddOnStatistics();
                try
                {
                    // If no file name parses, last never exceeds first and the total period keeps
                    // its default.
                    DateTime first = DateTime.MaxValue, last = DateTime.MinValue;
                    // The walk is recursive, so the size includes the header and every stream
                    // subdirectory.
                    foreach (FileInfo file in studyDirectory.GetFiles("*", SearchOption.AllDirectories))
                    {
                        statistics.ApproximateStudySizeBytes += file.Length;

                        DateTime start;
                        TimeSpan duration;
                        if (TryParseStreamFileName(file.Name, out start, out duration))
                        {
                            if (start < first) first = start;
                            if (start + duration > last) last = start + duration;
                            // Only files whose directory name equals the given stream id count,
                            // and gaps are excluded. For example, files covering 0–60 s and
                            // 120–180 s give a recording period of 120 s but a total period of 180
                            // s.
                            if (file.Directory.Name == streamToCalculateStudyRecordingPeriod)
                            {
                                statistics.ApproximateStudyRecordingPeriod += duration;
                            }
                        }
                    }
                    if (last > first)
                    {
                        statistics.ApproximateTotalStudyPeriod = last - first;
                    }
                }
                catch (Exception ex)
                {
                    // A failure part-way through keeps the partial sums, and the study is still
                    // counted below.
                    log.Debug("Cannot gather statistics of {0} <<{1}>>", studyDirectory.FullName, ex.Message);
                }

                numberOfStudies++;
                totalStudiesSpaceBytes += statistics.ApproximateStudySizeBytes;
                // If two matched directories share a guid, both add to the count and size, but
                // only the later entry is kept here.
                statisticsByStudy[studyGuid] = statistics;
            }
        }
    }
}
