/*
 * Holds per-device alert notification switches and statuses; AddDevice copies all four values onto
 * an existing device when the same Id is added again.
 */
namespace PrivoNia.MetricDatum
{
    using System.Xml.Serialization;

    public class AlertsSettingsInfo
    {
        [XmlAttribute]
        public bool IsAlertsNotificationActive { get; set; }

        [XmlAttribute]
        public bool IsJobsAlertsNotificationActive { get; set; }

        public AlertStat CriticalAlertsStatus { get; set; }

        public AlertStat UncriticalAlertsStatus { get;  set; }
    }
}
