/*
 * Carries the session's cultures and shutdown cause for XML serialization. Each culture is written
 * as its name and rebuilt from that name, and null stays null either way.
 */
namespace PrivoNia.MetricDatum
{
    using System.Globalization;
    using System.Xml.Serialization;

    /// <summary>
    /// Session values: the cultures and the shutdown cause. The cultures are written by name.
    /// </summary>
    public class GlobalVariables
    {
        [XmlIgnore]
        public CultureInfo OsCulture { get; set; }

        [XmlIgnore]
        public CultureInfo AppCulture { get; set; }

        [XmlElement("OsCulture")]
        public string OsCultureName
        {
            get { return OsCulture?.Name; }
            // An unknown name makes the CultureInfo constructor throw, so reading such XML fails.
            set { OsCulture = value == null ? null : new CultureInfo(value); }
        }

        [XmlElement("AppCulture")]
        public string AppCultureName
        {
            get { return AppCulture?.Name; }
            set { AppCulture = value == null ? null : new CultureInfo(value); }
        }

        public string ShutdownCause { get; set; }
    }
}
