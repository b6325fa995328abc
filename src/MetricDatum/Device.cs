/*
 * Describes one device that the metrics track: its identity, installation and driver details,
 * alert settings, and its own click tally. MetricData.AddDevice stores or updates instances by Id.
 * MetricData.ButtonClick forwards a click here when its printerId matches Id, so any click counted
 * here is also counted in the general Actions list.
 */
namespace PrivoNia.MetricDatum
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using Logger;
    using static Logger.TraceLog;

    public class Device
    {
        public string Id { get; set; }

        public InstallationType InstallationMode { get; set; }

        public string Queue { get; set; }

        public string DriverName { get; set; }

        public string Model { get; set; }

        public string ProductNumber { get; set; }

        public string FirmwareVersion { get; set; }

        public string DriverType { get; set; }

        public string DriverVersion { get; set; }

        public AlertsSettingsInfo AlertSettings { get; set; }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "In this case must have a setter.")]
        public Collection<PUButton> Actions { get; set; }

        public Device()
        {
            // Both are created up front, so AddDevice can copy alert values into an existing
            // device and ButtonClick can search Actions without null checks.
            Actions = new Collection<PUButton>();
            AlertSettings = new AlertsSettingsInfo();
        }

        /// <summary>
        /// Add a new click through button.
        /// </summary>
        /// <param name="name">The name of this button (Identification)</param>
        /// <param name="source">Control source</param>
        /// <param name="target">Control target</param>
        /// <param name="numberOfClicks">The number of clicks given this kind of button</param>
        public void ButtonClick(string name, string source, string target, int numberOfClicks)
        {
            if (string.IsNullOrEmpty(name))
            {
                Logger.Error("Null or empty name of button");
                return;
            }

            // Uses the same exact matching on name, source and target as MetricData.ButtonClick,
            // materialized once for Any, Count and Single.
            var actions = Actions.Where(btn => btn.Name.Equals(name) && btn.Source.Equals(source) && btn.Target.Equals(target));
            var actionList = actions as IList<PUButton> ?? actions.ToList();
            if (!actionList.Any())
            {
                var pressed = new PUButton
                {
                    Name = name,
                    Source = source,
                    Target = target,
                    Clicks = numberOfClicks,
                };

                // A new combination starts at numberOfClicks; an existing one is updated through
                // Click instead.
                Actions.Add(pressed);
            }
            else if (actionList.Count() == 1)
            {
                var button = actionList.Single();
                button.Click(numberOfClicks);
            }

            // No change event is raised here; MetricData.ButtonClick raises it after this returns.
            Logger.Info("Button click added (" + name + ") to device (" + Id + ")");
        }
    }
}
