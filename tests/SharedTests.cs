/*
 * Exercises the shared library through its public calls: it round-trips settings, licences,
 * location files and user rights through storage, and it checks montage arithmetic, space and flag
 * formatting, histogram bucketing, BPC merging, stored-stream type checks and alert levels. xUnit
 * builds a new instance for every test, so each test gets its own temporary folder, made in the
 * constructor and removed in Dispose. Tests that change static settings, the thread culture or the
 * machine-wide files first save what was there and restore it in a finally block, directly or
 * through KeepingFile. That way a failing assertion still leaves the machine as it found it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CfmShared.Data;
using CfmShared.Environment;
using CfmShared.Helpers;
using CfmShared.Laplacian;
using CfmShared.LocationConfiguration;
using CfmShared.ProcessingUnits;
using CfmShared.SharedSettings;
using CfmShared.Streams;
using Xunit;

namespace CfmTests
{
    /// <summary>
    /// CfmShared: settings, licences, locations, user rights, montage, formatting, and the rules
    /// under them. The licence, user rights and service files live in the machine-wide folder the
    /// library names; these tests put back what they find there.
    /// </summary>
    [Collection("CfmShared machine-wide files")]
    public class SharedTests : IDisposable
    {
        /// <summary>
        /// A unique folder name per instance keeps tests that write location or settings files from
        /// seeing each other's files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "SharedTests-" + Guid.NewGuid().ToString("N"));

        public SharedTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // The delete is recursive because tests leave subfolders such as Service/<version>
            // behind.
            Directory.Delete(folder, true);
        }

        /// <summary>Runs body, then restores the file as it was (or removes it if there was none).</summary>
        private static void KeepingFile(string file, Action body)
        {
            // A null here records that no file existed, which tells the finally block to delete
            // rather than rewrite.
            byte[] before = File.Exists(file) ? File.ReadAllBytes(file) : null;
            try
            {
                body();
            }
            finally
            {
                // This runs in finally, so the restore also happens when an assertion inside body
                // throws.
                if (before != null)
                    File.WriteAllBytes(file, before);
                else if (File.Exists(file))
                    File.Delete(file);
            }
        }

        [Fact]
        public void UserSettingsExportAndImportThroughFileAndStream()
        {
            // These are static settings shared by the whole process, so their current values are
            // kept for the finally block.
            double snooze = CommonUserSettings.AlertsSnoozeTime;
            bool insight = CommonUserSettings.EnableInsight;
            int lineFrequency = CommonUserSettings.LineFrequency;
            StringCollection fields = CommonUserSettings.DisplayFieldsAll;
            try
            {
                CommonUserSettings.AlertsSnoozeTime = 7.5;
                CommonUserSettings.EnableInsight = true;
                CommonUserSettings.LineFrequency = 50;
                CommonUserSettings.DisplayFieldsAll = new StringCollection { "PatientMrn", "PatientLastName" };
                string file = Path.Combine(folder, "settings.xml");
                CommonUserSettings.ExportSettings(file);
                // The same values are also exported to memory, so the loop below can check the
                // stream import path as well as the file path.
                var stream = new MemoryStream();
                CommonUserSettings.ExportSettings(stream);

                // Each import is run against values deliberately set to something else first. Only
                // a working import can bring back 7.5, true, 50 and the two display fields.
                foreach (Action import in new Action[] { () => CommonUserSettings.ImportSettings(file), () => CommonUserSettings.ImportSettings(stream) })
                {
                    CommonUserSettings.AlertsSnoozeTime = 30;
                    CommonUserSettings.EnableInsight = false;
                    CommonUserSettings.LineFrequency = 60;
                    CommonUserSettings.DisplayFieldsAll = new StringCollection { "PatientMrn" };

                    import();

                    Assert.Equal(7.5, CommonUserSettings.AlertsSnoozeTime);
                    Assert.True(CommonUserSettings.EnableInsight);
                    Assert.Equal(50, CommonUserSettings.LineFrequency);
                    Assert.Equal(new[] { "PatientMrn", "PatientLastName" }, CommonUserSettings.DisplayFieldsAll.Cast<string>());
                }
            }
            finally
            {
                CommonUserSettings.AlertsSnoozeTime = snooze;
                CommonUserSettings.EnableInsight = insight;
                CommonUserSettings.LineFrequency = lineFrequency;
                CommonUserSettings.DisplayFieldsAll = fields;
            }
        }

        [Fact]
        public void LicencesAreKeptAndAnInvalidActivationCodeIsRefused()
        {
            // The licence file sits in the machine-wide licence folder, so it is restored after
            // the body runs.
            KeepingFile(Path.Combine(CfmPathEnvironment.CfmLicensesFilePath, "CfmLicenses.xml"), () =>
            {
                CfmLicenseContainer licenses = CfmLicenses.GetLicenses();
                // An entry is added under the NSZ feature with a serial number and activation
                // code. The Save/Load pair then forces the entry through the file.
                licenses.AddLicense(ActivationChecker.F_NSZ, "NSZ-Z0001", "A00123456", "");
                licenses.Save();
                licenses.Load();

                CfmLicenseItem read = CfmLicenses.GetLicense(ActivationChecker.F_NSZ);
                Assert.Equal("NSZ-Z0001", read.SerialNumber);
                Assert.Equal("A00123456", read.ActivationCode);
                // The activation code is stored and read back, yet the checker still reports the
                // feature as not activated.
                Assert.False(new ActivationChecker(ActivationChecker.F_NSZ).IsActivated());
            });
            // The licence file has already been restored at this point. Reloading makes the
            // container from GetLicenses match that file again rather than the test's entry.
            CfmLicenses.GetLicenses().Load();
        }

        [Fact]
        public void ServiceLocationsAreCreatedWithTheDefaultLocationAndLoadedBack()
        {
            // The configuration folder name is built from this version's Major.Minor.Build.
            Version version = typeof(CommonLocalSettings).Assembly.GetName().Version;
            // The folder starts empty, so Load has nothing to read and is expected to create a
            // single default location on port 26001.
            var created = new CfmLocationsConfiguration(folder, ECfmApplicationContext.Service, version);
            created.Load();

            ICfmLocationConfigurationElement location = created.Locations.Cast<ICfmLocationConfigurationElement>().Single();
            Assert.Equal("default", location.Name);
            Assert.Equal(26001, location.Port);
            Assert.True(location.IsArchiveDestination);
            string file = Path.Combine(folder, "Service", string.Format("{0}.{1}.{2}", version.Major, version.Minor, version.Build), "locations.config");
            Assert.True(File.Exists(file));

            // A second instance on the same folder reads the file written by the first, showing
            // that the default was persisted.
            var loaded = new CfmLocationsConfiguration(folder, ECfmApplicationContext.Service, version);
            loaded.Load();
            ICfmLocationConfigurationElement back = loaded.Locations.Cast<ICfmLocationConfigurationElement>().Single();
            Assert.Equal(location.RootPath, back.RootPath);
            Assert.Equal(location.Port, back.Port);
        }

        [Fact]
        public void ServiceLocationsOfThePreviousVersionAreUpgradedWithTheirLocations()
        {
            // A locations file is placed under the 3.1.2 version folder, with one hosted location
            // named ward on port 26005.
            Directory.CreateDirectory(Path.Combine(folder, "Service", "3.1.2"));
            File.WriteAllText(Path.Combine(folder, "Service", "3.1.2", "locations.config"),
                "<LocationsConfiguration schemaVersion=\"3.1.2\"><Locations>" +
                "<Location isReadonly=\"False\" isActive=\"True\" isHosted=\"True\" isRemovable=\"False\" name=\"ward\" address=\"\" port=\"26005\" " +
                "rootPath=\"/tmp/ward\" description=\"Ward\" clientDescription=\"Ward\" exposeMex=\"False\" isArchiveDestination=\"True\" " +
                "locationType=\"LocalHardDrive\" allowStudiesOverride=\"False\" cuotaCautionThresholdMegabytes=\"4096\" " +
                "cuotaWarningThresholdMegabytes=\"1024\" logicalHeadboxImplementation=\"\" /></Locations></LocationsConfiguration>");

            // Load is given the assembly's own version, and no file exists for it yet.
            var upgraded = new CfmLocationsConfiguration(folder, ECfmApplicationContext.Service, typeof(CommonLocalSettings).Assembly.GetName().Version);
            upgraded.Load();

            ICfmLocationConfigurationElement location = upgraded.Locations.Cast<ICfmLocationConfigurationElement>().Single();
            Assert.Equal("ward", location.Name);
            Assert.Equal(26005, location.Port);
            // The location and its allowStudiesOverride value survive the upgrade.
            Assert.False(location.AllowStudiesOverride);
            // The upgraded copy is expected under a 3.1.3 folder, so the test relies on the
            // assembly version folder being 3.1.3.
            Assert.True(File.Exists(Path.Combine(folder, "Service", "3.1.3", "locations.config")));
        }

        [Fact]
        public void ClientLocationsReadTheArchiveDestinationFlag()
        {
            string file = Path.Combine(folder, "client.config");
            File.WriteAllText(file,
                "<configuration><configSections><section name=\"CfmLocations\" type=\"CfmShared.SharedSettings.CfmLocationConfigurationSection, CfmShared\" /></configSections>" +
                "<CfmLocations schemaVersion=\"1.1\"><locations><add name=\"archive\" isArchiveDestination=\"True\" />" +
                // A file saved by the earlier build holds the flag under its old name.
                "<add name=\"earlier\" archiveDestination=\"True\" /></locations></CfmLocations></configuration>");

            // Mapping the file as an exe configuration lets ConfigurationManager load the custom
            // section type named in configSections.
            var map = new System.Configuration.ExeConfigurationFileMap { ExeConfigFilename = file };
            var section = (ICfmLocationsConfiguration)System.Configuration.ConfigurationManager
                .OpenMappedExeConfiguration(map, System.Configuration.ConfigurationUserLevel.None).Sections["CfmLocations"];

            // Both entries must read as archive destinations, including the one that spells the
            // flag archiveDestination.
            Assert.All(section.Locations.Cast<ICfmLocationConfigurationElement>(), location => Assert.True(location.IsArchiveDestination));
            Assert.Equal(2, section.Locations.Count);
        }

        /// <summary>
        /// A panel that takes part in user rights, with a display order and a flag that lets rights
        /// disable it for particular users.
        /// </summary>
        private class RightsPage : Panel, ICfmUserRightsParticipant
        {
            public int RightsDisplayOrder { get; set; }
            public bool CanDisableForUsers { get; set; }
        }

        [Fact]
        public void UserRightsAreSavedAndLoadedWithAUserAddedAndRemoved()
        {
            // ApplyUserRights enables or disables the pages held on this menu.
            var menu = new Panel();
            menu.Controls.Add(new RightsPage { Name = "Review", Text = "Review", RightsDisplayOrder = 1, CanDisableForUsers = true });
            var list = new ListBox();
            var combo = new ComboBox();
            KeepingFile(Path.Combine(CfmPathEnvironment.CommonConfigurationFilePath, "CfmUserRights.xml"), () =>
            {
                var rights = new CfmUserRightsContainer(menu);
                rights.AddNewUser(list, combo);   // administrator and guest
                rights.AddNewUser(list, combo);   // an ordinary user
                // Index 2 is the third entry, the ordinary user added after the administrator and
                // the guest.
                var user = (CfmUserRightsItem)list.Items[2];
                // Sets the user id "nurse" and gives the same password twice, as password and
                // confirmation.
                rights.CacheValues(user, "nurse", "pw", "pw");
                rights.Save();

                // The user's view toggles the page on, which marks the container modified.
                var view = new Panel();
                user.AttachControlToContainer(view);
                var tree = (TreeView)view.Controls[0];
                // The first child of the first tree node is checked, which is taken here as the
                // Review page.
                tree.Nodes[0].Nodes[0].Checked = true;
                Assert.True(rights.IsModified);
                user.DetachFromContainer();
                // Detaching removes the rights tree from the view it was attached to.
                Assert.Empty(view.Controls);
                rights.Save();

                // A fresh container on the same menu loads from the saved file, so the assertions
                // check what was persisted.
                var loaded = new CfmUserRightsContainer(menu);
                loaded.Load(list, combo);
                Assert.Equal(3, list.Items.Count);
                loaded.ApplyUserRights("nurse");
                Assert.True(menu.Controls[0].Enabled);
                // The guest is entry 1, and it has no right to the page, so applying its rights
                // disables the page.
                loaded.ApplyUserRights(((CfmUserRightsItem)list.Items[1]).UserId);   // the guest
                Assert.False(menu.Controls[0].Enabled);

                // After the nurse is removed and saved, a reload must leave only the administrator
                // and the guest.
                loaded.RemoveUser(list, combo, (CfmUserRightsItem)list.Items[2]);
                loaded.Save();
                loaded.Load(list, combo);
                Assert.Equal(2, list.Items.Count);
                Assert.DoesNotContain(list.Items.Cast<CfmUserRightsItem>(), item => item.UserId == "nurse");
            });
        }

        [Fact]
        public void LaplacianMontageIsTheWeightedSumOfItsSources()
        {
            // Builds a frame with two EEG channels of two samples each for the montage to combine.
            var frame = new CfmDataFrame(new DateTime(2020, 1, 1, 10, 0, 0));
            frame.AddStreamBuffer(new CfmStreamEeg("C3", new[] { 5.0, 1.0 }));
            frame.AddStreamBuffer(new CfmStreamEeg("C4", new[] { 3.0, 2.0 }));
            var laplacian = new CfmLaplacianCalculator("C3-C4");
            laplacian.AddLaplacianItem("C3", 1.0);
            laplacian.AddLaplacianItem("C4", -1.0);

            // Each output sample is the weighted sum over its sources. For sample 0, 5×1 + 3×(−1)
            // = 2, and for sample 1, 1×1 + 2×(−1) = −1.
            CfmStreamDouble result = laplacian.CalculateLaplacian(frame);

            Assert.IsType<CfmStreamEeg>(result);
            Assert.Equal("C3-C4", result.StreamId);
            Assert.Equal(new[] { 2.0, -1.0 }, new[] { result[0], result[1] });

            // Cz has no stream in the frame, so once it becomes a source the calculation returns
            // null instead of a partial sum.
            laplacian.AddLaplacianItem("Cz", 0.5);
            Assert.Null(laplacian.CalculateLaplacian(frame));
        }

        [Fact]
        public void SpaceIsFormattedInTheLargestFittingUnit()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // The invariant culture fixes the decimal point, so "1.5 KB" does not depend on the
            // machine's culture.
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            try
            {
                // 1023 stays in bytes, 1536 / 1024 = 1.5 KB, 2×1048576 bytes = 2.0 MB, and 3×2^30
                // + 2^29 bytes = 3.5 GB.
                Assert.Equal("1023 bytes", CfmSpaceConverter.SpaceToString(1023));
                Assert.Equal("1.5 KB", CfmSpaceConverter.SpaceToString(1536));
                Assert.Equal("2.0 MB", CfmSpaceConverter.SpaceToString(2L * 1048576));
                Assert.Equal("3.5 GB", CfmSpaceConverter.SpaceToString(3L * 1073741824 + 536870912));
                // A null size gives the unknown text when the second argument is false, and an
                // empty string when it is true.
                Assert.Equal(CfmSpaceConverter.SpaceValuleUnknown, CfmSpaceConverter.SpaceToString(null, false));
                Assert.Equal("", CfmSpaceConverter.SpaceToString(null, true));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void StudyFlagsGoToAndFromADirectoryExtension()
        {
            var flags = new CfmStudyFlags(ECfmStudyFlagLifetime.Trashed, ECfmStudyFlagArchive.Archived);
            // The leading dot makes the flag string look like a directory extension, the form the
            // parsing constructor reads.
            var parsed = new CfmStudyFlags("." + flags);

            Assert.Equal("TA", flags.ToString());
            Assert.Equal(ECfmStudyFlagLifetime.Trashed, parsed.LifetimeFlag);
            Assert.Equal(ECfmStudyFlagArchive.Archived, parsed.ArchiveFlag);
            // The default flags are those of a folder with no extension.
            Assert.Equal(new CfmStudyFlags(string.Empty).ToString(), new CfmStudyFlags().ToString());
            Assert.Equal("AN", new CfmStudyFlags().ToString());
        }

        [Fact]
        public void SliceHistogramCountsSamplesIntoGreyLevels()
        {
            DateTime start = new DateTime(2020, 1, 1, 10, 0, 7);
            // Maps stream ids to the channel names used in the result, so the "Cross" stream is
            // read back as result["CrossCfm"].
            var slice = new CfmTimelineSliceHistogramCalculator(new Dictionary<string, string> { { "Cross", "CrossCfm" }, { "Left", "LeftCfm" } }, start);
            // 3 of 4 samples near +1 mV, 1 near -1.5 mV, on the -2..+2 mV range of a CFM stream.
            double[] samples = { 0.00101, 0.00101, 0.00101, -0.00149 };
            slice["Cross"].AddBuffer(new CfmStreamCfm("Cross", samples), start, start, start.AddSeconds(15));

            // The slice is expected to start at 10:00:00, seven seconds before the sample start
            // time given above.
            CfmTimelineSlice result = slice.CalculateCfmHistograms(0);

            Assert.Equal(new DateTime(2020, 1, 1, 10, 0, 0), result.TimeFrame.Start);
            byte[] grey = result["CrossCfm"].GrayscaleData;
            int size = result.HistogramSize, min = result.GreyscaleMin;
            Assert.Equal(size, grey.Length);
            Assert.Equal(4, result["CrossCfm"].NumberOfSamples);
            // On the −2..+2 mV range, +1 mV lies at (1 + 2) / 4 = 0.75 of the range, so at index
            // size×3/4. Three of four samples there give min + 0.75×(255 − min). −1.5 mV lies at
            // 0.5 / 4 = 0.125, so at index size/8, with a quarter of the samples.
            Assert.Equal((byte)Math.Round(min + 0.75 * (255 - min)), grey[size * 3 / 4]);
            Assert.Equal((byte)Math.Round(min + 0.25 * (255 - min)), grey[size / 8]);
            // Only those two buckets hold samples, so every other bucket stays at the minimum
            // grey.
            Assert.Equal(size - 2, grey.Count(g => g == min));
            // A channel with no samples gives empty buckets, all at the lowest grey.
            Assert.All(result["LeftCfm"].GrayscaleData, g => Assert.Equal(min, g));
        }

        /// <summary>
        /// Builds a frame holding one LivePen stream with a single impedance result for the Cross
        /// channel.
        /// </summary>
        private static CfmDataFrame Impedance(DateTime time, double ohms)
        {
            var frame = new CfmDataFrame(time);
            frame.AddStreamBuffer(new CfmStreamLivePen("LivePen", new[] { new CfmLivePenData("CfmProcessingUnitImpedance", "Cross", ohms) }));
            return frame;
        }

        [Fact]
        public void BpcResultsAreMergedOnlyIntoTheirOwnChannel()
        {
            var unit = new CfmProcessingUnitCompoundBPC();
            var published = new List<CfmStream>();
            // Collects every stream the unit publishes, so the count shows whether a frame
            // produced output.
            unit.DataProcessed += (sender, e) => published.AddRange(e.EventPayload);
            var configuration = new System.Xml.XmlDocument();
            // The configuration names CrossCfm as the only channel and DetectorBPC as the event
            // source.
            configuration.LoadXml("<DataPathConfiguration><Processors><CfmProcessingUnitCompoundBPC>" +
                "<Channel source='CrossCfm'/><Event source='DetectorBPC'/></CfmProcessingUnitCompoundBPC></Processors></DataPathConfiguration>");
            unit.PrepareForSampling(0, configuration);
            DateTime t = new DateTime(2020, 1, 1, 10, 0, 0);
            Func<string, CfmDataFrame> result = channel =>
            {
                var frame = new CfmDataFrame(t);
                // A DetectorBPC result over 15 seconds that names a single channel.
                frame.AddStreamBuffer(new CfmStreamDetectorBPC(new CfmTimeInterval(t, TimeSpan.FromSeconds(15)), 0,
                    new CfmDetectorBPCData(new[] { channel }, ECfmScoringEventType.None, "", default(RENTAVIA.CFM.Analyzers.EVENT_TYPE))));
                return frame;
            };

            unit.ProcessDataFrame(result("CrossCfm"));
            Assert.Single(published);
            // A result for a channel the unit doesn't merge publishes nothing.
            unit.ProcessDataFrame(result("LeftCfm"));
            Assert.Single(published);
        }

        [Fact]
        public void StoredStreamsRefuseTypesThatStreamDataDoesNotHold()
        {
            string file = Path.Combine(folder, "markers.dat");
            // A marker stream with a zero-length interval, written with the general stored-stream
            // writer.
            var marker = new CfmStreamMarkers(new CfmTimeInterval(DateTime.UtcNow, TimeSpan.Zero), 0,
                new CfmMarkerData("note", "", ECfmEventSource.Bedside, new Version(1, 0)));
            // The writer is disposed before FromFile reads the file.
            using (BinaryWriter writer = CfmStream.PrepareForSavingData(file, marker))
                marker.WriteData(writer);

            // Reading this marker file back through CfmStream.FromFile is expected to throw a
            // SerializationException.
            Assert.Throws<System.Runtime.Serialization.SerializationException>(() => CfmStream.FromFile(file, TimeSpan.Zero, true, false));
        }

        [Fact]
        public void SignalQualityRisesOnlyAfterTheHysteresisAndFallsAtOnce()
        {
            // In this test, 27 lies between the first two arguments, 25 and 30, and is reported as
            // Caution. 40 lies above both and is reported as Warning.
            var alert = new CfmAlertItemSignalQuality(25, 30, 2);
            alert.OnSamplingStarted(0, "");
            DateTime t = new DateTime(2020, 1, 1, 10, 0, 0);

            // The first frame after sampling starts returns true and sets Information. Later
            // frames return true only when the level changes.
            Assert.True(alert.ProcessDataFrame(Impedance(t, 10)));
            Assert.Equal(ECfmAlertLevel.Information, alert.AlertLevel);
            Assert.Equal("", alert.GetDescription());

            // Readings of 40 at 1 s and at 2 s leave the level unchanged. The third high reading,
            // at 2.5 s, raises it to Warning.
            Assert.False(alert.ProcessDataFrame(Impedance(t.AddSeconds(1), 40)));
            Assert.False(alert.ProcessDataFrame(Impedance(t.AddSeconds(2), 40)));
            Assert.Equal(ECfmAlertLevel.Information, alert.AlertLevel);
            Assert.True(alert.ProcessDataFrame(Impedance(t.AddSeconds(2.5), 40)));
            Assert.Equal(ECfmAlertLevel.Warning, alert.AlertLevel);
            Assert.Contains("30", alert.GetDescription());

            // A drop to 27 changes the level on the first such frame, with no wait.
            Assert.True(alert.ProcessDataFrame(Impedance(t.AddSeconds(4), 27)));
            Assert.Equal(ECfmAlertLevel.Caution, alert.AlertLevel);
            // Negative values are no impedance: the level stays.
            Assert.False(alert.ProcessDataFrame(Impedance(t.AddSeconds(9), -1)));
            Assert.Equal(ECfmAlertLevel.Caution, alert.AlertLevel);
        }
    }
}
