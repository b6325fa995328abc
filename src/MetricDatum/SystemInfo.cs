namespace PrivoNia.MetricDatum
{
    public class SystemInfo
    {
        public string ToolName { get; set; }

        public string IsDemoVersion { get; set; }

        public string ToolVersion { get; set; }

        public string ToolPlatform { get; set; }

        public string OSName { get; set; }

        public string OSVersion { get; set; }

        public string OSPlatform { get; set; }

        public string PCModel { get; set; }

        public string PCManufacturer { get; set; }

        public string ProcessorName { get; set; }

        /// <summary>
        /// Gets or sets the number of physical cores in pc
        /// </summary>
        public int NumberOfCores { get; set; }

        /// <summary>
        /// Gets or sets the number of processors in pc
        /// </summary>
        public int NumberCpus { get; set; }

        /// <summary>
        /// Gets or sets the number of logic processors in pc
        /// </summary>
        public int NumberLogicCpus { get; set; }

        /// <summary>
        /// Gets or sets the processor max speed
        /// </summary>
        public string MaxCpuSpeed { get; set; }

        public string TotalRam { get; set; }

        public string VideoCardDescription { get; set; }

        public string VideoRam { get; set; }

        public string ScreenResolution { get; set; }

        /// <summary>
        /// Indicates the windows configured to use High Contrast color scheme.
        /// </summary>
        public bool HighContrast { get; set; }
    }
}
