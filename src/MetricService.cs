using Metrics;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Timers;

namespace PrivoNia
{
    /// <summary>
    /// Singleton class which manages metrics uploading and storing
    /// </summary>
    public class MetricService : IMetricService, IDisposable
    {
        /// <summary>
        /// Singleton pattern
        /// </summary>
        private static MetricService instance;

        /// <summary>
        /// Task to running an thread to send metrics in a given interval
        /// </summary>
        private TaskService taskService;

        /// <summary>
        /// MEtricConfig Singleton Instance
        /// </summary>
        private PrivoNia.Config.MetricConfig metricConfig;

        /// <summary>
        /// Path of the Metric Repostory Files
        /// </summary>
        private String path;

        /// <summary>
        /// Writer of the metric data to the current metric file
        /// </summary>
        private IMetric metricWriter;

        /// <summary>
        /// Metric Data
        /// </summary>
        private IMetricData metricData;

        /// <summary>
        /// Metric State
        /// </summary>
        private bool isEnabled;

        /// <summary>
        /// Gets the name of the current Metric File
        /// </summary>
        public string FilePath
        {
            get { return path; }
        }

        /// <summary>
        /// Gets or sets the metric service status
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }

            set
            {
                isEnabled = value;
            }
        }


        /// <summary>
        /// Method to Call once time to init metric service
        /// </summary>
        /// <param name="enableMetrics">enable metrics</param>
        /// <returns>Service reference</returns>
        public static MetricService Initialize(bool enableMetrics)
        {
            instance = instance == null ? new MetricService(enableMetrics) : instance;
            instance.EnableMetrics(enableMetrics);
            return instance;
        }

        /// <summary>
        /// Instance of Singleton MEtric Service
        /// </summary>
        public static MetricService Instance
        {
            get
            {
                instance = instance == null ? new MetricService(false) : instance;
                return instance;
            }
        }
        private string pcId = String.Empty;
        private string uuid = String.Empty;

        /// <summary>
        /// Constructor for Metric Service, init TaskService and Timer for sending metrics
        /// </summary>
        private MetricService(bool enableMetrics)
        {
            isEnabled = enableMetrics;
            taskService = TaskService.Instance;
            metricConfig = PrivoNia.Config.MetricConfig.Instance;
            this.CreateMetricsDir();
            taskService.AddTask("UploadMetricsTask", UploadMetricsTask, TimeSpan.FromSeconds(metricConfig.Looping));

            if (enableMetrics)
            {
                UploadMetricsTask();
                taskService.Start("UploadMetricsTask");
            }
        }

        /// <summary>
        /// Uploading Metrics Task
        /// </summary>
        private void UploadMetricsTask()
        {
            PrivoNia.Logger.TraceLog.Logger.Info("MetricService - UploadMetricsTask: Starting...");
            this.CloseMetricWriter();


            List<MetricsUploader.MetricInfo> metricsFiles = new List<MetricsUploader.MetricInfo>();
            DirectoryInfo dirInfo = new DirectoryInfo(metricConfig.MetricsPath);

            if (dirInfo.Exists)
            {
                FileInfo[] files = dirInfo.GetFiles("*.xml");
                foreach (FileInfo file in files)
                {
                    try
                    {
                        if (file.Length == 0)
                        {
                            continue;
                        }
                        Stream st = new FileStream(file.FullName, FileMode.Open, FileAccess.Read);
                        MetricsUploader.MetricInfo metricfile = new MetricsUploader.MetricInfo()
                        {
                            Stream = st,
                            FileName = System.IO.Path.GetFileName(file.FullName),
                            CreationTime = file.CreationTime,
                        };

                        metricsFiles.Add(metricfile);
                    }
                    catch (IOException ex)
                    {
                        PrivoNia.Logger.TraceLog.Logger.Error(file.FullName + " file can not be added to sending proccess." + ex);
                    }
                }
            }

            IMetricDestination httpDestination =
                new HTTPDestination(
                    this.metricConfig.Uuid,
                    new RealWebRequest(new Uri(this.metricConfig.MetricUrl)),
                    new PrivoNia.Logger.TraceLog(),
                    false,
                    false);

            IMetricUploader uploader = new MetricsUploader(httpDestination, metricsFiles.ToArray());
            PrivoNia.Logger.TraceLog.Logger.Debug("Event Subscription - MetricsUploader.MetricSend");
            uploader.MetricSent += this.MetricUploaded;
            uploader.Upload();
            this.CreateMetricWriter();
        }

        /// <summary>
        /// Method to be called when metric was sent
        /// </summary>
        /// <param name="sender">object who send</param>
        /// <param name="e"> Arguments with type of response</param>
        private void MetricUploaded(object sender, MetricSentEventArgs e)
        {
            // If the metric was succesfully sent or the metric is outdated, the file gets deleted
            if (e.SentSuccesfully || DateTime.Now.Subtract(e.CreationTime) > TimeSpan.FromDays(10))
            {
                PrivoNia.Logger.TraceLog.Logger.Info("MetricService - MetricUploaded: Success.");
                try
                {
                    if (metricConfig.IsDebugMode)
                    {
                        PrivoNia.Logger.TraceLog.Logger.Info("MetricService - MetricUploaded: Debug mode is enable. Saving persitant copy...");
                        File.Copy(System.IO.Path.Combine(metricConfig.MetricsPath, e.FileName), System.IO.Path.Combine(metricConfig.MetricsDebugPath, e.FileName), true);
                    }
                    File.Delete(System.IO.Path.Combine(metricConfig.MetricsPath, e.FileName));
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>
        /// Create a new metric data set and open a new metric file
        /// </summary>
        private void CreateMetricWriter()
        {
            DateTime startupTime = this.metricData != null ? this.metricData.StartupTime : DateTime.Now;
            this.metricData = new MetricData();
            this.metricWriter = new Metric(this.metricData) { IsEnabled = true };

            this.path = this.metricConfig.GenerateFileName();
            this.metricWriter.MetricStream = new FileStream(this.path, FileMode.Create);

            string osBitness = Environment.Is64BitOperatingSystem ? "x64" : "x86";
            string executingBitness = Environment.Is64BitProcess ? "x64" : "x86";
            this.pcId = this.metricConfig.PcId;

            this.uuid = this.metricConfig.Uuid;
            if (Assembly.GetEntryAssembly() != null)
            {
                FileVersionInfo info = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
                this.metricData.SetSystemInfo("false", osBitness, info.ProductName, executingBitness, info.ProductVersion, this.pcId, this.uuid);
            }
            else
            {
                this.metricData.SetSystemInfo("true", osBitness, "No Application", executingBitness, "0.0", this.pcId, this.uuid);
            }

            this.metricData.SetStartupTime(startupTime);
        }

        /// <summary>
        /// Create Metric output path
        /// </summary>
        private void CreateMetricsDir()
        {
            if (!Directory.Exists(metricConfig.MetricsPath))
            {
                Directory.CreateDirectory(metricConfig.MetricsPath);
            }
        }

        /// <summary>
        /// Enable/Disable Metrics repository system
        /// </summary>
        /// <param name="enable">Enable metrics</param>
        public void EnableMetrics(bool enable)
        {
            if (this.metricWriter != null)
            {
                if (this.metricWriter.IsEnabled != enable)
                {
                    this.metricWriter.IsEnabled = enable;
                    if (enable)
                    {
                        this.CreateMetricsDir();
                        this.CreateMetricWriter();
                        this.taskService.Start("UploadMetricsTask");
                    }
                    else
                    {
                        this.CloseMetricWriter();
                        this.taskService.Stop("UploadMetricsTask");
                    }
                }
            }
            else
            {
                if (enable)
                {
                    this.CreateMetricsDir();
                    this.CreateMetricWriter();
                    this.taskService.Start("UploadMetricsTask");
                }
            }
        }

        /// <summary>
        /// Close metric file
        /// </summary>
        public void CloseMetricWriter()
        {
            if (this.metricWriter != null && this.metricWriter.MetricStream != null)
            {
                this.metricWriter.MetricStream.Flush();
                this.metricWriter.MetricStream.Close();
                this.metricWriter.MetricStream = null;
            }
        }

        /// <summary>
        /// Add Button Click 
        /// </summary>
        /// <param name="name">button name</param>
        /// <param name="source">Source activity name</param>
        /// <param name="target">target activity name</param>
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "Is necessary")]
        public void AddButtonClick(string name, string source = "", string target = "", int numberOfClicks = 1, string printerId = "")
        {
            if (String.IsNullOrEmpty(name))
            {
                return;
            }

            if (this.metricData != null && this.metricWriter.IsEnabled)
            {
                this.metricData.ButtonClick(name, source, target, numberOfClicks, printerId);
            }
        }

        /// <summary>
        /// Add device to Metric file
        /// </summary>
        /// <param name="id">device id</param>
        /// <param name="driverName">driver name</param>
        /// <param name="model">device model</param>
        /// <param name="productNumber">device product number</param>
        public void AddDevice(string id, string queue, string driverName, string model, string productNumber, string firmwarever, bool isDriverlessPrinter, string driverType, string driverVersion,
                              bool isAlertsNotificationActive, bool isJobsAlertsNotificationActive, MetricDatum.AlertStat criticalAlertsStatus, MetricDatum.AlertStat uncriticalAlertsStatus)
        {
            if (String.IsNullOrEmpty(id) && String.IsNullOrEmpty(driverName) && String.IsNullOrEmpty(model) && String.IsNullOrEmpty(productNumber) && String.IsNullOrEmpty(firmwarever))
            {
                return;
            }

            if (this.metricData != null && this.metricWriter.IsEnabled)
            {
                this.metricData.AddDevice(new MetricDatum.Device
                {
                    Id = id,
                    Queue = queue,
                    DriverName = driverName,
                    FirmwareVersion = firmwarever,
                    Model = model,
                    ProductNumber = productNumber,
                    InstallationMode = isDriverlessPrinter ? MetricDatum.InstallationType.Driverless : MetricDatum.InstallationType.Driver,
                    DriverType = string.IsNullOrEmpty(driverType) ? null : "v" + driverType,
                    DriverVersion = driverVersion,
                    AlertSettings = new MetricDatum.AlertsSettingsInfo
                    {
                        IsAlertsNotificationActive = isAlertsNotificationActive,
                        IsJobsAlertsNotificationActive = isJobsAlertsNotificationActive,
                        CriticalAlertsStatus = criticalAlertsStatus,
                        UncriticalAlertsStatus = uncriticalAlertsStatus
                    }
                });
            }
        }

        /// <summary>
        /// Add close time to metric file
        /// </summary>
        public void SetCloseTime()
        {
            if (this.metricData != null && this.metricWriter.IsEnabled)
            {
                this.metricData.SetCloseTime();
            }
        }

        /// <summary>
        /// Add culture info to Metric File
        /// </summary>
        /// <param name="culture">culture info</param>
        public void SetCultureInfo(CultureInfo culture)
        {
            if (this.metricData != null && this.metricWriter.IsEnabled)
            {
                this.metricData.SetCultureInfo(culture);
            }
        }

        /// <summary>
        /// Add Shutdown cause to metric file
        /// </summary>
        /// <param name="shutdown">shutdown cause</param>
        public void ShutdownCause(String shutdown)
        {
            if (this.metricData != null && this.metricWriter.IsEnabled)
            {
                this.metricData.ShutdownCause(shutdown);
            }
        }

        /// <summary>
        /// Set to metric file the user store rules.
        /// </summary>
        /// <param name="active">Is Active</param>
        /// <param name="diagnosticFrequency">diagnosticFrequency</param>
        /// <param name="updateFrequency">updateFrequency</param>
        public void SetProactiveSupportSettings(bool active, string diagnosticFrequency, string updateFrequency)
        {
            if (this.metricData != null && this.metricWriter.IsEnabled)
            {
                this.metricData.SetProactiveSupportSettings(active, diagnosticFrequency, updateFrequency);
            }
        }

        /// <summary>
        /// Close Metric Writter and Sender services
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.taskService.Stop("UploadMetricsTask");
                this.CloseMetricWriter();
            }
        }
        /// <summary>
        /// Close metric Writter, clean repository cache and remove metric file. Use for testing only.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2200:RethrowToPreserveStackDetails", Justification = "Only for unit testing.")]
        public void StopAndRemoveFile()
        {
            try
            {
                this.EnableMetrics(false);
                File.Delete(this.FilePath);
            }
            catch (IOException ex)
            {
                throw ex;
            }
        }
    }
}
