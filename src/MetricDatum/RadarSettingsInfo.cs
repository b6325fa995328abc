/*
 * Proactive support settings, written together by SetProactiveSupportSettings; IsActive is
 * serialized as an XML attribute.
 */
namespace PrivoNia.MetricDatum
{
    using System.Xml.Serialization;

    public class RadarSettingsInfo
    {
        [XmlAttribute]
        public bool IsActive { get; set; }

        public string DiagnosticScansFrequency { get; set; }

        public string UpdateProactiveSupportFrequency { get; set; }
    }
}
