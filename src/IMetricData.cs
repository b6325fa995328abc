namespace PrivoNia
{
    using System;
    using System.Globalization;
    using Metrics;

    /// <summary>
    /// Metric data.
    /// </summary>
    public interface IMetricData : IMetricDataProvider
    {
        /// <summary>
        /// Gets or sets the startup time.
        /// </summary>
        /// <value>Time of the current start of the containing program.</value>
        DateTime StartupTime { get; set; }

        /// <summary>
        /// Sets the startup time.
        /// </summary>
        /// <param name="time">DateTime at which the containing program has started.</param>
        void SetStartupTime(DateTime time);

        /// <summary>
        /// Record the current execution time.
        /// </summary>
        void SetCloseTime();

        /// <summary>
        /// Adds the button click.
        /// </summary>
        /// <param name="name">The name of the button.</param>
        /// <param name="source">The current visible page.</param>
        /// <param name="target">The navigation target for this button.</param>
        /// <param name="numberOfClicks">The number of clicks.</param>
        /// <param name="printerId">The printer identifier at the moment of the click.</param>
        void ButtonClick(string name, string source, string target, int numberOfClicks, string printerId);

        /// <summary>
        /// Adds the device.
        /// </summary>
        /// <param name="device">Device to be added.</param>
        void AddDevice(MetricDatum.Device device);

        /// <summary>
        /// Sets the system info.
        /// </summary>
        /// <param name="isDemoVersion">Is this version a demo.</param>
        /// <param name="osPlatform">Proeprty defining whether the OS is 32 or 64 bits.</param>
        /// <param name="toolName">Name of the tool.</param>
        /// <param name="toolPlatform">Platform - bitness that this tool is being run on (32bit/64 bit).</param>
        /// <param name="toolVersion">Version of the tool.</param>
        /// <param name="pcId">PC unique ID.</param>
        /// <param name="uuid">UUID value (can be null).</param>
        void SetSystemInfo(string isDemoVersion, string osPlatform, string toolName, string toolPlatform, string toolVersion, string pcId, string uuid);

        /// <summary>
        /// Sets the UUID attribute in the metric file.
        /// </summary>
        /// <param name="pcId">identifier of the PC</param>
        /// <param name="uuid">UUID guid string</param>
        void SetUuid(string pcId, string uuid);

        /// <summary>
        /// Sets the culture info (language) of the current user.
        /// </summary>
        /// <param name="culture">The culture.</param>
        void SetCultureInfo(CultureInfo culture);

        /// <summary>
        /// Set the shutdown cause for next metric sent.
        /// </summary>
        /// <param name="shutdown">cause of next shutdown: {"update", "off"}.</param>
        void ShutdownCause(string shutdown);

        /// <summary>
        /// Set the Proactive Support settings
        /// </summary>
        /// <param name="active">enable o disable this feature</param>
        /// <param name="diagnosticFrequency">The frequency of diagnostic jobs in numbers of days</param>
        /// <param name="updateFrequency">The frequency in number of days for checking new driver updates</param>
        void SetProactiveSupportSettings(bool active, string diagnosticFrequency, string updateFrequency);
    }
}
