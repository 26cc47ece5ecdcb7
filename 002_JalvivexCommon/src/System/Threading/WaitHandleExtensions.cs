/*
 * Wraps a WaitHandle in a Task through a one-shot thread-pool wait: the task completes when the
 * handle is signalled and is cancelled when the timeout elapses first.
 */
using System.Threading.Tasks;

namespace System.Threading
{
    public static class WaitHandleExtensions
    {
        public static Task AsTask(this WaitHandle handle)
        {
            // -1 means the wait has no timeout.
            return AsTask(handle, -1);
        }

        public static Task AsTask(this WaitHandle handle, int timeoutInMilliseconds)
        {
            var tcs = new TaskCompletionSource<object>();
            var registration = ThreadPool.RegisterWaitForSingleObject(handle, (state, timedOut) =>
            {
                var localTcs = (TaskCompletionSource<object>) state;

                if (timedOut)
                    localTcs.TrySetCanceled();
                else
                    localTcs.TrySetResult(null);
            }, tcs, timeoutInMilliseconds, true);
            // Once the task finishes, the wait registration is released.
            tcs.Task.ContinueWith(_ => registration.Unregister(null));

            return tcs.Task;
        }
    }
}
