// Stand-in for the UnityThreading plug-in: dispatchers that take work as tasks and run it where they belong.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityThreading
{
    public abstract class DispatcherBase
    {
        public Task Dispatch(Action action)
        {
            CheckAccessLimitation();
            Task task = Task.Create(action);
            AddTask(task);
            return task;
        }

        public Task<T> Dispatch<T>(Func<T> function)
        {
            CheckAccessLimitation();
            Task<T> task = new Task<T>(function);
            AddTask(task);
            return task;
        }

        internal abstract void AddTask(Task task);

        // Where a dispatcher refuses a caller; these take work from any thread.
        protected virtual void CheckAccessLimitation()
        {
        }
    }

    /// <summary>
    /// Keeps the tasks of any thread until ProcessTasks runs them on the thread that calls it (the
    /// main thread, once a frame).
    /// </summary>
    public class Dispatcher : DispatcherBase
    {
        private readonly Queue<Task> _tasks = new Queue<Task>();

        internal override void AddTask(Task task)
        {
            lock (_tasks)
            {
                _tasks.Enqueue(task);
            }
        }

        // Tasks added while these run wait for the next call.
        public void ProcessTasks()
        {
            Task[] tasks;
            lock (_tasks)
            {
                tasks = _tasks.ToArray();
                _tasks.Clear();
            }
            foreach (Task task in tasks)
            {
                task.DoInternal();
            }
        }
    }

    /// <summary>
    /// Runs each task on a worker thread.
    /// </summary>
    public class TaskDistributor : DispatcherBase
    {
        internal override void AddTask(Task task)
        {
            ThreadPool.QueueUserWorkItem(_ => task.DoInternal());
        }
    }
}
