/*
 * Stand-in for the maker's metrics library (namespace Metrics): the upload of metric files. The
 * uploader hands each file to a destination; HTTPDestination posts it to the metrics server.
 */
namespace Metrics
{
    using System;
    using System.IO;
    using System.Net;

    /// <summary>
    /// Uploads metric files.
    /// </summary>
    public interface IMetricUploader
    {
        /// <summary>
        /// Occurs after each file was handed to the destination.
        /// </summary>
        event EventHandler<MetricSentEventArgs> MetricSent;

        /// <summary>
        /// Uploads every file.
        /// </summary>
        void Upload();
    }

    /// <summary>
    /// A place that metric files are sent to.
    /// </summary>
    public interface IMetricDestination
    {
        /// <summary>
        /// Sends one metric file.
        /// </summary>
        /// <param name="metric">The file.</param>
        /// <returns>True if the destination took it.</returns>
        bool Send(MetricsUploader.MetricInfo metric);
    }

    /// <summary>
    /// Arguments of a sent metric file.
    /// </summary>
    public class MetricSentEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the MetricSentEventArgs class.
        /// </summary>
        /// <param name="sentSuccesfully">Whether the destination took the file.</param>
        /// <param name="fileName">The file name.</param>
        /// <param name="creationTime">The file's creation time.</param>
        public MetricSentEventArgs(bool sentSuccesfully, string fileName, DateTime creationTime)
        {
            this.SentSuccesfully = sentSuccesfully;
            this.FileName = fileName;
            this.CreationTime = creationTime;
        }

        /// <summary>
        /// Gets a value indicating whether the destination took the file.
        /// </summary>
        public bool SentSuccesfully { get; private set; }

        /// <summary>
        /// Gets the file name.
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// Gets the file's creation time.
        /// </summary>
        public DateTime CreationTime { get; private set; }
    }

    /// <summary>
    /// Hands metric files to a destination, one after the other.
    /// </summary>
    public class MetricsUploader : IMetricUploader
    {
        /// <summary>
        /// The destination of the files.
        /// </summary>
        private readonly IMetricDestination destination;

        /// <summary>
        /// The files to upload.
        /// </summary>
        private readonly MetricInfo[] metrics;

        /// <summary>
        /// Initializes a new instance of the MetricsUploader class.
        /// </summary>
        /// <param name="destination">The destination of the files.</param>
        /// <param name="metrics">The files to upload.</param>
        public MetricsUploader(IMetricDestination destination, MetricInfo[] metrics)
        {
            this.destination = destination;
            this.metrics = metrics;
        }

        /// <summary>
        /// Occurs after each file was handed to the destination.
        /// </summary>
        public event EventHandler<MetricSentEventArgs> MetricSent;

        /// <summary>
        /// Sends each file, closes its stream, then raises MetricSent.
        /// </summary>
        public void Upload()
        {
            foreach (MetricInfo metric in this.metrics)
            {
                bool sent = this.destination.Send(metric);
                metric.Stream.Close();
                this.MetricSent?.Invoke(this, new MetricSentEventArgs(sent, metric.FileName, metric.CreationTime));
            }
        }

        /// <summary>
        /// A metric file to upload.
        /// </summary>
        public class MetricInfo
        {
            /// <summary>
            /// Gets or sets the file's content.
            /// </summary>
            public Stream Stream { get; set; }

            /// <summary>
            /// Gets or sets the file name.
            /// </summary>
            public string FileName { get; set; }

            /// <summary>
            /// Gets or sets the file's creation time.
            /// </summary>
            public DateTime CreationTime { get; set; }
        }
    }

    /// <summary>
    /// The address that metric files are posted to.
    /// </summary>
    public class RealWebRequest
    {
        /// <summary>
        /// Initializes a new instance of the RealWebRequest class.
        /// </summary>
        /// <param name="uri">The server's address.</param>
        public RealWebRequest(Uri uri)
        {
            this.Uri = uri;
        }

        /// <summary>
        /// Gets the server's address.
        /// </summary>
        public Uri Uri { get; private set; }
    }

    /// <summary>
    /// Posts metric files to a metrics server over HTTP.
    /// </summary>
    public class HTTPDestination : IMetricDestination
    {
        /// <summary>
        /// The user identifier sent with each file.
        /// </summary>
        private readonly string uuid;

        /// <summary>
        /// The server's address.
        /// </summary>
        private readonly RealWebRequest request;

        /// <summary>
        /// The log of the outcomes.
        /// </summary>
        private readonly ILog log;

        /// <summary>
        /// Initializes a new instance of the HTTPDestination class.
        /// </summary>
        /// <param name="uuid">The user identifier sent with each file.</param>
        /// <param name="request">The server's address.</param>
        /// <param name="log">The log of the outcomes.</param>
        /// <param name="option1">Accepted; its role is not known.</param>
        /// <param name="option2">Accepted; its role is not known.</param>
        public HTTPDestination(string uuid, RealWebRequest request, ILog log, bool option1, bool option2)
        {
            this.uuid = uuid;
            this.request = request;
            this.log = log;
        }

        /// <summary>
        /// Posts the file's bytes, with the uuid and the file name in the query.
        /// </summary>
        /// <param name="metric">The file.</param>
        /// <returns>True if the server answered 2xx.</returns>
        public bool Send(MetricsUploader.MetricInfo metric)
        {
            var uri = new UriBuilder(this.request.Uri)
            {
                Query = "uuid=" + Uri.EscapeDataString(this.uuid ?? string.Empty) + "&file=" + Uri.EscapeDataString(metric.FileName),
            }.Uri;
            try
            {
                var web = (HttpWebRequest)WebRequest.Create(uri);
                web.Method = "POST";
                web.ContentType = "text/xml";
                using (Stream body = web.GetRequestStream())
                {
                    metric.Stream.CopyTo(body);
                }

                using (var response = (HttpWebResponse)web.GetResponse())
                {
                    this.log.WriteLine("Metric " + metric.FileName + " sent: " + (int)response.StatusCode);
                    return (int)response.StatusCode / 100 == 2;
                }
            }
            catch (Exception ex) when (ex is WebException || ex is IOException)
            {
                this.log.WriteLine("Metric " + metric.FileName + " not sent: " + ex.Message);
                return false;
            }
        }
    }
}
