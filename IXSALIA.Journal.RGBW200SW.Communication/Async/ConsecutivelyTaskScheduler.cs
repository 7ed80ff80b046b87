using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace IXSALIA.Journal.RGBW200SW.Communication.Async
{
    /// <summary>
    /// Task scheduler that runs queued tasks strictly one after another, in the order they were
    /// queued, on thread pool threads. Only one pool work item drains the queue at a time, so two
    /// tasks never overlap.
    /// </summary>
    public class ConsecutivelyTaskScheduler : TaskScheduler
    {

        /// <summary>
        /// Whether the current thread is processing work items.
        /// </summary>
        [ThreadStatic]
        private static bool _currentThreadIsProcessingItems;
        
        /// <summary>
        /// The list of tasks to be executed.
        /// </summary>
        private readonly LinkedList<Task> _tasks = new LinkedList<Task>(); // protected by lock(_tasks)

        /// <summary>
        /// The maximum concurrency level allowed by this scheduler.
        /// </summary>
        private readonly int _maxDegreeOfParallelism;

        /// <summary>
        /// The number of delegates currently queued or running.
        /// </summary>
        private int _delegatesQueuedOrRunning = 0; // protected by lock(_tasks)

        /// <summary>
        /// Initializes an instance of the ConsecutivelyTaskScheduler class which
        /// executes one task at a time.
        /// </summary>
        public ConsecutivelyTaskScheduler()
        {
            // Fixed at 1; the queue-and-drain logic and the consecutive ordering both rest on this
            // value.
            this._maxDegreeOfParallelism = 1;
        }

        /// <summary>
        /// Queues a task to the scheduler.
        /// </summary>
        /// <param name="task">The task to be queued.</param>
        protected sealed override void QueueTask(Task task)
        {
            // Add the task to the list of tasks to be processed.  If there aren't enough
            // delegates currently queued or running to process tasks, schedule another.
            lock (_tasks)
            {
                // Tasks are appended at the end and taken from the front, so execution order is
                // queue order.
                _tasks.AddLast(task);
                // A new pool work item is started only when no drainer is active; otherwise the
                // running drainer picks this task up from the list.
                if (_delegatesQueuedOrRunning < _maxDegreeOfParallelism)
                {
                    // Incremented under the same lock as the add, so the drainer's count check and
                    // decrement cannot interleave with it and leave a task stranded.
                    ++_delegatesQueuedOrRunning;
                    NotifyThreadPoolOfPendingWork();
                }
            }
        }

        /// <summary>
        /// Informs the ThreadPool that there's work to be executed for this scheduler.
        /// </summary>
        private void NotifyThreadPoolOfPendingWork()
        {
            // The work item loops until the list is empty, so one notification may run many tasks.
            ThreadPool.UnsafeQueueUserWorkItem(_ =>
            {
                // Note that the current thread is now processing work items.
                // This is necessary to enable inlining of tasks into this thread.
                _currentThreadIsProcessingItems = true;
                // The finally clears the thread-static flag even if a task throws, so a reused
                // pool thread does not later accept inlined tasks.
                try
                {
                    // Process all available items in the queue.
                    while (true)
                    {
                        // The task is taken under the lock but run outside it, so tasks running on
                        // this scheduler can still queue more work without blocking.
                        Task item;
                        lock (_tasks)
                        {
                            // When there are no more items to be processed,
                            // note that we're done processing, and get out.
                            if (_tasks.Count == 0)
                            {
                                // Decremented under the lock in the same step that sees an empty
                                // list, so the next QueueTask knows to start a new drainer.
                                --_delegatesQueuedOrRunning;
                                break;
                            }

                            // Get the next item from the queue
                            item = _tasks.First.Value;
                            // Removed before running, so TryDequeue cannot find a task that is
                            // already executing.
                            _tasks.RemoveFirst();
                        }

                        // Execute the task we pulled out of the queue
                        base.TryExecuteTask(item);
                    }
                }
                // We're done processing items on the current thread
                finally { _currentThreadIsProcessingItems = false; }
            }, null);
        }

        /// <summary>
        /// Attempts to execute the specified task on the current thread.
        /// </summary>
        /// <param name="task">The task to be executed.</param>
        /// <param name="taskWasPreviouslyQueued"></param>
        /// <returns>Whether the task could be executed on the current thread.</returns>
        protected sealed override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            // If this thread isn't already processing a task, we don't support inlining
            if (!_currentThreadIsProcessingItems) return false;

            // If the task was previously queued, remove it from the queue
            if (taskWasPreviouslyQueued)
                // Try to run the task.
                return (TryDequeue(task) && TryExecuteTask(task));
            else
                return TryExecuteTask(task);
        }

        /// <summary>
        /// Attempts to remove a previously scheduled task from the scheduler.
        /// </summary>
        /// <param name="task">The task to be removed.</param>
        /// <returns>Whether the task could be found and removed.</returns>
        protected sealed override bool TryDequeue(Task task)
        {
            // Returns false when the task has already been taken by the drainer or was never
            // queued.
            lock (_tasks) return _tasks.Remove(task);
        }

        /// <summary>
        /// Gets the maximum concurrency level supported by this scheduler.
        /// </summary>
        public sealed override int MaximumConcurrencyLevel { get { return _maxDegreeOfParallelism; } }

        /// <summary>
        /// Gets an enumerable of the tasks currently scheduled on this scheduler.
        /// </summary>
        /// <returns>An enumerable of the tasks currently scheduled.</returns>
        protected sealed override IEnumerable<Task> GetScheduledTasks()
        {
            // Tries the lock for at most 10 ms; if it is not obtained, NotSupportedException is
            // thrown rather than blocking the caller.
            bool lockTaken = false;
            try
            {
                // The list itself is returned, not a copy, and the lock is released before the
                // caller enumerates it.
                Monitor.TryEnter(_tasks, 10, ref lockTaken);
                if (lockTaken) return _tasks;
                else throw new NotSupportedException();
            }
            finally
            {
                if (lockTaken) Monitor.Exit(_tasks);
            }
        }
    }
}
