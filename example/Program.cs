/*
 * Runs one short metric session from start to end. It sets up logging, makes sure the settings
 * folder exists, and starts the service. It then records a device, two clicks, the culture, the
 * shutdown cause and the support settings. Finally it closes the session and prints where the
 * metric file went.
 */
namespace PrivoNia.Example
{
    using System;
    using System.Globalization;
    using System.IO;
    using PrivoNia.MetricDatum;

    /// <summary>
    /// Does the containing program's part: starts the metric service, records one session and closes it.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            log4net.Config.BasicConfigurator.Configure();

            // The containing program owns its settings folder.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\IXVEVO\IXVEVO DesignJet Utility\");

            // The folder must exist before this first read of the settings, because the settings
            // file lives inside it.
            MetricService service = MetricService.Initialize(true);
            service.AddDevice("Printer_Model", "printer name (NETWORK)", "Model Driver", "Model", "n94", "1.2.3", false, "3", "53.1", true, false, AlertStat.ShowAlways, AlertStat.ShowWhilePrinting);
            // Printer_Model was added just before, so this click counts in the general actions and
            // again under that device.
            service.AddButtonClick("Print", "Home", "PrintPage", 1, "Printer_Model");
            // With no device name the click adds only to the general actions, so the general Print
            // button totals 2 clicks.
            service.AddButtonClick("Print", "Home", "PrintPage", 1, string.Empty);
            service.SetCultureInfo(new CultureInfo("es-ES"));
            service.ShutdownCause("off");
            service.SetProactiveSupportSettings(true, "7", "30");
            // The close time is set before CloseMetricWriter, because changes made after closing
            // no longer reach the file.
            service.SetCloseTime();
            service.CloseMetricWriter();
            Console.WriteLine("Metric file: " + service.FilePath);
            service.Dispose();
        }
    }
}
