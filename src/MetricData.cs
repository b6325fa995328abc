/*
 * Collects usage metrics for one application run: system and hardware details, culture and
 * shutdown state, proactive support settings, per-button click counts, and a list of devices that
 * each keep their own click counts, in a shape XmlSerializer can write. The constructor calls
 * Initialize to create every nested object and collection, so the mutators can dereference them
 * straight away. Each public mutator updates the in-memory state and then raises MetricDataChanged
 * through OnMetricsChanged, so a subscriber sees every change; Initialize itself raises nothing.
 * SetSystemInfo also runs WMI queries to fill the hardware fields.
 */
namespace PrivoNia
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Xml.Serialization;
    using MetricDatum;
    using Metrics;

    /// <summary>
    /// Serialized under the XML type name given here instead of the class name.
    /// </summary>
    [XmlType(TypeName = "HPPU")]
    public class MetricData : IMetricData, IMetricDataProvider
    {
        /// <summary>
        /// Written as an XML attribute rather than a child element; set by SetSystemInfo and
        /// SetUuid, and left untouched by Initialize.
        /// </summary>
        [XmlAttribute]
        public string PcId { get; set; }

        [XmlAttribute]
        public string Uuid { get; set; }

        /// <summary>
        /// Stamped with local time whenever Initialize runs, so it records when the object was
        /// created or last reset.
        /// </summary>
        [XmlAttribute]
        public DateTime CreationTime { get; set; }

        /// <summary>
        /// Only assigned through SetStartupTime; holds DateTime's default value until then.
        /// </summary>
        public DateTime StartupTime { get; set; }

        /// <summary>
        /// Null until SetCloseTime stamps the current local time; Initialize does not clear it.
        /// </summary>
        public DateTime? CloseTime { get; set; }

        public SystemInfo SystemInfo { get; set; }

        public RadarSettingsInfo ProactiveSupportSettings { get; set; }

        public GlobalVariables Variables { get; set; }

        /// <summary>
        /// Raised by every public mutator after its change is applied, including ButtonClick and
        /// AddDevice calls that only updated existing entries.
        /// </summary>
        public event EventHandler<EventArgs> MetricDataChanged;

        /// <summary>
        /// Aggregate click tally across all devices; ButtonClick adds an entry only when none with
        /// the same name, source and target exists, and otherwise updates that entry's clicks.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "Is necessary to asign the value")]
        public Collection<PUButton> Actions { get; set; }

        /// <summary>
        /// Collection of devices found.
        /// Each device will have an <see cref="Device.Id"/>.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "Is necessary to asign the value")]
        public Collection<Device> Devices { get; set; }

        public MetricData()
        {
            // Gives a freshly constructed instance non-null collections and settings before any
            // mutator runs; XmlSerializer also goes through this constructor before it assigns the
            // serialized values.
            Initialize();
        }

        /// <summary>
        /// Replaces SystemInfo, both collections, Variables and the support settings with fresh
        /// objects and restamps CreationTime; PcId, Uuid, StartupTime and CloseTime keep their
        /// values.
        /// </summary>
        public void Initialize()
        {
            SystemInfo = new SystemInfo();
            Actions = new Collection<PUButton>();
            Devices = new Collection<Device>();
            CreationTime = DateTime.Now;
            // Captures the OS formatting culture and the UI culture at this moment; ShutdownCause
            // begins as "started" until the ShutdownCause method overwrites it.
            Variables = new GlobalVariables {
                OsCulture = CultureInfo.CurrentCulture,
                AppCulture = CultureInfo.CurrentUICulture,
                ShutdownCause = "started"
            };
            ProactiveSupportSettings = new RadarSettingsInfo();
        }

        /// <summary>
        /// Adds a <see cref="PUButton"/> execution notification.
        /// </summary>
        /// <param name="name">Name of the button</param>
        /// <param name="source">Source of the button</param>
        /// <param name="target">Target of the button</param>
        /// <param name="numberOfClicks">The number of clicks in this execution</param>
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "In this case is necessary")]
        [SuppressMessage("Microsoft.Globalization", "CA1307:SpecifyStringComparison", MessageId = "System.String.CompareTo(System.String)", Justification = "In this case the culture no affect")]
        public void ButtonClick(string name, string source, string target, int numberOfClicks, string printerId = "")
        {
            // A null or empty name logs an error and returns before any device or general entry is
            // touched and before the change event.
            if (string.IsNullOrEmpty(name))
            {
                Logger.TraceLog.Logger.Error("Null or empty name of button");
                return;
            }

            Logger.TraceLog.Logger.Info("Button click detected (" + name + ")");
            
            // When a device's Id equals printerId, the click is also recorded in that device's own
            // Actions; the general Actions list below is updated whether or not a device matched.
            if (Devices.FirstOrDefault(d => d.Id.CompareTo(printerId) == 0) is Device device)
            {
                device.ButtonClick(name, source, target, numberOfClicks);
            }

            // Matching uses exact string equality on all three fields, so the same button name
            // from a different source or target gets its own entry.
            var actions = Actions.Where(btn => btn.Name.Equals(name) && btn.Source.Equals(source) && btn.Target.Equals(target));
            // Where returns a lazy query, so it is materialized once here; without this, Any,
            // Count and Single would each re-run the filter over Actions.
            var actionList = actions as IList<PUButton> ?? actions.ToList();
            if (!actionList.Any())
            {
                // First click for this combination: the new entry starts with the given count,
                // e.g. numberOfClicks 3 gives Clicks = 3.
                var action = new PUButton
                {
                    Name = name,
                    Source = source,
                    Target = target,
                    Clicks = numberOfClicks,
                };

                Actions.Add(action);

                Logger.TraceLog.Logger.Info("Button click added (" + name + ") to general actions.");
            }
            else if (actionList.Count() == 1)
            {
                // For an existing entry, the count is updated through PUButton.Click with
                // numberOfClicks instead of replacing the object.
                var button = actionList.Single();
                button.Click(numberOfClicks);

                Logger.TraceLog.Logger.Info("Button click added (" + name + ") to general actions.");
            }

            // Raised for every non-empty name, after both the device update and the general
            // update.
            OnMetricsChanged();
        }

        /// <summary>
        /// Adds a new <see cref="Device"/> to internal list.
        /// </summary>
        /// <param name="device">The new device</param>
        [SuppressMessage("Microsoft.Globalization", "CA1307:SpecifyStringComparison", MessageId = "System.String.CompareTo(System.String)", Justification = "In this case the culture no affect")]
        public void AddDevice(Device device)
        {
            // A null device logs and returns without raising the change event.
            if (device == null)
            {
                Logger.TraceLog.Logger.Error("Null or empty device");
                return;
            }

            // si ya existe el dispositivo, se actualizan sus datos
            var deviceFound = Devices.FirstOrDefault(d => d.Id.CompareTo(device.Id) == 0);

            // Devices are keyed by Id, and the first device with an equal Id is the one updated,
            // so adding the same Id twice here keeps a single entry.
            if (deviceFound == null)
            {
                Logger.TraceLog.Logger.Info("Device with id " + device.Id + " added.");

                // limpiar driver name cuando se instala sin driver
                if (device.InstallationMode == InstallationType.Driverless)
                {
                    // Applied only to newly added devices; an existing device keeps whatever
                    // DriverName it already had.
                    device.DriverName = null;
                }

                // The passed instance itself is stored, so later changes the caller makes to it
                // also show up in Devices.
                Devices.Add(device);
            }
            else
            {
                // The update branch copies only driver version, firmware version and the four
                // alert values; Queue, Model, ProductNumber, DriverName, DriverType and
                // InstallationMode keep their first-seen values, and the caller's AlertSettings
                // object is not shared.
                deviceFound.DriverVersion = device.DriverVersion;
                deviceFound.FirmwareVersion = device.FirmwareVersion;
                deviceFound.AlertSettings.IsAlertsNotificationActive = device.AlertSettings.IsAlertsNotificationActive;
                deviceFound.AlertSettings.IsJobsAlertsNotificationActive = device.AlertSettings.IsJobsAlertsNotificationActive;
                deviceFound.AlertSettings.CriticalAlertsStatus = device.AlertSettings.CriticalAlertsStatus;
                deviceFound.AlertSettings.UncriticalAlertsStatus = device.AlertSettings.UncriticalAlertsStatus;
                Logger.TraceLog.Logger.Info("Device with id " + device.Id + " already exist.");
            }

            OnMetricsChanged();
        }

        /// <summary>
        /// Sets the <see cref="SystemInfo"/>.
        /// </summary>
        /// <param name="isDemoVersion">Indicates if the tool is a demo version</param>
        /// <param name="osPlatform">The platform of the operating system (32 or 64 bits)</param>
        /// <param name="toolName">The name of the tool</param>
        /// <param name="toolPlatform">The platform of the tool (32 or 64 bits)</param>
        /// <param name="toolVersion">The tool complete version (x.x.x.x)</param>
        /// <param name="pcId">The pc id</param>
        /// <param name="uuid">Unique Id to identify each user</param>
        public void SetSystemInfo(string isDemoVersion, string osPlatform, string toolName, string toolPlatform, string toolVersion, string pcId, string uuid)
        {
            // Every check runs before any assignment, so a null in any argument except
            // isDemoVersion leaves SystemInfo, PcId and Uuid unchanged and raises no event.
            if (osPlatform is null)
            {
                Logger.TraceLog.Logger.Error("Invalid system info.");
                return;
            }

            if (toolName is null)
            {
                Logger.TraceLog.Logger.Error("Invalid system info.");
                return;
            }

            if (toolPlatform is null)
            {
                Logger.TraceLog.Logger.Error("Invalid system info.");
                return;
            }

            if (toolVersion is null)
            {
                Logger.TraceLog.Logger.Error("Invalid system info.");
                return;
            }

            if (pcId is null)
            {
                Logger.TraceLog.Logger.Error("Invalid system info.");
                return;
            }

            if (uuid is null)
            {
                Logger.TraceLog.Logger.Error("Invalid system info.");
                return;
            }

            SystemInfo.IsDemoVersion = isDemoVersion;
            SystemInfo.ToolName = toolName;
            SystemInfo.ToolPlatform = toolPlatform;
            SystemInfo.ToolVersion = toolVersion;
            SystemInfo.OSPlatform = osPlatform;
            // Uses the primary screen size in WPF device-independent units, formatted invariantly,
            // e.g. 1920 and 1080 give "1920x1080".
            SystemInfo.ScreenResolution = string.Format(CultureInfo.InvariantCulture, "{0}x{1}", SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight);
            SystemInfo.HighContrast = SystemParameters.HighContrast;
            PcId = pcId;
            Uuid = uuid;

            // Runs the WMI queries after the supplied values are stored; a FormatException or
            // COMException there is logged inside, so the log line and event below still run.
            SetSystemInfoWithManagement();

            Logger.TraceLog.Logger.Info("System info added");
            OnMetricsChanged();
        }

        /// <summary>
        /// Set previous uuid and id.
        /// </summary>
        /// <param name="pcId">The id</param>
        /// <param name="uuid">The uuid</param>
        public void SetUuid(string pcId, string uuid)
        {
            // Unlike SetSystemInfo, this does no null checks; the values are stored as given.
            PcId = pcId;
            Uuid = uuid;
            OnMetricsChanged();
        }

        /// <summary>
        /// Sets the startup DateTime.
        /// </summary>
        /// <param name="time">Startup Time</param>
        public void SetStartupTime(DateTime time)
        {
            StartupTime = time;
            OnMetricsChanged();
        }

        /// <summary>
        /// Sets the close DateTime.
        /// </summary>
        public void SetCloseTime()
        {
            // Uses local time to match CreationTime; a later call overwrites the earlier stamp.
            CloseTime = DateTime.Now;
            OnMetricsChanged();
        }

        /// <summary>
        /// Sets the <see cref="CultureInfo"/>.
        /// </summary>
        /// <param name="culture">The culture info</param>
        public void SetCultureInfo(CultureInfo culture)
        {
            // Only the UI culture is replaced; OsCulture stays as Initialize captured it.
            Variables.AppCulture = culture;
            OnMetricsChanged();
        }

        /// <summary>
        /// The reason of the shutdown.
        /// </summary>
        /// <param name="shutdown">The cause of the shutdown</param>
        public void ShutdownCause(string shutdown)
        {
            // Replaces the initial "started" value; the last call wins.
            Variables.ShutdownCause = shutdown;
            OnMetricsChanged();
        }

        /// <summary>
        /// Sets proactive support settings.
        /// </summary>
        /// <param name="active">Indicates if the proactive support is active</param>
        /// <param name="diagnosticFrequency">Diagnostic frequency</param>
        /// <param name="updateFrequency">Update frequency</param>
        public void SetProactiveSupportSettings(bool active, string diagnosticFrequency, string updateFrequency)
        {
            // The frequencies are stored as the given strings, without parsing or validation.
            ProactiveSupportSettings.IsActive = active;
            ProactiveSupportSettings.DiagnosticScansFrequency = diagnosticFrequency;
            ProactiveSupportSettings.UpdateProactiveSupportFrequency = updateFrequency;
            OnMetricsChanged();
        }

        /// <summary>
        /// Sets the system info with management (WMI query).
        /// </summary>
        private void SetSystemInfoWithManagement()
        {
            // Only FormatException and COMException are caught; values assigned before the failure
            // stay set, the remaining queries are skipped, and any other exception type reaches
            // SetSystemInfo's caller.
            try
            {
                using (var searcher = new System.Management.ManagementObjectSearcher("select * from Win32_OperatingSystem"))
                {
                    var collection = searcher.Get();
                    // This loop and the ones below overwrite the same fields for each returned
                    // instance, so when several instances come back the last one's values remain.
                    foreach (var obj in collection)
                    {
                        SystemInfo.OSName = Convert.ToString(obj["Caption"], CultureInfo.InvariantCulture);
                        SystemInfo.OSVersion = Convert.ToString(obj["Version"], CultureInfo.InvariantCulture);
                    }
                }

                using (var searcher = new System.Management.ManagementObjectSearcher("Select * From win32_Processor"))
                {
                    foreach (var obj in searcher.Get())
                    {
                        SystemInfo.NumberOfCores = Convert.ToInt32(obj["NumberOfCores"], CultureInfo.InvariantCulture);
                        SystemInfo.NumberLogicCpus = Convert.ToInt32(obj["NumberOfLogicalProcessors"], CultureInfo.InvariantCulture); // logical processors
                        // Appends an MHz suffix to the raw value, e.g. 3600 becomes "3600 MHz".
                        SystemInfo.MaxCpuSpeed = string.Format(CultureInfo.InvariantCulture, "{0} MHz", obj["MaxClockSpeed"]);
                        SystemInfo.ProcessorName = Convert.ToString(obj["name"], CultureInfo.InvariantCulture);
                    }
                }

                using (var searcher = new System.Management.ManagementObjectSearcher("Select * From win32_ComputerSystem"))
                {
                    foreach (var obj in searcher.Get())
                    {
                        SystemInfo.PCModel = Convert.ToString(obj["Model"], CultureInfo.InvariantCulture);
                        SystemInfo.PCManufacturer = Convert.ToString(obj["Manufacturer"], CultureInfo.InvariantCulture);
                        SystemInfo.NumberCpus = Convert.ToInt32(obj["NumberOfProcessors"], CultureInfo.InvariantCulture); // cpus
                        var totalphysicalmemory = Convert.ToInt64(obj["TotalPhysicalMemory"], CultureInfo.InvariantCulture);
                        // TotalPhysicalMemory is in bytes. Below 1 GiB it is reported in whole MB,
                        // otherwise in whole GB, rounding half away from zero; e.g. 17179869184
                        // bytes gives "16 GB" and 536870912 gives "512 MB".
                        if (totalphysicalmemory < 1073741824)
                        {
                            SystemInfo.TotalRam = string.Format(CultureInfo.InvariantCulture, "{0} MB", (int)Math.Round(totalphysicalmemory / 1048576.0, MidpointRounding.AwayFromZero)); // MB
                        }
                        else
                        {
                            SystemInfo.TotalRam = string.Format(CultureInfo.InvariantCulture, "{0} GB", (int)Math.Round(totalphysicalmemory / 1073741824.0, MidpointRounding.AwayFromZero)); // GB
                        }
                    }
                }

                using (var searcher = new System.Management.ManagementObjectSearcher("Select * From win32_DisplayConfiguration"))
                {
                    foreach (var obj in searcher.Get())
                    {
                        SystemInfo.VideoCardDescription = obj["Description"].ToString();
                    }
                }

                using (var searcher = new System.Management.ManagementObjectSearcher("Select * From win32_VideoController"))
                {
                    foreach (var obj in searcher.Get())
                    {
                        var ram = Convert.ToInt64(obj["AdapterRAM"], CultureInfo.InvariantCulture);
                        // Applies the same byte-to-MB/GB rule as TotalRam, e.g. 4294967296 bytes
                        // gives "4 GB"; with several adapters, the last adapter's size remains.
                        if (ram < 1073741824)
                        {
                            SystemInfo.VideoRam = string.Format(CultureInfo.InvariantCulture, "{0} MB", (int)Math.Round(ram / 1048576.0, MidpointRounding.AwayFromZero));   // MB
                        }
                        else
                        {
                            SystemInfo.VideoRam = string.Format(CultureInfo.InvariantCulture, "{0} GB", (int)Math.Round(ram / 1073741824.0, MidpointRounding.AwayFromZero));   // GB
                        }
                    }
                }
            }
            catch (FormatException ex)
            {
                Logger.TraceLog.Logger.Error(ex.Message, ex);
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                Logger.TraceLog.Logger.Error(ex.Message, ex);
            }
        }

        private void OnMetricsChanged()
        {
            // The null-conditional invoke makes a call with no subscribers a no-op; a new
            // EventArgs is allocated on each call.
            MetricDataChanged?.Invoke(this, new EventArgs());
        }
    }
}
