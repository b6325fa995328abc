/*
 * Plain stand-in for Windows' WMI (System.Management), whose Mono version throws
 * NotImplementedException. It answers Win32_OperatingSystem, Win32_Processor and
 * Win32_ComputerSystem with the properties that PrivoNia reads, from this machine's Environment
 * and /proc; a value this machine doesn't show reads null, and other classes yield no objects.
 */
namespace System.Management
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Answers a "select * from class" query.
    /// </summary>
    public class ManagementObjectSearcher : IDisposable
    {
        /// <summary>
        /// The queried class.
        /// </summary>
        private readonly string className;

        /// <summary>
        /// Initializes a new instance of the ManagementObjectSearcher class.
        /// </summary>
        /// <param name="query">The query, ending in the class name.</param>
        public ManagementObjectSearcher(string query)
        {
            this.className = query.Split(' ').Last();
        }

        /// <summary>
        /// Gets the objects of the queried class.
        /// </summary>
        /// <returns>The objects.</returns>
        public IEnumerable<ManagementObject> Get()
        {
            var obj = new ManagementObject();
            switch (this.className.ToUpperInvariant())
            {
                case "WIN32_OPERATINGSYSTEM":
                    obj["Caption"] = Environment.OSVersion.VersionString;
                    obj["Version"] = Environment.OSVersion.Version.ToString();
                    break;
                case "WIN32_PROCESSOR":
                    var cpu = ProcInfo("cpuinfo");
                    obj["NumberOfCores"] = First(cpu, "cpu cores");
                    obj["NumberOfLogicalProcessors"] = Environment.ProcessorCount;
                    var mhz = First(cpu, "cpu MHz");
                    obj["MaxClockSpeed"] = mhz == null ? null : (object)(int)Math.Round(double.Parse(mhz, Globalization.CultureInfo.InvariantCulture));
                    obj["Name"] = First(cpu, "model name");
                    break;
                case "WIN32_COMPUTERSYSTEM":
                    var ids = ProcInfo("cpuinfo").Where(p => p.Key == "physical id").Select(p => p.Value).Distinct().Count();
                    obj["NumberOfProcessors"] = ids == 0 ? null : (object)ids;
                    var kb = First(ProcInfo("meminfo"), "MemTotal");
                    obj["TotalPhysicalMemory"] = kb == null ? null : (object)(long.Parse(kb.Split(' ')[0]) * 1024);
                    break;
                default:
                    return Enumerable.Empty<ManagementObject>();
            }

            return new[] { obj };
        }

        /// <summary>
        /// Releases nothing.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Reads the "name : value" lines of a file in /proc.
        /// </summary>
        /// <param name="file">The file name.</param>
        /// <returns>The pairs, or none when the file is missing.</returns>
        private static List<KeyValuePair<string, string>> ProcInfo(string file)
        {
            string path = "/proc/" + file;
            return !File.Exists(path) ? new List<KeyValuePair<string, string>>() : File.ReadAllLines(path)
                .Where(l => l.Contains(":"))
                .Select(l => new KeyValuePair<string, string>(l.Substring(0, l.IndexOf(':')).Trim(), l.Substring(l.IndexOf(':') + 1).Trim()))
                .ToList();
        }

        /// <summary>
        /// Gets the first value of a name.
        /// </summary>
        /// <param name="pairs">The pairs.</param>
        /// <param name="name">The name.</param>
        /// <returns>The value, or null.</returns>
        private static string First(List<KeyValuePair<string, string>> pairs, string name)
        {
            return pairs.Where(p => p.Key == name).Select(p => p.Value).FirstOrDefault();
        }
    }

    /// <summary>
    /// A WMI object: property values by name, in any case.
    /// </summary>
    public class ManagementObject
    {
        /// <summary>
        /// The property values.
        /// </summary>
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Gets or sets a property value; a missing one reads null.
        /// </summary>
        /// <param name="name">The property name.</param>
        /// <returns>The value.</returns>
        public object this[string name]
        {
            get { return this.properties.TryGetValue(name, out object value) ? value : null; }
            set { this.properties[name] = value; }
        }
    }
}
