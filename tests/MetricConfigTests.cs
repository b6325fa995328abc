/*
 * Tests how MetricConfig loads its settings, each read running in a new application domain so the
 * singleton starts empty. The tests check that existing settings are read unchanged and that a
 * deleted or empty settings file is rebuilt with the same PcId and Uuid. They also check that
 * concurrent first reads share one instance and that a load failing for a missing folder is
 * retried. The last test checks that a hand-written agreement value is refused while one written
 * by CreateAgreementRegistryKey is accepted.
 */
namespace PrivoNia.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Xml.Linq;
    using Microsoft.Win32;
    using PrivoNia.Config;
    using PrivoNia.Utils;
    using Xunit;

    public class MetricConfigTests
    {
        /// <summary>
        /// Path of the registry key under the current user that holds the Agreement value.
        /// </summary>
        private const string AppKey = @"Software\IXVEVO\IXVEVO DesignJet Utility";

        [Fact]
        public void ExistingSettingsAreReadAsTheyAre()
        {
            // Port 2 and a Looping of 42 are values MetricConfig would not write itself, so
            // reading them back proves the file is used as it stands.
            XDocument settings = Fresh.Settings("http://127.0.0.1:2/upl/", 42);

            var read = (string[])Fresh.Run(() => Fresh.Return(new[] { MetricConfig.Instance.MetricUrl, MetricConfig.Instance.Looping.ToString() }));

            Assert.Equal(new[] { "http://127.0.0.1:2/upl/", "42" }, read);
            // Reading must not rewrite the settings, so the file keeps exactly the content
            // Settings saved.
            Assert.Equal(settings.ToString(), XDocument.Load(Fresh.SettingsFile).ToString());
        }

        [Fact]
        public void MissingOrEmptySettingsAreRebuiltKeepingIdentifiers()
        {
            XElement before = Fresh.Settings(Fresh.NoServer).Root;

            // The first pass deletes the file and the second empties it; each pass runs against
            // the file the previous pass rebuilt.
            foreach (bool delete in new[] { true, false })
            {
                if (delete)
                {
                    File.Delete(Fresh.SettingsFile);
                }
                else
                {
                    File.WriteAllText(Fresh.SettingsFile, string.Empty);
                }

                var ids = (string[])Fresh.Run(() => Fresh.Return(new[] { MetricConfig.Instance.PcId, MetricConfig.Instance.Uuid }));

                // The identifiers must match those of the first settings even though the file was
                // gone or empty.
                Assert.Equal(new[] { before.Element("PcId").Value, before.Element("Uuid").Value }, ids);
                XElement rebuilt = XDocument.Load(Fresh.SettingsFile).Root;
                Assert.Equal(before.Element("Uuid").Value, rebuilt.Element("Uuid").Value);
                Assert.Equal("604800", rebuilt.Element("Looping").Value);
            }
        }

        [Fact]
        public void ConcurrentFirstReadsShareOneLoadedConfigAndAFailedLoadIsRetried()
        {
            Fresh.Settings(Fresh.NoServer);

            var shared = (string[])Fresh.Run(() =>
            {
                // The barrier releases all four threads at once, so their first reads of Instance
                // race.
                var start = new Barrier(4);
                var configs = new MetricConfig[4];
                var readers = Enumerable.Range(0, 4).Select(i => new Thread(() => { start.SignalAndWait(); configs[i] = MetricConfig.Instance; })).ToList();
                readers.ForEach(t => t.Start());
                readers.ForEach(t => t.Join());
                // A distinct count of 1 means every thread got the same instance.
                Fresh.Return(new[] { configs.Distinct().Count().ToString(), configs[0].MetricsPath });
            });

            Assert.Equal("1", shared[0]);
            Assert.NotNull(shared[1]);

            // The settings folder is missing at the first read, then the containing program creates it.
            Directory.Delete(Fresh.Folder, true);
            // With the folder gone the first load fails, either by returning null or by throwing
            // IOException, and both count as failed.
            var retried = (bool[])Fresh.Run(() =>
            {
                bool failed = false;
                try
                {
                    failed = MetricConfig.Instance == null;
                }
                catch (IOException)
                {
                    failed = true;
                }

                Directory.CreateDirectory(Fresh.Folder);
                // A later read on another thread must finish within 10 s and write the settings
                // file, which shows the failure was not kept.
                var second = new Thread(() => MetricConfig.Instance.ToString());
                second.Start();
                Fresh.Return(new[] { failed, second.Join(TimeSpan.FromSeconds(10)), File.Exists(Fresh.SettingsFile) });
            });

            Assert.Equal(new[] { true, true, true }, retried);
        }

        [Fact]
        public void AgreementIsAcceptedOnlyWhenPdsa()
        {
            // The application key must exist before values are written under it or deleted from
            // it.
            PrivoNiaModifyRegistry.CreateKeyRegister("IXVEVO DesignJet Utility", @"Software\IXVEVO", NorvaLorTypeOfRegistryBase.HKeyCurrentUser);
            ClearAgreement();

            try
            {
                Assert.False(MetricConfig.CheckAgreementRegistryKey());
                PrivoNiaModifyRegistry.CreateRegisterEntry("Agreement", "Cip", AppKey, RegistryValueKind.String, NorvaLorTypeOfRegistryBase.HKeyCurrentUser);
                Assert.False(MetricConfig.CheckAgreementRegistryKey());

                MetricConfig.CreateAgreementRegistryKey();

                Assert.True(MetricConfig.CheckAgreementRegistryKey());
            }
            finally
            {
                ClearAgreement();
            }
        }

        private static void ClearAgreement()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(AppKey, true))
            {
                // Passing false makes DeleteValue quiet when the value is missing, so this cleanup
                // works whether or not the test wrote it.
                key.DeleteValue("Agreement", false);
            }
        }
    }
}
