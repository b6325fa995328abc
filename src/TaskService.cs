/*
 * Keeps one lazily created container of named, periodic actions and the timers currently running
 * them, keyed by the same id. AddTask only registers an action with its period; nothing runs until
 * Start builds a System.Timers.Timer for that id, whose Elapsed event hands the action to Tick.
 * Stop closes and forgets the timer but keeps the registration, so the task can be started again,
 * while Delete also drops the registration. Every public method looks the task up by id first and
 * returns false when no task with that id is registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;

namespace PrivoNia
{
    /// <summary>
    /// Singleton class Task Container
    /// </summary>
    public class TaskService
    {
        /// <summary>
        /// singleton instance
        /// </summary>
        private static TaskService instance;

        /// <summary>
        /// Gets or sets Tasks 
        /// </summary>
        private ICollection<ActionTimeSpan> _tasks { get; set; }

        /// <summary>
        /// Gets or sets the timers of the started tasks, by task id
        /// </summary>
        private Dictionary<string, System.Timers.Timer> _timers { get; set; }

        /// <summary>
        /// TaskService Instance
        /// </summary>
        public static TaskService Instance
        {
            get
            {
                instance = instance == null ? new TaskService() : instance;
                return instance;
            }
        }

        /// <summary>
        /// Constructor for Task Service
        /// </summary>
        private TaskService()
        {
            this._tasks = new List<ActionTimeSpan>();
            this._timers = new Dictionary<string, System.Timers.Timer>();
        }

        /// <summary>
        /// Add task to container
        /// </summary>
        /// <param name="id">Identifier</param>
        /// <param name="action">task</param>
        /// <param name="time">period</param>
        /// <returns>if was correct added</returns>
        public bool AddTask(string id, Action action, TimeSpan time)
        {
            // Ids are compared with string equality, so matching is case-sensitive; a duplicate id
            // leaves the existing action and period untouched and returns false.
            ActionTimeSpan current = this._tasks.FirstOrDefault(t => t.Id == id);

            if (current == null)
            {
                this._tasks.Add(new ActionTimeSpan
                {
                    Id = id,
                    ActionToExecute = action,
                    Laps = time
                });

                return true;
            }
            return false;
        }

        /// <summary>
        /// Start all tasks
        /// </summary>
        public void StartAll()
        {
            // Start stops each task's own timer anyway, so after this loop every registered task
            // runs on a freshly created timer.
            this.StopAll();

            foreach (ActionTimeSpan t in this._tasks)
            {
                this.Start(t.Id);
            }
        }

        /// <summary>
        /// Stop All tasks
        /// </summary>
        public void StopAll()
        {
            foreach (ActionTimeSpan t in this._tasks)
            {
                this.Stop(t.Id);
            }
        }

        /// <summary>
        /// Dispose all tasks
        /// </summary>
        public void DeleteAll()
        {
            this.StopAll();

            // StopAll has already closed and removed every timer, so clearing the map here only
            // drops whatever entries are left.
            this._tasks.Clear();
            this._timers.Clear();
        }

        /// <summary>
        /// Start specific task
        /// </summary>
        /// <param name="id">identifier</param>
        public bool Start(string id)
        {
            // Stopping first removes any timer for this id, so starting a task that is already
            // running restarts its period from zero instead of adding a second timer.
            this.Stop(id);

            ActionTimeSpan ts = this._tasks.FirstOrDefault(t => t.Id == id);

            if (ts != null)
            {
                if (!this._timers.ContainsKey(id))
                {
                    System.Timers.Timer myTimer = new System.Timers.Timer();
                    myTimer.BeginInit();
                    // The period becomes whole milliseconds, e.g. TimeSpan.FromSeconds(300) gives
                    // 300000; a zero or negative period makes the Interval setter throw
                    // ArgumentException.
                    myTimer.Interval = (int)ts.Laps.TotalMilliseconds;
                    // The handler reads ActionToExecute from the stored entry at each tick, and
                    // because AutoReset defaults to true the timer keeps firing every interval
                    // until Stop closes it.
                    myTimer.Elapsed += (object sender, ElapsedEventArgs args) => this.Tick(ts.ActionToExecute);
                    myTimer.EndInit();

                    myTimer.Start();

                    this._timers.Add(ts.Id, myTimer);
                }
                else
                {
                    this.Edit(id, ts.Laps);

                    var timer = this._timers.First(t => t.Key == ts.Id).Value;
                    timer.Start();
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Change specific task
        /// </summary>
        /// <param name="id">identifier</param>
        /// <param name="timespan">timespan</param>
        public bool Edit(string id, TimeSpan timespan)
        {
            ActionTimeSpan ts = this._tasks.FirstOrDefault(t => t.Id == id);
            if (ts != null)
            {
                // The new period is stored even when no timer is running, so the next Start uses
                // it.
                ts.Laps = timespan;

                if (this._timers.ContainsKey(id))
                {
                    // For a running task the timer gets the new interval and is started again, so
                    // the next tick comes one full new period later.
                    var timer = this._timers.First(t => t.Key == ts.Id).Value;
                    timer.BeginInit();
                    timer.Interval = (int)ts.Laps.TotalMilliseconds;
                    timer.EndInit();
                    timer.Start();
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Stop specific task
        /// </summary>
        /// <param name="id">identifier</param>
        public bool Stop(string id)
        {
            ActionTimeSpan ts = _tasks.FirstOrDefault(t => t.Id == id);

            if (ts != null)
            {
                if (this._timers.ContainsKey(id))
                {
                    // Closing releases the timer, and removing its entry is what lets the next
                    // Start create a new one.
                    var timer = this._timers.First(t => t.Key == ts.Id).Value;
                    timer.Stop();
                    timer.Close();
                    this._timers.Remove(id);
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Remove speciphic task
        /// </summary>
        /// <param name="id">identifier</param>
        public bool Delete(string id)
        {
            ActionTimeSpan ts = this._tasks.FirstOrDefault(t => t.Id == id);
            // Stop already closes and removes the timer, so the check below normally finds
            // nothing; removing the entry lets the id be added again with AddTask.
            Stop(id);

            if (ts != null)
            {
                if (this._timers.ContainsKey(id))
                {
                    _timers.Remove(id);
                }
                _tasks.Remove(ts);
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Execute the action in the task list
        /// </summary>
        /// <param name="action">task</param>
        private async void Tick(Action action)
        {
            try
            {
                // Awaiting the action on a pool task lets any exception it throws be caught and
                // logged here rather than escape on the timer thread; since each tick starts its
                // own task, an action slower than its period can run overlapping itself.
                await Task.Run(() => action());
            }
            catch (Exception ex)
            {
                PrivoNia.Logger.TraceLog.Logger.Error("TaskService - Tick: the task failed.", ex);
            }
        }
    }
}
