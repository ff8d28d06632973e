/*
 * Extension methods that turn an Action or a Func<T> into a Task. RunAsync dispatches it through a
 * TaskDistributor, by default UnityThreadHelper.TaskDistributor, while AsTask only creates the
 * task without dispatching it.
 */
using System; 

namespace UnityThreading { 
    public static class ActionExtension
    {

        public static Task RunAsync(this Action that)
        {
            // The overloads without a target simply forward to the overload that takes one.
            return RunAsync(that, UnityThreadHelper.TaskDistributor);
        }

        public static Task RunAsync(this Action that, TaskDistributor target)
        {
            return target.Dispatch(that);
        }

        public static Task AsTask(this Action that)
        {
            return Task.Create(that);
        }

        public static Task<T> RunAsync<T>(this Func<T> that)
        {
            return RunAsync(that, UnityThreadHelper.TaskDistributor);
        }

        public static Task<T> RunAsync<T>(this Func<T> that, TaskDistributor target)
        {
            return target.Dispatch(that);
        }

        public static Task<T> AsTask<T>(this Func<T> that)
        {
            return new Task<T>(that);
        }
    } 
} 
