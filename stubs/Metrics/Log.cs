/*
 * Stand-in for the maker's metrics library (namespace Metrics): the log it writes to and the
 * arguments of a log message.
 */
namespace Metrics
{
    using System;

    /// <summary>
    /// A log that the metrics library writes to.
    /// </summary>
    public interface ILog
    {
        /// <summary>
        /// Writes a message and a line.
        /// </summary>
        /// <param name="message">The message.</param>
        void WriteLine(string message);
    }

    /// <summary>
    /// Arguments of an added log message.
    /// </summary>
    public class MessageAddedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the MessageAddedEventArgs class.
        /// </summary>
        /// <param name="message">The message.</param>
        public MessageAddedEventArgs(string message)
        {
            this.Message = message;
        }

        /// <summary>
        /// Gets the message.
        /// </summary>
        public string Message { get; private set; }
    }
}
