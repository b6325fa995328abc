namespace PrivoNia
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Service for handling client side metric data.
    /// </summary>
    public interface IMetricService : IDisposable
    {
        /// <summary>
        /// Gets a value indicating whether it is allowed to save metric data.
        /// </summary>
        /// <value><c>True</c> if metric data may be stored; otherwise, <c>false</c>.</value>
        bool IsEnabled { get; }

        /// <summary>
        /// Enable or disable metrics.
        /// </summary>
        /// <param name="enable">if set to <c>true</c> then enable metric writer, otherwise disable all metric activity (default).</param>
        void EnableMetrics(bool enable);

        /// <summary>
        /// Closes the metric writer.
        /// </summary>
        void CloseMetricWriter();

        /// <summary>
        /// Adds the button click.
        /// </summary>
        /// <param name="name">The name of the button.</param>
        /// <param name="source">The current visible page.</param>
        /// <param name="target">The navigation target for this button.</param>
        /// <param name="numberOfClicks">The number of clicks.</param>
        /// <param name="printerId">The printer identifier at the moment of the click.</param>
        void AddButtonClick(string name, string source, string target, int numberOfClicks, string printerId);

        /// <summary>
        /// Adds the device.
        /// </summary>
        /// <param name="id">The printer id like "Printer_Model".</param>
        /// <param name="queue">The printer queue like "printer name (NETWORK)".</param>
        /// <param name="driverName">The driver name.</param>
        /// <param name="model">The printer model.</param>
        /// <param name="productNumber">THe product number, i.e. n94.</param>
        /// <param name="firmwarever">The firmware version.</param>
        /// <param name="isDriverlessPrinter">Boolean to check if Printer is Driverless.</param>
        /// <param name="driverType">Type of the driver used by Printer.</param>
        /// <param name="driverVersion">Version number of driver used by Printer.</param>
        /// <param name="isAlertsNotificationActive">A boolean value whether the alert notification is active.</param>
        /// <param name="isJobsAlertsNotificationActive">A boolean value whether the job alert notification is active.</param>
        /// <param name="criticalAlertsStatus">The status  of alerts notifications for critical alerts.</param>
        /// <param name="uncriticalAlertsStatus">The status of alerts notifications for uncritical alerts.</param>
        void AddDevice(
            string id,
            string queue,
            string driverName,
            string model,
            string productNumber,
            string firmwarever,
            bool isDriverlessPrinter,
            string driverType,
            string driverVersion,
            bool isAlertsNotificationActive,
            bool isJobsAlertsNotificationActive,
            MetricDatum.AlertStat criticalAlertsStatus,
            MetricDatum.AlertStat uncriticalAlertsStatus);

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
