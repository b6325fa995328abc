[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace PrivoNia.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Xml.Linq;
    using PrivoNia.Config;

    /// <summary>
    /// Runs the library as a new start of the containing program would: in a new application
    /// domain, with settings in a test folder that point at this machine.
    /// </summary>
    internal static class Fresh
    {
        /// <summary>
        /// An address on this machine where nothing listens.
        /// </summary>
        public const string NoServer = "http://127.0.0.1:1/upl/";

        static Fresh()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "privonia-tests-" + System.Diagnostics.Process.GetCurrentProcess().Id));
        }

        /// <summary>
        /// Gets the settings folder that the containing program owns.
        /// </summary>
        public static string Folder
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/IXVEVO/IXVEVO DesignJet Utility/"; }
        }

        public static string SettingsFile
        {
            get { return Folder + "nmetricscfg.xml"; }
        }

        public static string MetricsPath
        {
            get { return Folder + "metricFiles/"; }
        }

        /// <summary>
        /// Empties the settings folder and lets MetricConfig write new settings, then points them at url.
        /// </summary>
        public static XDocument Settings(string url, int looping = 604800)
        {
            if (Directory.Exists(Folder))
            {
                Directory.Delete(Folder, true);
            }

            Directory.CreateDirectory(Folder);
            Run(() => Return(MetricConfig.Instance.Uuid));
            var settings = XDocument.Load(SettingsFile);
            settings.Root.Element("MetricUrl").Value = url;
            settings.Root.Element("Looping").Value = looping.ToString();
            settings.Save(SettingsFile);
            return settings;
        }

        /// <summary>
        /// Runs the action in a new application domain and gives back what it passed to Return.
        /// </summary>
        public static object Run(CrossAppDomainDelegate action)
        {
            var domain = AppDomain.CreateDomain("fresh", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(action);
                return domain.GetData("result");
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        public static void Return(object result)
        {
            AppDomain.CurrentDomain.SetData("result", result);
        }

        public static XElement Load(object path)
        {
            return XDocument.Load((string)path).Root;
        }

        /// <summary>
        /// Waits up to 30 s for the end of an upload tick: the service has opened a file other than
        /// the one given and written its start time there, which the tick does last.
        /// </summary>
        public static bool WaitForNewFile(MetricService service, string opened)
        {
            for (int i = 0; i < 300; i++, System.Threading.Thread.Sleep(100))
            {
                try
                {
                    if (service.FilePath != opened && Load(service.FilePath).Element("StartupTime").Value != "0001-01-01T00:00:00")
                    {
                        return true;
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is System.Xml.XmlException)
                {
                }
            }

            return false;
        }
    }

    /// <summary>
    /// A metrics server on this machine that takes every file and keeps its name.
    /// </summary>
    internal sealed class Receiver : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public Receiver()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/upl/";
            probe.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            listener.BeginGetContext(Handle, null);
        }

        public string Url { get; private set; }

        public List<string> Files { get; } = new List<string>();

        public void Dispose()
        {
            listener.Close();
        }

        private void Handle(IAsyncResult result)
        {
            try
            {
                HttpListenerContext context = listener.EndGetContext(result);
                listener.BeginGetContext(Handle, null);
                lock (Files)
                {
                    Files.Add(context.Request.QueryString["file"]);
                }

                context.Response.Close();
            }
            catch (ObjectDisposedException)
            {
            }
            catch (HttpListenerException)
            {
            }
        }
    }
}
