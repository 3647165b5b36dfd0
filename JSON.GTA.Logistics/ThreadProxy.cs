/*
 * Runs a function on the thread pool and hands its result or exception, with a caller-supplied
 * state object, to one callback posted back to the calling synchronization context.
 */
using System;
using System.Threading;

namespace JSON.GTA.Utilities
{
    public class ThreadProxyCallbackResult
    {
        public object Result { get; set; }
        public Exception Error { get; set; }
        public bool HasError { get { return Error != null; } }
        public object State { get; set; }
    }

    public static class ThreadProxy
    {
        //func runs on the thread pool, callback on the caller's context (the WPF thread)
        public static void Execute<T, TResult>(Func<T, TResult> func, T arg, Action<ThreadProxyCallbackResult> callback, object state)
        {
            // Captured on the caller's thread before queuing; with no context the callback runs on
            // the pool thread instead.
            var context = SynchronizationContext.Current;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                var result = new ThreadProxyCallbackResult { State = state };
                try
                {
                    result.Result = func(arg);
                }
                catch (Exception ex)
                {
                    // Exceptions do not escape the pool thread; they reach the callback through
                    // Error and HasError.
                    result.Error = ex;
                }
                if (context == null)
                    callback(result);
                else
                    context.Post(r => callback(result), null);
            });
        }
    }
}
