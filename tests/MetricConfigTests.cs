namespace PrivoNia.Tests
{
    using System.IO;
    using System.Xml.Linq;
    using Microsoft.Win32;
    using PrivoNia.Config;
    using PrivoNia.Utils;
    using Xunit;

    public class MetricConfigTests
    {
        private const string AppKey = @"Software\IXVEVO\IXVEVO DesignJet Utility";

        [Fact]
        public void ExistingSettingsAreReadAsTheyAre()
        {
            XDocument settings = Fresh.Settings("http://127.0.0.1:2/upl/", 42);

            var read = (string[])Fresh.Run(() => Fresh.Return(new[] { MetricConfig.Instance.MetricUrl, MetricConfig.Instance.Looping.ToString() }));

            Assert.Equal(new[] { "http://127.0.0.1:2/upl/", "42" }, read);
            Assert.Equal(settings.ToString(), XDocument.Load(Fresh.SettingsFile).ToString());
        }

        [Fact]
        public void MissingOrEmptySettingsAreRebuiltKeepingIdentifiers()
        {
            XElement before = Fresh.Settings(Fresh.NoServer).Root;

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

                Assert.Equal(new[] { before.Element("PcId").Value, before.Element("Uuid").Value }, ids);
                XElement rebuilt = XDocument.Load(Fresh.SettingsFile).Root;
                Assert.Equal(before.Element("Uuid").Value, rebuilt.Element("Uuid").Value);
                Assert.Equal("604800", rebuilt.Element("Looping").Value);
            }
        }

        [Fact]
        public void AgreementIsAcceptedOnlyWhenPdsa()
        {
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
                key.DeleteValue("Agreement", false);
            }
        }
    }
}
