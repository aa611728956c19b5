// Stand-in for Addressables' UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle (completes on the main loop).
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.ResourceManagement.ResourceLocations { }

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle
    {
        private readonly Task task;
        internal AsyncOperationHandle(Task task) { this.task = task; }
        public Task Task => task ?? Task.CompletedTask;
    }

    public struct AsyncOperationHandle<T>
    {
        private readonly Task<T> task;
        internal AsyncOperationHandle(Task<T> task) { this.task = task; }
        public Task<T> Task => task ?? System.Threading.Tasks.Task.FromResult(default(T));
        /// <summary>The result once done; default (null) before that or on failure.</summary>
        public T Result => Task.IsCompleted ? Task.Result : default(T);

        /// <summary>
        /// A handle that completes with result from the main loop: posted to the current SynchronizationContext
        /// (run inside Player.Step), or at once when there is none.
        /// </summary>
        internal static AsyncOperationHandle<T> CompleteOnMainLoop(T result)
        {
            var source = new TaskCompletionSource<T>();
            var context = SynchronizationContext.Current;
            if (context == null) source.SetResult(result);
            else context.Post(_ => source.SetResult(result), null);
            return new AsyncOperationHandle<T>(source.Task);
        }
    }
}
