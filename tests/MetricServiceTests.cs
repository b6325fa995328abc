/*
 * Tests MetricService end to end. Each test writes fresh settings with Fresh.Settings, runs the
 * service in a new application domain, and then reads the metric XML left behind. The tests cover
 * the opened file's identifiers and system info, how clicks and devices merge, and the session
 * values. They also cover switching metrics off and on against a local Receiver, closing the
 * writer, and what happens at start to files already in the metrics folder.
 */
namespace PrivoNia.Tests
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Xml.Linq;
    using PrivoNia.MetricDatum;
    using Xunit;

    public class MetricServiceTests
    {
        [Fact]
        public void InitializeOpensFileWithSystemInfoAndStartupTime()
        {
            XElement settings = Fresh.Settings(Fresh.NoServer).Root;

            // The path leaves the domain as a string and is loaded after the domain has been
            // unloaded.
            var file = Fresh.Load(Fresh.Run(() => Fresh.Return(MetricService.Initialize(true).FilePath)));

            Assert.Equal(settings.Element("PcId").Value, file.Attribute("PcId").Value);
            Assert.Equal(settings.Element("Uuid").Value, file.Attribute("Uuid").Value);
            Assert.NotEmpty(file.Element("StartupTime").Value);
            XElement info = file.Element("SystemInfo");
            foreach (var name in new[] { "ToolName", "ToolVersion", "ToolPlatform", "OSName", "OSPlatform", "ProcessorName", "TotalRam" })
            {
                Assert.NotEmpty(info.Element(name).Value);
            }

            Assert.Matches(@"^\d+x\d+$", info.Element("ScreenResolution").Value);
            // Settings emptied the folder, so the only file in it is the one this start opened.
            Assert.Single(Directory.GetFiles(Fresh.MetricsPath));

            // Initialize(false) opens no file, so FilePath comes back null.
            Assert.Null(Fresh.Run(() => Fresh.Return(MetricService.Initialize(false).FilePath)));
        }

        [Fact]
        public void ButtonClicksAddUpInGeneralAndDeviceActions()
        {
            Fresh.Settings(Fresh.NoServer);

            var file = Fresh.Load(Fresh.Run(() =>
            {
                var service = MetricService.Initialize(true);
                service.AddDevice("P1", "Q1", "D1", "M1", "N1", "F1", false, "3", "1.0", true, true, AlertStat.ShowAlways, AlertStat.ShowNever);
                service.AddButtonClick("Print", "Home", "Page", 1, "P1");
                // Other was never added as a device, so these 2 clicks count only in the general
                // actions.
                service.AddButtonClick("Print", "Home", "Page", 2, "Other");
                service.AddButtonClick("Print", "Home", "Help", 1, string.Empty);
                // A click with an empty button name is dropped: it appears neither in the general
                // nor in the device actions.
                service.AddButtonClick(string.Empty, "Home", "Page", 1, "P1");
                service.CloseMetricWriter();
                Fresh.Return(service.FilePath);
            }));

            var general = file.Element("Actions").Elements("PUButton").ToList();
            Assert.Equal(2, general.Count);
            // Page totals 3, made of 1 click for P1 plus 2 for Other; the Help click makes the
            // second general button.
            Assert.Equal("3", general.Single(b => b.Element("Target").Value == "Page").Element("Clicks").Value);
            var device = file.Element("Devices").Element("Device").Element("Actions").Elements("PUButton");
            // Only the P1 click reaches the device, so its single button has 1 click.
            Assert.Equal("1", device.Single().Element("Clicks").Value);
        }

        [Fact]
        public void DevicesAreAddedUpdatedOrIgnored()
        {
            Fresh.Settings(Fresh.NoServer);

            var file = Fresh.Load(Fresh.Run(() =>
            {
                var service = MetricService.Initialize(true);
                service.AddDevice("P1", "Q1", "D1", "M1", "N1", "F1", true, "4", "1.0", false, false, AlertStat.ShowAlways, AlertStat.ShowNever);
                // The same name updates the device. Driver version, firmware and alert settings
                // take the new values, while Queue Q1, DriverType v4 and Driverless stay from the
                // first call.
                service.AddDevice("P1", "Q2", "D2", "M2", "N2", "F2", false, "3", "2.0", true, true, AlertStat.ShowNever, AlertStat.ShowWhilePrinting);
                // An empty name adds no device, so exactly one Device element remains.
                service.AddDevice(string.Empty, "Q3", string.Empty, string.Empty, string.Empty, string.Empty, false, "3", "3.0", false, false, AlertStat.ShowAlways, AlertStat.ShowAlways);
                service.CloseMetricWriter();
                Fresh.Return(service.FilePath);
            }));

            XElement device = file.Element("Devices").Elements("Device").Single();
            Assert.Equal("Driverless", device.Element("InstallationMode").Value);
            // In Driverless mode no DriverName element is written, even though D1 and D2 were
            // passed.
            Assert.Null(device.Element("DriverName"));
            Assert.Equal("v4", device.Element("DriverType").Value);
            Assert.Equal("Q1", device.Element("Queue").Value);
            Assert.Equal("2.0", device.Element("DriverVersion").Value);
            Assert.Equal("F2", device.Element("FirmwareVersion").Value);
            XElement alerts = device.Element("AlertSettings");
            Assert.Equal("true", alerts.Attribute("IsJobsAlertsNotificationActive").Value);
            Assert.Equal("ShowWhilePrinting", alerts.Element("UncriticalAlertsStatus").Value);
        }

        [Fact]
        public void SessionSettingsAreRecorded()
        {
            Fresh.Settings(Fresh.NoServer);

            var file = Fresh.Load(Fresh.Run(() =>
            {
                var service = MetricService.Initialize(true);
                service.SetCultureInfo(new CultureInfo("fr-FR"));
                service.ShutdownCause("update");
                service.SetProactiveSupportSettings(true, "7", "30");
                service.SetCloseTime();
                service.CloseMetricWriter();
                Fresh.Return(service.FilePath);
            }));

            // The culture is stored by its name through GlobalVariables.AppCultureName.
            Assert.Equal("fr-FR", file.Element("Variables").Element("AppCulture").Value);
            Assert.Equal("update", file.Element("Variables").Element("ShutdownCause").Value);
            XElement support = file.Element("ProactiveSupportSettings");
            Assert.Equal("true", support.Attribute("IsActive").Value);
            Assert.Equal("7", support.Element("DiagnosticScansFrequency").Value);
            Assert.Equal("30", support.Element("UpdateProactiveSupportFrequency").Value);
            Assert.NotEmpty(file.Element("CloseTime").Value);
        }

        [Fact]
        public void MetricsOffRecordNothingAndStopTheUploadTimer()
        {
            // The Receiver records the name of every uploaded file.
            using (var receiver = new Receiver())
            {
                // Long enough that one upload ends before the next tick, even on a slow machine.
                Fresh.Settings(receiver.Url, 5);

                var files = (string[])Fresh.Run(() =>
                {
                    var service = MetricService.Initialize(true);
                    // Once metrics are off, the Off click below never reaches the file.
                    service.EnableMetrics(false);
                    service.AddButtonClick("Off");
                    string closed = service.FilePath;
                    string off = File.ReadAllText(closed);
                    // 6.5 s covers one 5 s tick, and the file must still exist afterwards.
                    Thread.Sleep(6500);
                    bool keptWhileOff = File.Exists(closed);
                    // Switching on opens a new file, and the next tick must upload it to the
                    // receiver.
                    service.EnableMetrics(true);
                    string opened = service.FilePath;
                    service.AddButtonClick("On");
                    string on = File.ReadAllText(service.FilePath);

                    // Switch off once the tick is over, so that no upload still runs when the domain goes.
                    bool reopened = Fresh.WaitForNewFile(service, opened);
                    // A short pause after the tick's last write, before switching off.
                    Thread.Sleep(500);
                    service.EnableMetrics(false);
                    Fresh.Return(new[] { off, keptWhileOff.ToString(), on, opened, reopened.ToString() });
                });

                Assert.DoesNotContain("Off", files[0]);
                Assert.Equal("True", files[1]);
                Assert.Contains("On", files[2]);
                Assert.Contains(Path.GetFileName(files[3]), receiver.Files);
                Assert.Equal("True", files[4]);
            }
        }

        [Fact]
        public void ClosedFileIsOneCompleteDocumentAndStopRemovesIt()
        {
            Fresh.Settings(Fresh.NoServer);

            var result = (string[])Fresh.Run(() =>
            {
                var service = MetricService.Initialize(true);
                // After CloseMetricWriter the AfterClose click must not reach the file, and
                // Dispose must still leave the file readable.
                service.AddButtonClick("Print");
                service.CloseMetricWriter();
                service.AddButtonClick("AfterClose");
                service.Dispose();
                string content = File.ReadAllText(service.FilePath);
                // StopAndRemoveFile deletes the file that FilePath still names.
                service.StopAndRemoveFile();
                Fresh.Return(new[] { content, File.Exists(service.FilePath).ToString() });
            });

            // Parse throws unless the content is exactly one well-formed document.
            XElement file = XDocument.Parse(result[0]).Root;
            Assert.Equal("Print", file.Element("Actions").Element("PUButton").Element("Name").Value);
            Assert.DoesNotContain("AfterClose", result[0]);
            Assert.Equal("False", result[1]);
        }

        [Fact]
        public void StartUploadsTakenFilesWithDebugCopyAndSkipsEmptyOnes()
        {
            using (var receiver = new Receiver())
            {
                Fresh.Settings(receiver.Url);
                Directory.CreateDirectory(Fresh.MetricsPath);
                // The METRICS folder must exist to receive the copy of each taken file; empty.xml
                // has no content at all.
                Directory.CreateDirectory(Fresh.Folder + "METRICS");
                File.WriteAllText(Fresh.MetricsPath + "taken.xml", "<HPPU />");
                File.WriteAllText(Fresh.MetricsPath + "empty.xml", string.Empty);

                // The assertions right after Run expect the startup upload to be complete by then.
                Fresh.Run(() => MetricService.Initialize(true));

                // Only taken.xml is sent. It leaves the metrics folder with its content copied
                // into METRICS, while empty.xml is neither sent nor removed.
                Assert.Equal(new[] { "taken.xml" }, receiver.Files);
                Assert.False(File.Exists(Fresh.MetricsPath + "taken.xml"));
                Assert.Equal("<HPPU />", File.ReadAllText(Fresh.Folder + "METRICS/taken.xml"));
                Assert.True(File.Exists(Fresh.MetricsPath + "empty.xml"));
            }
        }

        [Fact]
        public void FileNotTakenStaysUnlessOlderThanTenDays()
        {
            // NoServer refuses every connection, so no file is taken during this start.
            Fresh.Settings(Fresh.NoServer);
            Directory.CreateDirectory(Fresh.MetricsPath);
            File.WriteAllText(Fresh.MetricsPath + "recent.xml", "<HPPU />");
            File.WriteAllText(Fresh.MetricsPath + "old.xml", "<HPPU />");
            // Set 11 days back, old.xml passes the ten-day limit, while recent.xml keeps today's
            // time.
            File.SetLastWriteTime(Fresh.MetricsPath + "old.xml", DateTime.Now.AddDays(-11));

            Fresh.Run(() => MetricService.Initialize(true));

            Assert.True(File.Exists(Fresh.MetricsPath + "recent.xml"));
            // The untaken file older than ten days is deleted at start, and the recent one is
            // kept.
            Assert.False(File.Exists(Fresh.MetricsPath + "old.xml"));
        }
    }
}
