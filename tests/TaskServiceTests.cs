/*
 * Drives the shared TaskService singleton through adding, starting, editing, stopping and deleting
 * named periodic tasks. Run counts are measured across Thread.Sleep windows and checked against
 * wide ranges to tolerate timer jitter. Each test deletes its tasks at the end, because Instance
 * is shared between tests.
 */
namespace PrivoNia.Tests
{
    using System;
    using System.Threading;
    using log4net.Appender;
    using log4net.Config;
    using log4net.Core;
    using Xunit;

    public class TaskServiceTests
    {
        [Fact]
        public void StartedTaskRunsEachPeriodUntilStopped()
        {
            TaskService tasks = TaskService.Instance;
            int runs = 0;
            Assert.True(tasks.AddTask("count", () => Interlocked.Increment(ref runs), TimeSpan.FromHours(1)));
            // A second add under an existing name is refused, and the first task keeps its
            // one-hour period.
            Assert.False(tasks.AddTask("count", () => { }, TimeSpan.FromMilliseconds(50)));

            Assert.True(tasks.Start("count"));
            Thread.Sleep(300);
            // Start does not run the task at once: with a one-hour period, nothing runs within 300
            // ms.
            Assert.Equal(0, runs);
            // Edit changes the period of a task that is already running. At 50 ms over 500 ms,
            // about ten runs are expected, and 2 to 20 are allowed.
            Assert.True(tasks.Edit("count", TimeSpan.FromMilliseconds(50)));
            Thread.Sleep(500);
            tasks.StopAll();
            // The pause lets a run that is already in flight finish before the count is taken.
            Thread.Sleep(100);
            int stoppedAt = runs;
            Assert.InRange(stoppedAt, 2, 20);
            Thread.Sleep(300);
            Assert.Equal(stoppedAt, runs);

            // StopAll leaves tasks registered, so StartAll can resume them.
            tasks.StartAll();
            Thread.Sleep(300);
            Assert.True(runs > stoppedAt);
            Assert.True(tasks.Stop("count"));
            Assert.True(tasks.Delete("count"));
            // After Delete, every call on the name reports false.
            Assert.False(tasks.Start("count"));
            Assert.False(tasks.Edit("count", TimeSpan.FromSeconds(1)));
            Assert.False(tasks.Stop("count"));
            Assert.False(tasks.Delete("count"));
        }

        [Fact]
        public void TaskThatThrowsIsLoggedAndRunsAgain()
        {
            var memory = new MemoryAppender();
            BasicConfigurator.Configure(memory);
            TaskService tasks = TaskService.Instance;
            int runs = 0;
            tasks.AddTask("throws", () => { Interlocked.Increment(ref runs); throw new InvalidOperationException(); }, TimeSpan.FromMilliseconds(50));

            tasks.Start("throws");
            Thread.Sleep(500);
            tasks.Delete("throws");

            // Two or more runs show that a thrown exception does not end the schedule; each
            // failure is logged at Error level.
            Assert.InRange(runs, 2, 20);
            Assert.Contains(memory.GetEvents(), e => e.Level == Level.Error && e.ExceptionObject is InvalidOperationException);
        }

        [Fact]
        public void DeleteAllRemovesEveryTask()
        {
            TaskService tasks = TaskService.Instance;
            tasks.AddTask("first", () => { }, TimeSpan.FromSeconds(1));
            tasks.AddTask("second", () => { }, TimeSpan.FromSeconds(1));
            tasks.StartAll();

            // Tasks that are running are removed too; the false results from Start show that
            // neither name is registered any more.
            tasks.DeleteAll();

            Assert.False(tasks.Start("first"));
            Assert.False(tasks.Start("second"));
        }
    }
}
