/*
 * Dispatcher with no queue: AddTask runs each task's DoInternal straight away on the caller's
 * thread, and CheckAccessLimitation checks nothing. Null is a shared instance.
 */
namespace UnityThreading { 
    public class NullDispatcher : DispatcherBase
    {
        public static NullDispatcher Null = new NullDispatcher();

        public NullDispatcher()
        {
        }

        protected override void CheckAccessLimitation()
        {
        }

        internal override void AddTask(Task task)
        {
            task.DoInternal();
        }
    } 
} 
