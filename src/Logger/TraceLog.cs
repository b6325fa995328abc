/*
 * Connects trace output to a log4net logger named NMetrics and passes trace messages on to its own
 * subscribers. Each instance creates a MetricTraceListener and re-raises every message it reports
 * through MessageAdded, with this TraceLog as sender. Messages given to Write or WriteLine go to
 * the logger at warning level instead. The logger is static and settable, so all instances and
 * every class using TraceLog.Logger, such as MetricConfig, share it. Dispose releases the listener
 * once, and the finalizer path only marks the object disposed.
 */
using System;
using System.Diagnostics;
using PrivoNia.Config;
using log4net;

namespace PrivoNia.Logger
{
     /// <summary>
    /// Represents a log implementation using the Trace x Log
    /// </summary>
    public class TraceLog : Metrics.ILog, IDisposable
    {
        /// <summary>
        /// Initializes a log 4N Logger
        /// </summary>
        private static log4net.ILog logger = LogManager.GetLogger("NMetrics");

        /// <summary>
        /// Gets a log for trace
        /// </summary>
        public static log4net.ILog Logger
        {
            get
            {
                return TraceLog.logger;
            }

            set
            {
                // The field is static, so replacing the logger changes where every caller's output
                // goes from then on.
                TraceLog.logger = value;
            }
        } 

        /// <summary>
        /// Holds the TraceListener reference
        /// </summary>
        private readonly MetricTraceListener traceListener;

        /// <summary>
        /// Indicates whether the object has been disposed
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the TraceLog class
        /// </summary>
        public TraceLog()
        {
            this.traceListener = new MetricTraceListener();
            // This handler links the listener to this object's subscribers; without it, trace
            // messages would be received but not passed on.
            this.traceListener.MessageAdded += this.TraceListenerMessageAdded;
        }

        /// <summary>
        /// Occurs when a trace message is added
        /// </summary>
        public event EventHandler<Metrics.MessageAddedEventArgs> MessageAdded;

        /// <summary>
        /// Destructor
        /// </summary>
        ~TraceLog()
        {
            this.Dispose(false);
        }

        #region PublicMethods

        /// <summary>
        /// Writes a message in the source
        /// </summary>
        /// <param name="message">The message to Write.</param>
        public void Write(string message)
        {
            // Logged at warning level rather than info, so the message still appears under
            // thresholds that hide info output.
            Logger.Warn(message);
        }

        /// <summary>
        /// Writes a message in the source and adds a line
        /// </summary>
        /// <param name="message">The message to write</param>
        public void WriteLine(string message)
        {
            // Same as Write: both go to the logger at warning level.
            Logger.Warn(message);
        }

        /// <summary>
        /// Defines MessageAdded eventHandler
        /// </summary>
        /// <param name="sender">Sender that fires the event.</param>
        /// <param name="eventArgs">Message added Arguments.</param>
        private void TraceListenerMessageAdded(object sender, Metrics.MessageAddedEventArgs eventArgs)
        {
            // Make a temporary copy of the event to avoid possibility of
            // a race condition if the last subscriber unsubscribes
            // immediately after the null check and before the event is raised.
            EventHandler<Metrics.MessageAddedEventArgs> handler = this.MessageAdded;

            // Event will be null if there are no subscribers
            if (handler != null)
            {
               // The event arguments are passed on unchanged, but the sender becomes this TraceLog
               // rather than the listener.
               handler(this, eventArgs);
            }
        }

        /// <summary>
        /// Releases the allocated resources for this object
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // Dispose has already done the finalizer's work, so the finalizer need not run.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the allocated resources for this object
        /// </summary>
        /// <param name="disposing">Set true to Dispose or false to Finalize.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // Managed objects are touched only when called from Dispose. On the finalizer path
                // the listener may already have been finalized, so it is left alone.
                if (disposing)
                {
                    if (this.traceListener != null)
                    {
                        Trace.Listeners.Remove(this.traceListener);
                        this.traceListener.Dispose();
                    }
                }

                // Set on both paths so later Dispose calls do nothing.
                this.disposed = true;
            }
        }
        #endregion
    }
}
