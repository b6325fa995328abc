/*
 * Stand-in for the maker's metrics library (namespace Metrics), which no registry serves; only the
 * members that PrivoNia calls. Metric keeps its stream holding the current data as XML.
 */
namespace Metrics
{
    using System;
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>
    /// A source of metric data that tells when the data changes.
    /// </summary>
    public interface IMetricDataProvider
    {
        /// <summary>
        /// Occurs when the metric data changes.
        /// </summary>
        event EventHandler<EventArgs> MetricDataChanged;
    }

    /// <summary>
    /// Writes metric data to a stream.
    /// </summary>
    public interface IMetric
    {
        /// <summary>
        /// Gets or sets a value indicating whether changes are written.
        /// </summary>
        bool IsEnabled { get; set; }

        /// <summary>
        /// Gets or sets the stream that holds the metric data.
        /// </summary>
        Stream MetricStream { get; set; }
    }

    /// <summary>
    /// Rewrites its stream with the serialized data each time the data changes.
    /// </summary>
    public class Metric : IMetric
    {
        /// <summary>
        /// Initializes a new instance of the Metric class.
        /// </summary>
        /// <param name="data">The data to write.</param>
        public Metric(IMetricDataProvider data)
        {
            data.MetricDataChanged += this.DataChanged;
        }

        /// <summary>
        /// Gets or sets a value indicating whether changes are written.
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Gets or sets the stream that holds the metric data.
        /// </summary>
        public Stream MetricStream { get; set; }

        /// <summary>
        /// Writes the data over the stream's content, unless disabled or the stream is closed.
        /// </summary>
        /// <param name="sender">The changed data.</param>
        /// <param name="e">Event arguments.</param>
        private void DataChanged(object sender, EventArgs e)
        {
            lock (this)
            {
                var stream = this.MetricStream;
                if (!this.IsEnabled || stream == null || !stream.CanWrite)
                {
                    return;
                }

                stream.Position = 0;
                new XmlSerializer(sender.GetType()).Serialize(stream, sender);
                stream.SetLength(stream.Position);
                stream.Flush();
            }
        }
    }
}
