/*
 * Helpers for running tasks without awaiting them and for turning a single event raise into an
 * awaitable Task.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace UILib.Extensions
{
    internal static class TaskExtensions
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Forget(this Task task) => task.ContinueWith(x => { } , TaskContinuationOptions.OnlyOnFaulted)
            .ConfigureAwait(false);

        /// <summary>
        /// This is async void, so an exception is never seen by the caller; it reaches the handler,
        /// or is dropped when the handler is null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async void FireAndForgetSafeAsync(this Task task, Action<Exception> handler = null)
        {
            try
            {
                await task;
            }
            catch (Exception e)
            {
                handler?.Invoke(e);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Task<TEventArgs> TaskFromEvent<TDelegate, TEventArgs>(Action<TDelegate> addHandler,
            Action<TDelegate> removeHandler)
            where TDelegate : Delegate
            where TEventArgs : EventArgs
        {
            // Completes once, with the first event args raised.
            var tcs = new TaskCompletionSource<TEventArgs>();
            TDelegate specificHandler = default;

            Action<object, TEventArgs> handler = null;
            handler = (sender, e) =>
            {
                removeHandler(specificHandler);
                handler = null;

                tcs.SetResult(e);
                tcs = null;
            };

            // Rebuilds the lambda as the event's own delegate type so addHandler and removeHandler
            // can accept it. TDelegate must match an (object, TEventArgs) signature, or
            // CreateDelegate throws.
            specificHandler = (TDelegate)Delegate.CreateDelegate(typeof(TDelegate), handler.Target,
                handler.GetMethodInfo());

            // specificHandler is assigned before subscribing, so the handler can unsubscribe that
            // same instance on first raise.
            addHandler.Invoke(specificHandler);
            return tcs.Task;
        }
    }
}
