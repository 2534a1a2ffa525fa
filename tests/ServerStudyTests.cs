/*
 * Tests a running study server end to end, opening WCF client sessions on localhost against one
 * server that a shared class fixture starts. xUnit builds a new test class instance for every
 * test, so each test gets its own writer session and a new study, and Dispose closes every client
 * the fixture opened. Because the server is shared by all tests in the class, studies pile up in
 * one folder and each test finds its own by Guid. Notifications to callbacks arrive
 * asynchronously, so tests poll with ServerFixture.WaitUntil before they count them. The tests at
 * the end check the file-naming and versioning rules of the storage layer directly.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using CfmServer.Storage;
using CfmShared.Data;
using CfmShared.SharedSettings;
using CfmShared.Streams;
using Xunit;
using CfmServer;

namespace CfmTests
{
    /// <summary>
    /// CfmServer, ICfmStudy: clients on localhost against the server as Main starts it.
    /// </summary>
    [Collection("CfmShared machine-wide files")]
    public class ServerStudyTests : IClassFixture<ServerStudyTests.Server>, IDisposable
    {
        /// <summary>
        /// xUnit creates one instance of this fixture for the whole class; it fixes the server to
        /// port 27301 and a local hard drive location.
        /// </summary>
        public class Server : ServerFixture
        {
            public Server() : base(27301, false, "", ECfmLocationType.LocalHardDrive) { }
        }

        private readonly Server server;
        /// <summary>
        /// Records every callback the server sends to the writer session, so tests can count and
        /// inspect notifications by name.
        /// </summary>
        private readonly RecordingCallback writerCallback = new RecordingCallback();
        private readonly ICfmStudy writer;
        private readonly CfmStudyInfo study;

        /// <summary>
        /// Runs before every test. It connects a fresh writer and creates a study with an Original
        /// origin, and its Guid is what the tests later open, list or copy.
        /// </summary>
        public ServerStudyTests(Server server)
        {
            this.server = server;
            writer = server.Connect<ICfmStudy>(writerCallback);
            study = writer.CreateStudy(new CfmStudyInfo(ECfmStudyOrigin.Original) { LastName = "Writer", FirstName = "Anna", RecordId = "R1" });
        }

        /// <summary>
        /// Closes every client connected through the fixture, including sessions a test opened
        /// itself, so a study still held by one test does not carry over to the next.
        /// </summary>
        public void Dispose()
        {
            server.CloseClients();
        }

        /// <summary>
        /// Builds a one-second marker at the given time and wraps it in a frame stamped with the
        /// same time. The marker comes back through the out parameter so callers can compare its
        /// Guid with what is read back.
        /// </summary>
        private static CfmDataFrame Marker(DateTime time, string name, out CfmStreamMarkers marker)
        {
            marker = new CfmStreamMarkers(new CfmTimeInterval(time, TimeSpan.FromSeconds(1)), 0, new CfmMarkerData(name));
            CfmDataFrame frame = new CfmDataFrame(time);
            frame.AddStreamBuffer(marker);
            return frame;
        }

        [Fact]
        public void CreatedStudyIsListed()
        {
            // A location session must be initialized before it can list studies.
            ICfmLocation location = server.Connect<ICfmLocation>(new RecordingCallback());
            location.Initialize();
            CfmStudyInfo listed = location.GetStudies().Single(s => s.Guid == study.Guid);
            Assert.Equal("Writer", listed.LastName);
            Assert.Equal(ECfmTransientStudyConnectionState.WriterConnected, writer.GetStudyInfo().StudyConnectionState);
            // The study folder is named "_" plus the Guid plus ".AN"; "AN" is the default
            // study-flag string checked in SharedTests.
            Assert.Single(Directory.GetDirectories(server.Folder, "_" + study.Guid + ".AN"));
        }

        [Fact]
        public void ASecondSessionIsRefusedAtALevelTheMatrixForbids()
        {
            ICfmStudy archiver = server.Connect<ICfmStudy>(new RecordingCallback(), TimeSpan.FromSeconds(3));
            // While the writer holds the study, opening it at Archiver level must fail.
            Assert.ThrowsAny<Exception>(() => archiver.OpenSourceStudy(study.Guid, ECfmStudyAccessLevel.Archiver));

            RecordingCallback readerCallback = new RecordingCallback();
            ICfmStudy reader = server.Connect<ICfmStudy>(readerCallback);
            // A review session is still accepted, and the state it sees combines both the writer
            // and the review flags.
            CfmStudyInfo opened = reader.OpenStudy(study.Guid, ECfmStudyDataSubscriptionType.StreamingData);
            Assert.Equal(ECfmTransientStudyConnectionState.WriterConnected | ECfmTransientStudyConnectionState.ReviewConnected, opened.StudyConnectionState);
            Assert.Equal(1, reader.GetNumberOfExternalConnections());
            // The writer hears about the new connection only through an asynchronous callback, so
            // the test polls rather than asserting at once.
            ServerFixture.WaitUntil(() => writerCallback.Count("NumberOfExternalConnectionsChanged") > 0);
        }

        [Fact]
        public void UpdatedInfoReachesTheReaders()
        {
            RecordingCallback readerCallback = new RecordingCallback();
            ICfmStudy reader = server.Connect<ICfmStudy>(readerCallback);
            reader.OpenStudy(study.Guid, ECfmStudyDataSubscriptionType.StreamingData);

            CfmStudyInfo info = writer.GetStudyInfo();
            info.Comment = "twins";
            // UpdateStudyInfo returns the stored info, so the new comment shows up in its result.
            Assert.Equal("twins", writer.UpdateStudyInfo(info).Comment);

            // Readers get the change by callback, which may come after UpdateStudyInfo returns.
            ServerFixture.WaitUntil(() => readerCallback.Count("StudyInfoChanged") > 0);
            Assert.Equal("twins", readerCallback.Last<CfmStudyInfo>("StudyInfoChanged").Comment);
            Assert.Equal("twins", reader.GetStudyInfo().Comment);
        }

        [Fact]
        public void MarkerIsReadBackThroughTheStudyContent()
        {
            // A fixed UTC time lets the file interval start be compared exactly with what was
            // written.
            DateTime time = new DateTime(2024, 3, 1, 10, 0, 0, DateTimeKind.Utc);
            CfmStreamMarkers marker;
            writer.CreateDiscreteStreamItems(Marker(time, "seizure?", out marker));

            // DateTime.MinValue as the time argument lists every file of the named stream.
            CfmDataStreamContentItemInfo markers = writer.GetStudyContent(new[] { "StudyMarkers" }, DateTime.MinValue).StreamsInfo.Single();
            CfmDataStreamFileInfo file = markers.StreamFiles.Single();
            Assert.Equal(time, file.FileTimeInterval.Start);
            // The file interval takes its start and period from the marker's one-second interval.
            Assert.Equal(TimeSpan.FromSeconds(1), file.FileTimeInterval.Period);

            CfmStreamMarkers read = (CfmStreamMarkers)writer.GetStudyDataForFile("StudyMarkers", file).Single();
            Assert.Equal(marker.Guid, read.Guid);
            Assert.Equal("seizure?", read.MarkerData.Name);
            // Given a time one hour after the marker, the stream is still listed but with no
            // files, so the time argument filters files out.
            Assert.Empty(writer.GetStudyContent(new[] { "StudyMarkers" }, time.AddHours(1)).StreamsInfo.Single().StreamFiles);
        }

        [Fact]
        public void AlertIsSetListedAndCleared()
        {
            writer.SetAlert(new CfmAlertItemOperationMode(ECfmAlertLevel.Warning, ECfmOperationModeSubstage.Review));
            // Only the operation-mode alert is checked by type, because the list may hold other
            // alert kinds.
            Assert.Equal(ECfmAlertLevel.Warning, writer.GetAlerts().OfType<CfmAlertItemOperationMode>().Single().AlertLevel);
            ServerFixture.WaitUntil(() => writerCallback.Count("AlertChanged") > 0);

            writer.ClearAlerts();
            // Clearing keeps the alerts in the list and drops each of them to Information.
            Assert.All(writer.GetAlerts(), alert => Assert.Equal(ECfmAlertLevel.Information, alert.AlertLevel));
        }

        [Fact]
        public void StudyIsCopiedThroughADestinationStudy()
        {
            CfmStreamMarkers marker;
            // The writer stores a marker and then closes the study before a source session opens
            // it at Export level.
            writer.CreateDiscreteStreamItems(Marker(DateTime.UtcNow, "copied", out marker));
            writer.CloseStudy();
            ICfmStudy source = server.Connect<ICfmStudy>(new RecordingCallback());
            CfmStudyInfo original = source.OpenSourceStudy(study.Guid, ECfmStudyAccessLevel.Export);
            // A null stream filter lists all streams, so the markers stream is picked out by id.
            CfmDataStreamFileInfo file = source.GetStudyContent(null, DateTime.MinValue).StreamsInfo.Single(s => s.StreamId == "StudyMarkers").StreamFiles.Single();
            // The raw file bytes are copied unchanged into the destination under the same file
            // info.
            byte[] content = source.ReadFile("StudyMarkers", file);

            ICfmStudy copy = server.Connect<ICfmStudy>(new RecordingCallback());
            original.DateOfBirthUtc = new DateTime(2024, 2, 29, 0, 0, 0, DateTimeKind.Utc);
            // With these flags the destination gets a new Guid, its last name comes back as
            // "XXXXXX", the date of birth set just above is not carried over, and the source is
            // recorded as its only ancestor.
            CfmStudyInfo destination = copy.CreateDestinationStudy(original, ECfmStudyOrigin.CopyDestination, false, true);
            Assert.NotEqual(study.Guid, destination.Guid);
            Assert.Equal("XXXXXX", destination.LastName);
            Assert.Null(destination.DateOfBirthUtc);
            Assert.Equal(study.Guid, destination.Ancestors.Single().StudyGuid);
            copy.WriteFile("StudyMarkers", file, content);
            Assert.True(copy.StreamExists("StudyMarkers"));
            // Closing with true keeps the destination; the second destination below is closed with
            // false and is expected to vanish.
            copy.CloseDestinationStudy(true);

            ICfmStudy failed = server.Connect<ICfmStudy>(new RecordingCallback());
            CfmStudyInfo discarded = failed.CreateDestinationStudy(original, ECfmStudyOrigin.CopyDestination, false, false);
            failed.WriteFile("StudyMarkers", file, content);
            failed.CloseDestinationStudy(false);
            source.CloseStudy();

            ICfmLocation location = server.Connect<ICfmLocation>(new RecordingCallback());
            location.Initialize();
            // A newly kept study may not be listed at once, so the test polls the location.
            ServerFixture.WaitUntil(() => location.GetStudyInfoByGuid(destination.Guid) != null);
            ICfmStudy reader = server.Connect<ICfmStudy>(new RecordingCallback());
            // A None subscription is enough to read stored content.
            reader.OpenStudy(destination.Guid, ECfmStudyDataSubscriptionType.None);
            CfmDataStreamFileInfo copied = reader.GetStudyContent(null, DateTime.MinValue).StreamsInfo.Single().StreamFiles.Single();
            Assert.Equal("copied", ((CfmStreamMarkers)reader.GetStudyDataForFile("StudyMarkers", copied).Single()).MarkerData.Name);

            Assert.Null(location.GetStudyInfoByGuid(discarded.Guid));
            // The "?" pattern matches any single leading character before the Guid and any
            // extension, so the folder must be gone whatever flags it carried.
            ServerFixture.WaitUntil(() => Directory.GetDirectories(server.Folder, "?" + discarded.Guid + ".*").Length == 0);
        }

        // The rules underneath

        [Fact]
        public void StreamFileNamesRoundTripStartAndDuration()
        {
            // Ticks finer than a millisecond check that the file name keeps full tick precision,
            // and 600.5 seconds checks a fractional duration.
            DateTime start = new DateTime(2024, 2, 29, 23, 59, 59, 123, DateTimeKind.Utc).AddTicks(4567);
            string name = CfmFileSystemUtilities.GetStreamFileName(start, TimeSpan.FromSeconds(600.5));
            DateTime parsedStart;
            TimeSpan parsedDuration;
            Assert.True(CfmFileSystemUtilities.TryParseStreamFileName(name, out parsedStart, out parsedDuration));
            Assert.Equal(start, parsedStart);
            Assert.Equal(DateTimeKind.Utc, parsedStart.Kind);
            Assert.Equal(TimeSpan.FromSeconds(600.5), parsedDuration);
            // Names sort by ordinal comparison in start order, even when the later file has zero
            // duration.
            Assert.True(string.CompareOrdinal(name, CfmFileSystemUtilities.GetStreamFileName(start.AddSeconds(1), TimeSpan.Zero)) < 0);
            // The study header file name must not parse as a stream file name.
            Assert.False(CfmFileSystemUtilities.TryParseStreamFileName(CfmFileSystemUtilities.STUDY_HEADER_FILE_NAME, out parsedStart, out parsedDuration));

            CfmStudyInfo info = new CfmStudyInfo(ECfmStudyOrigin.Original);
            // A full path produced for a regular study also parses, so the parser works on paths
            // and not only on bare names.
            string item = CfmFileSystemUtilities.GetStreamFilePathInRegularStudy(server.Folder, info, "StudyMarkers", start, TimeSpan.FromSeconds(2), Guid.Empty.ToString());
            Assert.True(CfmFileSystemUtilities.TryParseStreamFileName(item, out parsedStart, out parsedDuration));
            Assert.Equal(TimeSpan.FromSeconds(2), parsedDuration);
        }

        [Fact]
        public void ASecondVersionOfAnItemReplacesTheFirst()
        {
            DateTime time = new DateTime(2024, 3, 2, 8, 0, 0, DateTimeKind.Utc);
            CfmStreamMarkers first;
            CfmDataFrame frame = Marker(time, "first", out first);
            writer.CreateDiscreteStreamItems(frame);
            // The copy constructor keeps the first marker's Guid, so the second write is a new
            // version of the same item.
            CfmStreamMarkers second = new CfmStreamMarkers(first) { MarkerData = new CfmMarkerData("second") };
            CfmDataFrame again = new CfmDataFrame(time);
            again.AddStreamBuffer(second);
            writer.CreateDiscreteStreamItems(again);

            // Two writes of one Guid raise one Created and one Changed notification; the test
            // waits for Changed, and by then Created has been counted.
            ServerFixture.WaitUntil(() => writerCallback.Count("DiscreteStreamElementChanged") == 1);
            Assert.Equal(1, writerCallback.Count("DiscreteStreamElementCreated"));
            CfmDataStreamFileInfo file = writer.GetStudyContent(new[] { "StudyMarkers" }, DateTime.MinValue).StreamsInfo.Single().StreamFiles.Single();
            CfmStreamMarkers read = (CfmStreamMarkers)writer.GetStudyDataForFile("StudyMarkers", file).Single();
            // Only the newer version is stored; the single file holds "second".
            Assert.Equal("second", read.MarkerData.Name);

            // Deleting by the frame removes the item, and the stream is left with no files.
            writer.DeleteDiscreteStreamItems(again);
            Assert.Empty(writer.GetStudyContent(new[] { "StudyMarkers" }, DateTime.MinValue).StreamsInfo.Single().StreamFiles);
        }

        [Fact]
        public void MergePolicyHandsThePreviousVersionBackAndReplaceDoesNot()
        {
            CfmStudyInfo info = new CfmStudyInfo(ECfmStudyOrigin.Original);
            string folder = Path.Combine(server.Folder, "policy");
            CfmStreamMarkers marker = new CfmStreamMarkers(new CfmTimeInterval(DateTime.UtcNow, TimeSpan.Zero), 0, new CfmMarkerData("old"));
            foreach (bool merge in new[] { true, false })
            {
                // The path is built from the stream id, start, interval and Guid, the same values
                // the delete call uses to find the file.
                string path = CfmFileSystemUtilities.GetStreamFilePathInRegularStudy(folder, info, marker.StreamId, marker.StartTime, marker.BufferInterval, marker.Guid.ToString());
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // The file is written directly, with no server, because each pass deletes it.
                using (BinaryWriter binaryWriter = CfmStream.PrepareForSavingData(path, marker))
                    marker.WriteData(binaryWriter);

                CfmDataFrame previous;
                // With merge true the deleted version comes back as a frame; with merge false
                // previous is null. In both cases the method returns true and the file is removed.
                Assert.True(CfmFileSystemUtilities.DeletePreviousVersionOfDiscreteStreamItem(folder, info, marker.StreamId, marker.Guid, merge, out previous));
                Assert.False(File.Exists(path));
                if (merge)
                    Assert.Equal("old", ((CfmStreamMarkers)previous.Single()).MarkerData.Name);
                else
                    Assert.Null(previous);
            }
            CfmDataFrame none;
            // Once no version is left, the method returns false.
            Assert.False(CfmFileSystemUtilities.DeletePreviousVersionOfDiscreteStreamItem(folder, info, marker.StreamId, marker.Guid, true, out none));
        }

        [Fact]
        public void ASourceSessionCannotChangeTheStudy()
        {
            // The writer closes so that source sessions at Export level can open the study.
            writer.CloseStudy();
            ICfmStudy source = server.Connect<ICfmStudy>(new RecordingCallback(), TimeSpan.FromSeconds(3));
            CfmStudyInfo info = source.OpenSourceStudy(study.Guid, ECfmStudyAccessLevel.Export);
            info.Comment = "changed";
            CfmStreamMarkers marker;
            CfmDataFrame frame = Marker(DateTime.UtcNow, "m", out marker);

            Assert.ThrowsAny<Exception>(() => source.UpdateStudyInfo(info));
            // A separate source session tries the write, so each refusal is checked on a session
            // that has not already thrown.
            ICfmStudy source2 = server.Connect<ICfmStudy>(new RecordingCallback(), TimeSpan.FromSeconds(3));
            source2.OpenSourceStudy(study.Guid, ECfmStudyAccessLevel.Export);
            Assert.ThrowsAny<Exception>(() => source2.CreateDiscreteStreamItems(frame));

            ICfmStudy reader = server.Connect<ICfmStudy>(new RecordingCallback());
            // A reader confirms that neither the comment nor the marker stream reached the stored
            // study.
            CfmStudyInfo stored = reader.OpenStudy(study.Guid, ECfmStudyDataSubscriptionType.None);
            Assert.NotEqual("changed", stored.Comment);
            Assert.False(reader.StreamExists("StudyMarkers"));
        }
    }
}
