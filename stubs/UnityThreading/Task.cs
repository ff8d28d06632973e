// Stand-in for the UnityThreading plug-in: a piece of work that runs once and can be waited for.
using System;
using System.Threading;
using UnityEngine;

namespace UnityThreading
{
    public class Task
    {
        private readonly Action _action;
        private readonly ManualResetEventSlim _done = new ManualResetEventSlim(false);

        public Task(Action action)
        {
            _action = action;
        }

        protected Task()
        {
        }

        public bool IsDone { get { return _done.IsSet; } }

        public static Task Create(Action action)
        {
            return new Task(action);
        }

        // A failing task is logged; the dispatcher goes on with the next.
        internal void DoInternal()
        {
            try
            {
                Do();
            }
            catch (Exception e)
            {
                Debug.LogError("Task failed: " + e);
            }
            finally
            {
                _done.Set();
            }
        }

        protected virtual void Do()
        {
            _action();
        }

        public void Wait()
        {
            _done.Wait();
        }
    }

    public class Task<T> : Task
    {
        private readonly Func<T> _function;
        private T _result;

        public Task(Func<T> function)
        {
            _function = function;
        }

        // Waits for the task to run.
        public T Result
        {
            get
            {
                Wait();
                return _result;
            }
        }

        protected override void Do()
        {
            _result = _function();
        }
    }
}
