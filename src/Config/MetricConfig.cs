/*
 * Loads and keeps the metric settings as one shared MetricConfig. The first read of Instance
 * builds it from an XML file in the user's application data folder; if that file is missing or
 * cannot be read, it fills in defaults and writes the file. MetricConfigInfo carries the
 * serializable values, and MetricConfig adds the loading, the identifiers and the agreement check.
 * The PcId is kept in a file in the folder shared by all users and the Uuid in the current user's
 * registry, so both outlive a rebuilt settings file. Agreement state lives only in the registry
 * and is handled by static methods that need no instance.
 */
namespace PrivoNia.Config
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;
    using PrivoNia.Logger;
    using PrivoNia.Utils;
    using Microsoft.Win32;

    #region SerializeClass

    /// <summary>
    /// Metric Configuration info class.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(MetricConfig))]
    [XmlType(TypeName = "NmetricCfg")]
    public class MetricConfigInfo : ISerializable
    {
        /// <summary>
        /// Gets or sets pc identifier.
        /// </summary>
        public string PcId { get; set; }

        /// <summary>
        /// Gets or sets default user identifier.
        /// </summary>
        public string Uuid { get; set; }

        /// <summary>
        /// Gets or sets for test.
        /// </summary>
        public int Looping { get; set; }

        /// <summary>
        /// Gets or sets metric path.
        /// </summary>
        public string MetricsPath { get; set; }

        /// <summary>
        /// Gets or sets for debug path.
        /// </summary>
        public string MetricsDebugPath { get; set; }

        /// <summary>
        /// Gets or sets string format.
        /// </summary>
        public string Format { get; set; }

        /// <summary>
        /// Gets or sets metric URL.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBestrings", Justification = "In this case is necessary because Uri type is not serializable.")]
        public string MetricUrl { get; set; }

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the MetricConfigInfo class.
        /// </summary>
        protected MetricConfigInfo()
        {
        }

        /// <summary>
        /// Initializes a new instance of the MetricConfigInfo class.
        /// </summary>
        /// <param name="info">SerializationInfo parameter.</param>
        /// <param name="context">StreamingContext parameter.</param>
        protected MetricConfigInfo(SerializationInfo info, StreamingContext context)
        {
        }
        #endregion
        #region Methods

        /// <summary>
        /// Serialize the info parameter.
        /// </summary>
        /// <param name="info">Serialization Info.</param>
        /// <param name="context">Streaming Context.</param>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // A null info is tolerated: nothing is written and nothing is thrown.
            if (info != null)
            {
                info.AddValue("PcId", this.PcId, typeof(string));
                info.AddValue("Uuid", this.Uuid, typeof(string));
                info.AddValue("Looping", this.Looping, typeof(int));
                info.AddValue("MetricsPath", this.MetricsPath, typeof(string));
                info.AddValue("MetricsDebugPath", this.MetricsDebugPath, typeof(string));
                info.AddValue("Format", this.Format, typeof(string));
                // The value is stored under the name MetricURL, which differs in case from the
                // MetricUrl property.
                info.AddValue("MetricURL", this.MetricUrl, typeof(string));
            }
        }
        #endregion
    }
    #endregion

    /// <summary>
    /// Metric Configuration class.
    /// </summary>
    [Serializable]
    public class MetricConfig : MetricConfigInfo
    {
        /// <summary>
        /// Defines subapplication sub folder.
        /// </summary>
        [XmlIgnore]
        private const string SubAppFolder = @"\IXVEVO\IXVEVO DesignJet Utility\";

        /// <summary>
        /// Defines config file name.
        /// </summary>
        [XmlIgnore]
        private const string ConfigFile = "nmetricscfg.xml";

        /// <summary>
        /// Defines debug folder name.
        /// </summary>
        [XmlIgnore]
        private const string FolderDebug = "METRICS";

        /// <summary>
        /// Regystry and options path's.
        /// </summary>
        [XmlIgnore]
        private const string RegistryPath = @"Software\IXVEVO";

        /// <summary>
        /// Name of the application key.
        /// </summary>
        [XmlIgnore]
        private const string AppRegistryKey = "IXVEVO DesignJet Utility";

        /// <summary>
        /// Registry path of the application key.
        /// </summary>
        [XmlIgnore]
        private const string AppRegistryPath = RegistryPath + @"\" + AppRegistryKey;

        /// <summary>
        /// Uunique Id of the PC
        /// </summary>
        [XmlIgnore]
        private const string UuidFile = "Uuid";

        /// <summary>
        /// Defines agreement key constant.
        /// </summary>
        [XmlIgnore]
        private const string AgreementKey = "Agreement";

        /// <summary>
        /// Raised while the private constructor loads or creates the settings file. Instance waits
        /// on it, and the constructor skips all file work when it finds it already raised.
        /// </summary>
        [XmlIgnore]
        private static bool loading = false;

        /// <summary>
        /// The single shared object handed out by Instance; it stays null until the first read of
        /// that property.
        /// </summary>
        [XmlIgnore]
        private static MetricConfig instance;

        /// <summary>
        /// Lets only one thread at a time create the shared object.
        /// </summary>
        [XmlIgnore]
        private static readonly object instanceLock = new object();

        /// <summary>
        /// Application data folder of the current user.
        /// </summary>
        [XmlIgnore]
        private string appFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

        /// <summary>
        /// Folder shared by all users where the pc identifier is kept.
        /// </summary>
        [XmlIgnore]
        private string persistentUuidPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + SubAppFolder;

        /// <summary>
        /// Gets a value indicating whether is debug mode.
        /// </summary>
        public bool IsDebugMode
        {
            get
            {
                bool ret = false;
                // Debug mode is on exactly when the debug folder exists on disk, so creating or
                // deleting that folder switches it without touching the settings file. A null or
                // empty path gives false, because Directory.Exists returns false for it.
                if (Directory.Exists(this.MetricsDebugPath))
                {
                    ret = true;
                }

                return ret;
            }
        }

        /// <summary>
        /// Initializes a new instance of the MetricConfig class.
        /// </summary>
        private MetricConfig()
        {
            // If the flag is already raised, the instance keeps default property values and no
            // file is read or written.
            if (!loading)
            {
                loading = true;
                try
                {
                    // The settings file sits under the user's application data folder plus the fixed
                    // sub folder.
                    string xmlFile = appFolder + SubAppFolder + ConfigFile;
                    if (File.Exists(xmlFile))
                    {
                        this.Read(xmlFile);
                    }
                    else
                    {
                        // Initialize must run before Save so the new file gets the identifiers and
                        // defaults rather than empty values. Save throws IOException if the file
                        // cannot be written.
                        this.Initialize();
                        this.Save(xmlFile);
                    }
                }
                finally
                {
                    // Lowering the flag after the file work ends, also when it throws, is what lets
                    // Instance stop waiting and a later read try again.
                    loading = false;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the MetricConfig class.
        /// </summary>
        /// <param name="info">SerializationInfo parameter.</param>
        /// <param name="context">StreamingContext parameter.</param>
        protected MetricConfig(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Initialize the metrics config.
        /// </summary>
        private void Initialize()
        {
            // The machine identifier comes from a file in the folder shared by all users, so every
            // account on the PC ends up with the same PcId.
            if (File.Exists(persistentUuidPath + @"\" + UuidFile))
            {
                // It is read as UTF-8 without a byte order mark, matching how it is written below,
                // so the text comes back exactly as stored.
                PcId = File.ReadAllText(
                    persistentUuidPath + @"\" + UuidFile,
                    new UTF8Encoding(false));
                TraceLog.Logger.Info("PcId already exists: " + PcId);
            }

            // This also covers an existing but empty file: a new GUID is generated and written
            // over it.
            if (string.IsNullOrEmpty(PcId))
            {
                PcId = Guid.NewGuid().ToString();
                if (!Directory.Exists(persistentUuidPath))
                {
                    Directory.CreateDirectory(persistentUuidPath);
                }

                File.WriteAllText(
                    persistentUuidPath + @"\" + UuidFile,
                    PcId,
                    new UTF8Encoding(false));
            }
             
            // The per-user identifier lives under the application key in the current user's
            // registry and is read through the 32-bit view. Both the key and the value named Uuid
            // must exist before it is read.
            if(PrivoNiaModifyRegistry.ExistKeyRegister(
                            AppRegistryPath,
                            RegistryView.Registry32,
                            NorvaLorTypeOfRegistryBase.HKeyCurrentUser) &&
                            PrivoNiaModifyRegistry.ExistRegisterEntry(
                            UuidFile,
                            AppRegistryPath,
                            NorvaLorTypeOfRegistryBase.HKeyCurrentUser))
            {
                Uuid = PrivoNiaModifyRegistry.ReadRegisterEntry(
                                UuidFile,
                                AppRegistryPath,
                                NorvaLorTypeOfRegistryBase.HKeyCurrentUser,
                                RegistryView.Registry32).ToString();
            }

            // When no stored value was found, a new GUID becomes the user identifier. The key and
            // value are created so later rebuilds of the settings file reuse it.
            if (string.IsNullOrEmpty(Uuid))
            {
                this.Uuid = Guid.NewGuid().ToString();
                PrivoNiaModifyRegistry.CreateKeyRegister(
                         AppRegistryKey,
                         RegistryPath,
                         NorvaLorTypeOfRegistryBase.HKeyCurrentUser);

                PrivoNiaModifyRegistry.CreateRegisterEntry(
                                   UuidFile,
                                   Uuid,
                                   AppRegistryPath,
                                   RegistryValueKind.String,
                                   NorvaLorTypeOfRegistryBase.HKeyCurrentUser);
            }

            // These defaults apply only when no settings file could be loaded. A loaded file
            // supplies its own values, so changing them here does not affect users who already
            // have a file.
            this.Looping = 604800;
            // Metric files and the debug folder go under the same per-user folder as the settings
            // file.
            this.MetricsPath = appFolder + SubAppFolder + "metricFiles";
            this.MetricsDebugPath = appFolder + SubAppFolder + FolderDebug;
            // Date pattern used by GenerateFileName; hh is the 12-hour clock hour and d the day
            // without zero padding.
            this.Format = "yyyy-MM-d-hh-mm-ss";
            this.MetricUrl = "https://metrics.example/xml/upl.ashx";
        }

        #region MetricConfigStatics

        /// <summary>
        /// Gets metric config.
        /// </summary>
        public static MetricConfig Instance
        {
            get
            {
                // Waits, checking every 10 milliseconds, while the flag shows the constructor is
                // loading or creating the settings file.
                while (loading)
                {
                    System.Threading.Thread.Sleep(10);
                }

                // The object is created on first use only, by one thread while the others wait. Later
                // reads return the same object, so changes made to the settings file afterwards are
                // not picked up by it.
                lock (instanceLock)
                {
                    instance = instance == null ? new MetricConfig() : instance;
                }

                return instance;
            }
        }

        /// <summary>
        /// Checks whether the registry holds an accepted agreement.
        /// </summary>
        /// <returns>True if the stored agreement is Pdsa or higher.</returns>
        public static bool CheckAgreementRegistryKey()
        {
            bool exists;
            // Cip is the starting value, so a missing key, a missing value or an empty string all
            // stay below Pdsa and give false.
            AgreementType agreement = AgreementType.Cip;
            // Both the application key and the Agreement value must exist; the key check uses the
            // 32-bit registry view.
            exists = PrivoNiaModifyRegistry.ExistKeyRegister(
                            AppRegistryPath,
                            RegistryView.Registry32,
                            NorvaLorTypeOfRegistryBase.HKeyCurrentUser) &&
                            PrivoNiaModifyRegistry.ExistRegisterEntry(
                            AgreementKey,
                            AppRegistryPath,
                            NorvaLorTypeOfRegistryBase.HKeyCurrentUser);
            if (exists)
            {
                string value = PrivoNiaModifyRegistry.ReadRegisterEntry(
                                AgreementKey,
                                AppRegistryPath,
                                NorvaLorTypeOfRegistryBase.HKeyCurrentUser,
                                RegistryView.Registry32).ToString();
                if (!string.IsNullOrEmpty(value))
                {
                    // Enum.Parse accepts the member name or its number, so both Pdsa and 2 parse
                    // to Pdsa. Text matching neither makes Enum.Parse throw ArgumentException to
                    // the caller.
                    agreement = (AgreementType)Enum.Parse(typeof(AgreementType), value);
                }
            }

            // Only Pdsa passes, being the highest member. A stored Cip (1) or ProactiveSupport (0)
            // is below Pdsa (2), so the result is false even though the value exists.
            if (agreement < AgreementType.Pdsa)
            {
                exists = false;
            }

            return exists;
        }

        /// <summary>
        /// Stores the Pdsa agreement in the registry.
        /// </summary>
        public static void CreateAgreementRegistryKey()
        {
            // Always stores Pdsa, the value CheckAgreementRegistryKey requires. The key is created
            // before the value is written into it.
            PrivoNiaModifyRegistry.CreateKeyRegister(
                     AppRegistryKey,
                     RegistryPath,
                     NorvaLorTypeOfRegistryBase.HKeyCurrentUser);
            PrivoNiaModifyRegistry.CreateRegisterEntry(
                               AgreementKey,
                               AgreementType.Pdsa.ToString(),
                               AppRegistryPath,
                               RegistryValueKind.String,
                               NorvaLorTypeOfRegistryBase.HKeyCurrentUser);
        }
        #endregion
        #region Methods

        /// <summary>
        /// Read the XML file of nmetrics config.
        /// </summary>
        /// <param name="path">Where is the nmetricscfg.xml.</param>
        private void Read(string path)
        {
            // The stream is opened outside the try block, so a failure to open the file is not
            // caught here and reaches the constructor's caller.
            var reader = new FileStream(path, FileMode.Open, FileAccess.Read);
            try
            {
            #pragma warning disable 618, 56092
                XmlSerializer deserializer = new XmlSerializer(typeof(MetricConfigInfo));
                // DTD processing is prohibited and no resolver is set. A document with a DTD is
                // rejected and ends in the catch block, and no external resources are fetched.
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                // The serializer is built for MetricConfigInfo, but XmlInclude lets it read a file
                // written from a MetricConfig. The result is used only for its values, which are
                // copied into this instance one by one.
                MetricConfigInfo loadedObject = deserializer.Deserialize(XmlReader.Create(reader, settings)) as MetricConfigInfo;
            #pragma warning restore 618, 56092
                // If the cast yields null, this dereference throws and the catch block treats the
                // file as bad.
                this.PcId = loadedObject.PcId;
                this.Uuid = loadedObject.Uuid;
                this.Looping = loadedObject.Looping;
                this.MetricsPath = loadedObject.MetricsPath;
                this.MetricsDebugPath = loadedObject.MetricsDebugPath;
                this.Format = loadedObject.Format;
                this.MetricUrl = loadedObject.MetricUrl;
                reader.Close();
            }
            catch
            {
                // Any failure while parsing or copying is treated as a corrupt or empty file. The
                // stream is closed first so the same path can be reopened for writing, then
                // defaults are rebuilt and saved over it.
                TraceLog.Logger.Warn("The config file is corrupted or void.");
                reader.Close();
                this.Initialize();
                this.Save(path);
            }
        }

        /// <summary>
        /// Save the config xml file.
        /// </summary>
        /// <param name="path">File Path.</param>
        private void Save(string path)
        {
            try
            {
                // FileMode.Create truncates an existing file, so every save replaces the whole
                // settings file. The stream is closed also when serializing throws.
                using (var writer = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                #pragma warning disable 618, 56092
                    XmlSerializer serializer = new XmlSerializer(typeof(MetricConfigInfo));
                    // Serializes this MetricConfig as the derived type allowed by XmlInclude. Only
                    // public read-write properties go into the file, so the read-only IsDebugMode is
                    // left out.
                    serializer.Serialize(writer, this);
                #pragma warning restore 618, 56092
                    writer.Close();
                }
            }
            catch (Exception exception)
            {
                loading = true;
                // The failure is logged and rethrown as an IOException with the original as inner
                // exception, so callers only need to handle IOException.
                TraceLog.Logger.Error("The metrics configuration can not be initialized", exception);
                throw new IOException("The metrics configuration can not be initialized", exception);
            }
        }
        #endregion

        #region public Methods

        /// <summary>
        /// Generete file name method.
        /// </summary>
        /// <returns>Return the metric file name.</returns>
        public string GenerateFileName()
        {
            // Joins MetricsPath, a backslash, the current local time in Format with the invariant
            // culture, the fixed _PU_METRICS_ marker, the user Uuid and .xml. The Uuid keeps files
            // of different users apart.
            return MetricsPath + @"\" + DateTime.Now.ToString(this.Format, CultureInfo.InvariantCulture) + "_PU_METRICS_" + Uuid + ".xml";
        }

        /// <summary>
        /// Serialize the info parameter.
        /// </summary>
        /// <param name="info">Serialization Info.</param>
        /// <param name="context">Streaming Context.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Adds nothing to the base values, so the serialized state is the same as
            // MetricConfigInfo's.
            base.GetObjectData(info, context);
        }
        #endregion

        /// <summary>
        /// The agreement type enum definition
        /// </summary>
        private enum AgreementType
        {
            /// <summary>
            /// represent the Proactive Support agreement
            /// </summary>
            ProactiveSupport = 0,
            /// <summary>
            /// represent the Cip agreement
            /// </summary>
            Cip = 1,
            /// <summary>
            /// Represent the Pdsa agreement.
            /// </summary>
            Pdsa = 2
        }
    }
}
