/*
 * Tests the ICfmLocation service of a server with no headbox implementation. xUnit builds a new
 * class instance for each test, so each test gets a fresh initialized location session, and
 * Dispose closes the fixture's clients. Studies are created through short ICfmStudy sessions.
 * Trash and archive operations are then checked both through the service and through the study
 * directory name, whose two-letter extension holds the lifetime and archive flags. The last tests
 * call CfmFileSystemUtilities, CfmStudyAccessMatrix and the fixture's CfmLocation directly, using
 * extra servers on Port + 50 and + 51.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using CfmServer;
using CfmServer.Storage;
using CfmShared.Data;
using CfmShared.Exceptions;
using CfmShared.SharedSettings;
using Xunit;

namespace CfmTests
{
    /// <summary>
    /// CfmServer, ICfmLocation: a client on localhost against the server as Main starts it.
    /// </summary>
    [Collection("CfmShared machine-wide files")]
    public class ServerLocationTests : IClassFixture<ServerLocationTests.Server>, IDisposable
    {
        public class Server : ServerFixture
        {
            /// <summary>
            /// The empty implementation name means no headbox, and false means the location is
            /// writable.
            /// </summary>
            public Server() : base(27201, false, "", ECfmLocationType.LocalHardDrive) { }
        }

        private readonly ServerFixture server;
        private readonly RecordingCallback callback = new RecordingCallback();
        private readonly ICfmLocation location;

        public ServerLocationTests(Server server)
        {
            this.server = server;
            location = server.Connect<ICfmLocation>(callback);
            // Initialize comes before any test so this session receives the StudiesListChanged and
            // LocationInfoChanged callbacks that are checked later.
            location.Initialize();
        }

        public void Dispose()
        {
            // The server outlives each test, so the sessions opened through it are closed here.
            server.CloseClients();
        }

        /// <summary>
        /// A study created through ICfmStudy, as a bedside creates it; the study session is closed.
        /// </summary>
        private CfmStudyInfo CreateStudy(string lastName)
        {
            // The study session is closed at once, which leaves the study on disk for the location
            // operations.
            ICfmStudy study = server.Connect<ICfmStudy>(new RecordingCallback());
            CfmStudyInfo info = study.CreateStudy(new CfmStudyInfo(ECfmStudyOrigin.Original) { LastName = lastName });
            study.CloseStudy();
            return info;
        }

        private string StudyDirectory(Guid guid)
        {
            // Study directories are named "_", then the guid, then a two-letter flag extension.
            // Single requires exactly one such directory.
            return Directory.GetDirectories(server.Folder, "_" + guid + ".*").Single();
        }

        [Fact]
        public void LocationInfoAndFreeSpace()
        {
            Assert.Equal(ECfmLocationMediumState.Present, location.GetMediumState());
            CfmLocationInfo info = location.GetLocationInfo();
            Assert.Equal("Test location", info.Description);
            Assert.True(location.GetFreeSpaceBytes() > 0);
            Assert.True(info.TotalLocationAvailableSpaceBytes > 0);
        }

        [Fact]
        public void ASecondServerOnATakenPortRunsOnWithoutTheLocation()
        {
            // A second server on the same port exposes no location, and the first one keeps
            // answering.
            using (var second = new ServerFixture(server.Port, false, "", ECfmLocationType.LocalHardDrive))
                Assert.Throws<ArgumentOutOfRangeException>(() => second.Location);
            Assert.True(location.GetFreeSpaceBytes() > 0);
        }

        [Fact]
        public void StudiesOfANetworkShareAreListedWhenItsFolderAppears()
        {
            using (ServerFixture share = new ServerFixture(server.Port + 50, false, "", ECfmLocationType.NetworkShare))
            {
                RecordingCallback shareCallback = new RecordingCallback();
                ICfmLocation shareLocation = share.Connect<ICfmLocation>(shareCallback);
                shareLocation.Initialize();
                // The share's folder does not exist yet, so the medium is reported Absent.
                Assert.Equal(ECfmLocationMediumState.Absent, shareLocation.GetMediumState());

                CfmStudyInfo info = new CfmStudyInfo(ECfmStudyOrigin.Original) { LastName = "Share" };
                // Writing a study header creates the folder, and the location notices this through
                // polling.
                CfmFileSystemUtilities.PersistStudyHeader(share.Folder, info, ECfmStudyPersistenceTarget.RegularStudy);

                ServerFixture.WaitUntil(() => shareLocation.GetMediumState() == ECfmLocationMediumState.Present);
                Assert.Equal("Share", shareLocation.GetStudyInfoByGuid(info.Guid).LastName);
                Assert.Contains(shareLocation.GetStudies(), s => s.Guid == info.Guid);

                // Deleting the folder returns the share to Absent and empties the study list.
                Directory.Delete(share.Folder, true);
                ServerFixture.WaitUntil(() => shareLocation.GetMediumState() == ECfmLocationMediumState.Absent);
                Assert.Empty(shareLocation.GetStudies());
            }
        }

        [Fact]
        public void TrashAndRestore()
        {
            CfmStudyInfo info = CreateStudy("Trash");
            location.SendToTrash(info.Guid);
            Assert.Equal(ECfmStudyFlagLifetime.Trashed, location.GetStudyInfoByGuid(info.Guid).StudyFlags.LifetimeFlag);
            // The first letter of the extension is the lifetime (A active, T trashed) and the
            // second is the archive flag (N or Q). Trashing turns .AN into .TN, and restoring
            // turns it back.
            Assert.EndsWith(".TN", StudyDirectory(info.Guid));

            location.RestoreFromTrash(info.Guid);
            Assert.Equal(ECfmStudyFlagLifetime.Active, location.GetStudyInfoByGuid(info.Guid).StudyFlags.LifetimeFlag);
            Assert.EndsWith(".AN", StudyDirectory(info.Guid));
        }

        [Fact]
        public void DeleteFromTrash()
        {
            CfmStudyInfo info = CreateStudy("Delete");
            location.SendToTrash(info.Guid);
            location.DeleteFromTrash(info.Guid);

            // Deleting removes the "_" directory, and one "~"-prefixed directory ending in .TN is
            // left behind.
            Assert.Null(location.GetStudyInfoByGuid(info.Guid));
            Assert.Empty(Directory.GetDirectories(server.Folder, "_" + info.Guid + ".*"));
            Assert.Single(Directory.GetDirectories(server.Folder, "~*" + info.Guid + ".TN"));
        }

        [Fact]
        public void ArchiveQueue()
        {
            CfmStudyInfo info = CreateStudy("Archive");
            location.AddToArchiveQueue(info.Guid);
            Assert.Contains(location.GetArchiveQueue(), s => s.Guid == info.Guid);
            Assert.EndsWith(".AQ", StudyDirectory(info.Guid));

            location.RemoveFromArchiveQueue(info.Guid);
            Assert.DoesNotContain(location.GetArchiveQueue(), s => s.Guid == info.Guid);
            Assert.EndsWith(".AN", StudyDirectory(info.Guid));
        }

        [Fact]
        public void Snapshot()
        {
            byte[] png;
            using (Bitmap bitmap = new Bitmap(40, 30))
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.SetPixel(3, 4, Color.Red);
                bitmap.Save(stream, ImageFormat.Png);
                png = stream.ToArray();
            }

            // The returned name is relative to the location folder. The pixel check shows the PNG
            // bytes were kept intact.
            string name = location.SaveSnapshot(png, "bed 4");

            using (Stream file = File.OpenRead(Path.Combine(server.Folder, name)))
            using (Bitmap saved = new Bitmap(file))
            {
                Assert.Equal(40, saved.Width);
                Assert.Equal(Color.Red.ToArgb(), saved.GetPixel(3, 4).ToArgb());
            }
        }

        [Fact]
        public void ReportDataIsWrittenToANewFileOrAppendedToTheLastOne()
        {
            byte[] data = { 1, 2, 3, 4, 5, 6 };
            // The arguments after the name act as offset, count and a new-file flag. Offset 1 and
            // count 3 write 2, 3, 4. Appending offset 4 and count 2 adds 5, 6 to the same file.
            // Offset 0 and count 1 with the flag set start a second file holding 1.
            string first = location.SaveReportData(DateTime.Now, data, "report", 1, 3, true, ECfmReportFileType.CSV);
            string appended = location.SaveReportData(DateTime.Now, data, "report", 4, 2, false, ECfmReportFileType.CSV);
            string second = location.SaveReportData(DateTime.Now, data, "report", 0, 1, true, ECfmReportFileType.CSV);

            Assert.Equal(first, appended);
            Assert.NotEqual(first, second);
            Assert.Equal(new byte[] { 2, 3, 4, 5, 6 }, File.ReadAllBytes(Path.Combine(server.Folder, first)));
            Assert.Equal(new byte[] { 1 }, File.ReadAllBytes(Path.Combine(server.Folder, second)));
        }

        [Fact]
        public void CallbacksReachEveryInitializedSession()
        {
            RecordingCallback other = new RecordingCallback();
            ICfmLocation otherLocation = server.Connect<ICfmLocation>(other);
            otherLocation.Initialize();

            CfmStudyInfo info = CreateStudy("Callbacks");

            // Both sessions must be notified, and the other session's latest list must contain the
            // new study.
            ServerFixture.WaitUntil(() => callback.Count("StudiesListChanged") > 0 && other.Count("StudiesListChanged") > 0);
            ServerFixture.WaitUntil(() => other.Last<CfmStudyInfo[]>("StudiesListChanged").Any(s => s.Guid == info.Guid));
            ServerFixture.WaitUntil(() => other.Count("LocationInfoChanged") > 0);

            // A session that went away is dropped, and the others still hear.
            ((ICommunicationObject)otherLocation).Abort();
            int before = callback.Count("StudiesListChanged");
            location.SendToTrash(info.Guid);
            ServerFixture.WaitUntil(() => callback.Count("StudiesListChanged") > before);
        }

        // The rules underneath

        [Fact]
        public void StudyDirectoryNamesCarryTheFlagsTheWatcherPatternsExpect()
        {
            CfmStudyInfo info = new CfmStudyInfo(ECfmStudyOrigin.Original);
            info.StudyFlags = new CfmStudyFlags(ECfmStudyFlagLifetime.Trashed, ECfmStudyFlagArchive.Queued);
            string directory = CfmFileSystemUtilities.GetStudyDirectory(server.Folder, info, ECfmStudyPersistenceTarget.RegularStudy);

            // Trashed and Queued give the extension .TQ, and parsing that extension gives back
            // both flags.
            Assert.Equal("_" + info.Guid + ".TQ", Path.GetFileName(directory));
            CfmStudyFlags back = new CfmStudyFlags(Path.GetExtension(directory));
            Assert.Equal(ECfmStudyFlagLifetime.Trashed, back.LifetimeFlag);
            Assert.Equal(ECfmStudyFlagArchive.Queued, back.ArchiveFlag);
            // A destination study directory starts with "+" instead of "_".
            Assert.StartsWith("+", Path.GetFileName(CfmFileSystemUtilities.GetStudyDirectory(server.Folder, info, ECfmStudyPersistenceTarget.DestinationStudy)));
        }

        [Fact]
        public void AccessMatrixLetsReviewersJoinAWriterButNoSecondWriterOrArchiver()
        {
            // A clinical reviewer may join a writer. A second writer, and an archiver joining a
            // writer or a clinical session, are refused, while an export may join an archiver.
            Assert.True(CfmStudyAccessMatrix.CanConnect(ECfmStudyAccessLevel.Writer, ECfmStudyAccessLevel.Clinical));
            Assert.False(CfmStudyAccessMatrix.CanConnect(ECfmStudyAccessLevel.Writer, ECfmStudyAccessLevel.Writer));
            Assert.False(CfmStudyAccessMatrix.CanConnect(ECfmStudyAccessLevel.Writer, ECfmStudyAccessLevel.Archiver));
            Assert.False(CfmStudyAccessMatrix.CanConnect(ECfmStudyAccessLevel.Clinical, ECfmStudyAccessLevel.Archiver));
            Assert.True(CfmStudyAccessMatrix.CanConnect(ECfmStudyAccessLevel.Archiver, ECfmStudyAccessLevel.Export));
        }

        [Fact]
        public void AReadonlyLocationRefusesChangesWithTheDeclaredFaults()
        {
            // The readonly flag is true here. Calls go to the CfmLocation object directly, and
            // they still raise the declared FaultException types.
            using (ServerFixture readonlyServer = new ServerFixture(server.Port + 51, true, "", ECfmLocationType.LocalHardDrive))
            {
                CfmLocation readonlyLocation = readonlyServer.Location;
                Assert.Throws<FaultException<CfmExceptionReadonlyMedium>>(() => readonlyLocation.SaveSnapshot(new byte[1], "x"));
                Assert.Throws<FaultException<CfmExceptionReadonlyMedium>>(() => readonlyLocation.SaveReportData(DateTime.Now, new byte[1], "x", 0, 1, true, ECfmReportFileType.XML));
                Assert.Throws<FaultException<CfmExceptionReadonlyAccessError>>(() => readonlyLocation.SendToTrash(Guid.NewGuid()));
                Assert.Throws<FaultException<CfmExceptionReadonlyAccessError>>(() => readonlyLocation.DeleteFromTrash(Guid.NewGuid()));
                // None of the refused calls left a file behind.
                Assert.Empty(Directory.GetFiles(readonlyServer.Folder));
            }
        }

        [Fact]
        public void DeleteFromTrashRefusesAStudyThatIsNotTrashed()
        {
            CfmStudyInfo info = CreateStudy("Active");
            // Deleting an active study from the trash is refused, and the study stays listed.
            Assert.Throws<FaultException<CfmExceptionCannotDeleteStudy>>(() => server.Location.DeleteFromTrash(info.Guid));
            Assert.NotNull(location.GetStudyInfoByGuid(info.Guid));
        }

        [Fact]
        public void StatisticsStopOnTheStopEvent()
        {
            // One study gets two TimelineCfm files, one starting at 0 s lasting 600 s and one
            // starting at 900 s lasting 60 s.
            string folder = Path.Combine(server.Folder, "statistics");
            CfmStudyInfo info = new CfmStudyInfo(ECfmStudyOrigin.Original);
            CfmFileSystemUtilities.PersistStudyHeader(folder, info, ECfmStudyPersistenceTarget.RegularStudy);
            string stream = CfmFileSystemUtilities.GetStreamDirectory(folder, info, "TimelineCfm", ECfmStudyPersistenceTarget.RegularStudy);
            Directory.CreateDirectory(stream);
            DateTime start = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            File.WriteAllBytes(Path.Combine(stream, CfmFileSystemUtilities.GetStreamFileName(start, TimeSpan.FromSeconds(600))), new byte[10]);
            File.WriteAllBytes(Path.Combine(stream, CfmFileSystemUtilities.GetStreamFileName(start.AddSeconds(900), TimeSpan.FromSeconds(60))), new byte[5]);

            int? count;
            long? bytes;
            System.Collections.Generic.Dictionary<Guid, CfmStudyAddOnStatistics> byStudy;
            CfmFileSystemUtilities.GatherStudiesStatistics(new ManualResetEvent(false), new ManualResetEvent(false), folder, "_*.A?", "TimelineCfm", out count, out bytes, out byStudy);
            Assert.Equal(1, count);
            // The recording period adds the file lengths, 600 + 60 = 660 s. The total period runs
            // from the first start to the last end, 0 to 960 s.
            Assert.Equal(TimeSpan.FromSeconds(660), byStudy[info.Guid].ApproximateStudyRecordingPeriod);
            Assert.Equal(TimeSpan.FromSeconds(960), byStudy[info.Guid].ApproximateTotalStudyPeriod);
            Assert.Equal(bytes, byStudy[info.Guid].ApproximateStudySizeBytes);
            // The total is more than the 15 stream bytes, so the study's other files count too.
            Assert.True(bytes > 15);

            // With the second event already set, gathering stops before counting anything.
            CfmFileSystemUtilities.GatherStudiesStatistics(new ManualResetEvent(false), new ManualResetEvent(true), folder, "_*.A?", "TimelineCfm", out count, out bytes, out byStudy);
            Assert.Equal(0, count);
            Assert.Empty(byStudy);
            // The "_*.T?" pattern matches only trashed studies, so the active study is not
            // counted.
            CfmFileSystemUtilities.GatherStudiesStatistics(new ManualResetEvent(false), new ManualResetEvent(false), folder, "_*.T?", "TimelineCfm", out count, out bytes, out byStudy);
            Assert.Equal(0, count);
        }
    }
}
