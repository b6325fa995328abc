/*
 * Checks that a TraceLog forwards Trace output to MessageAdded handlers, passing itself as sender,
 * until it is disposed. Its own Write and WriteLine calls instead go to log4net as warnings under
 * the NMetrics logger.
 */
namespace PrivoNia.Tests
{
    using System.Diagnostics;
    using System.Linq;
    using log4net.Appender;
    using log4net.Config;
    using log4net.Core;
    using PrivoNia.Logger;
    using Xunit;

    public class TraceLogTests
    {
        [Fact]
        public void TraceReachesSubscribersAndWriteLogsWarnings()
        {
            var memory = new MemoryAppender();
            BasicConfigurator.Configure(memory);
            string message = null;
            using (var log = new TraceLog())
            {
                object sender = null;
                log.MessageAdded += (s, e) => { sender = s; message = e.Message; };

                Trace.WriteLine("traced");
                log.Write("written");
                log.WriteLine("line");

                Assert.Same(log, sender);
                // Message is still "traced" after Write and WriteLine, which shows that those
                // calls do not raise the event.
                Assert.Equal("traced", message);
            }

            // After disposal, trace output no longer reaches the handler.
            Trace.WriteLine("after dispose");
            Assert.Equal("traced", message);

            // The MemoryAppender captures every logger, so events are filtered by name.
            var events = memory.GetEvents().Where(e => e.LoggerName == "NMetrics").ToList();
            Assert.Equal(new[] { "written", "line" }, events.Select(e => e.RenderedMessage));
            Assert.All(events, e => Assert.Equal(Level.Warn, e.Level));
        }
    }
}
