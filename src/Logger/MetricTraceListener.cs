/*
 * Catches every message written through System.Diagnostics.Trace in the process and hands it to
 * subscribers of MessageAdded. The constructor adds the listener to the global Trace.Listeners
 * collection, so creating it is enough to start receiving. Write and WriteLine both end in
 * OnMessageAdded, which raises the event with the text wrapped in MessageAddedEventArgs.
 */
using System;
using System.Diagnostics;

namespace PrivoNia.Logger
{
    /// <summary>
    /// Represents a definition of nMetrics TraceListener
    /// </summary>
    public class MetricTraceListener : TraceListener
    {
        /// <summary>
        ///The message added event
        /// </summary> 
        public event EventHandler<Metrics.MessageAddedEventArgs> MessageAdded;

        /// <summary>
        /// Initializes a new instance of the MetricsTraceListener class
        /// </summary>
        public MetricTraceListener()
        {
            // Because it registers here, the listener receives messages from the moment it exists
            // and for as long as it stays in the collection.
            Trace.Listeners.Add(this);
        }

        /// <summary>
        /// Writes the specified message to the listener you create in the derived class.
        /// </summary>
        /// <param name="message">The message.</param>
        public override void Write(string message)
        {
            this.OnMessageAdded(message);
        }

        /// <summary>
        /// Writes the specified message to the listener you create in the derived class, followed by a line terminator.
        /// </summary>
        /// <param name="message">The message</param>
        public override void WriteLine(string message)
        { 
            // No line terminator is added, so subscribers cannot tell a WriteLine from a Write.
            this.OnMessageAdded(message);
        }

        /// <summary>
        /// Called when message added.
        /// </summary>
        /// <param name="message">The message.</param>
        private void OnMessageAdded(string message)
        {
            // Make a temporary copy of the event to avoid possibility of
            // a race condition if the last subscriber unsubscribes
            // immediately after the null check and before the event is raised.
            EventHandler<Metrics.MessageAddedEventArgs> handler = this.MessageAdded;

            // Event will be null if there are no subscribers
            if (handler != null)
            {
                handler(this, new Metrics.MessageAddedEventArgs(message));
            }
        }
    }
}
