// Stand-in for the WinRT asynchronous types of Windows.Foundation (IAsyncOperation<T>, IAsyncOperationWithProgress<T, P>)
// and the AsTask extensions of System.WindowsRuntimeSystemExtensions, which the Windows SDK projections provide on Windows.
// Here each operation is backed by a Task that starts at once; Cancel() requests cancellation of its work, and an
// operation whose work stops on that request ends as cancelled.
namespace Windows.Foundation
{
    public delegate void AsyncOperationProgressHandler<TResult, TProgress>(IAsyncOperationWithProgress<TResult, TProgress> asyncInfo, TProgress progressInfo);

    public interface IAsyncInfo
    {
        void Cancel();
    }

    public interface IAsyncOperation<TResult> : IAsyncInfo
    {
    }

    public interface IAsyncOperationWithProgress<TResult, TProgress> : IAsyncInfo
    {
        AsyncOperationProgressHandler<TResult, TProgress> Progress { get; set; }
    }
}

namespace Windows.Internal
{
    using global::Windows.Foundation;

    /// <summary>An asynchronous operation over a Task; the work gets a token that <see cref="Cancel"/> trips.</summary>
    public class TaskAsyncOperation<TResult> : IAsyncOperation<TResult>
    {
        private readonly CancellationTokenSource cancellation = new CancellationTokenSource();

        public TaskAsyncOperation(Func<CancellationToken, Task<TResult>> work)
        {
            Task = Start(() => work(cancellation.Token));
        }

        protected TaskAsyncOperation()
        {
        }

        /// <summary>Ends as RanToCompletion, Faulted, or Canceled when the work stopped on a cancel request.</summary>
        public Task<TResult> Task { get; protected set; }

        protected CancellationToken CancellationToken => cancellation.Token;

        public void Cancel()
        {
            if (!Task.IsCompleted)
            {
                cancellation.Cancel();
            }
        }

        protected Task<TResult> Start(Func<Task<TResult>> work)
        {
            var completion = new TaskCompletionSource<TResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            global::System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    completion.TrySetResult(await work().ConfigureAwait(false));
                }
                catch (OperationCanceledException) when (cancellation.IsCancellationRequested)
                {
                    completion.TrySetCanceled(cancellation.Token);
                }
                catch (Exception ex)
                {
                    completion.TrySetException(ex);
                }
            });
            return completion.Task;
        }
    }

    /// <summary>An asynchronous operation with progress over a Task; reports reach the Progress handler.</summary>
    public class TaskAsyncOperationWithProgress<TResult, TProgress> : TaskAsyncOperation<TResult>, IAsyncOperationWithProgress<TResult, TProgress>
    {
        private readonly object sync = new object();
        private AsyncOperationProgressHandler<TResult, TProgress> progress;
        private readonly List<TProgress> pendingReports = new List<TProgress>();

        public TaskAsyncOperationWithProgress(Func<CancellationToken, Action<TProgress>, Task<TResult>> work)
        {
            Task = Start(() => work(CancellationToken, Report));
        }

        /// <summary>
        /// The handler of progress reports. The work starts before a caller can attach it, so the reports made before
        /// then are handed to the first handler when it is attached.
        /// </summary>
        public AsyncOperationProgressHandler<TResult, TProgress> Progress
        {
            get => progress;
            set
            {
                List<TProgress> pending;
                lock (sync)
                {
                    progress = value;
                    pending = value != null ? pendingReports.ToList() : new List<TProgress>();
                    if (value != null)
                    {
                        pendingReports.Clear();
                    }
                }

                foreach (var report in pending)
                {
                    value(this, report);
                }
            }
        }

        private void Report(TProgress value)
        {
            AsyncOperationProgressHandler<TResult, TProgress> handler;
            lock (sync)
            {
                handler = progress;
                if (handler == null)
                {
                    pendingReports.Add(value);
                    return;
                }
            }

            handler(this, value);
        }
    }
}

namespace System
{
    using global::Windows.Foundation;
    using global::Windows.Internal;

    /// <summary>The AsTask bridges of the Windows SDK: cancelling the token cancels the operation.</summary>
    public static class WindowsRuntimeSystemExtensions
    {
        public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> source) => AsTask(source, CancellationToken.None);

        public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> source, CancellationToken cancellationToken) =>
            Bridge(source, ((TaskAsyncOperation<TResult>)source).Task, cancellationToken);

        public static Task<TResult> AsTask<TResult, TProgress>(this IAsyncOperationWithProgress<TResult, TProgress> source) =>
            AsTask(source, CancellationToken.None);

        public static Task<TResult> AsTask<TResult, TProgress>(this IAsyncOperationWithProgress<TResult, TProgress> source, CancellationToken cancellationToken) =>
            Bridge(source, ((TaskAsyncOperation<TResult>)source).Task, cancellationToken);

        private static async Task<TResult> Bridge<TResult>(IAsyncInfo source, Task<TResult> task, CancellationToken cancellationToken)
        {
            if (!cancellationToken.CanBeCanceled)
            {
                return await task.ConfigureAwait(false);
            }

            using (cancellationToken.Register(source.Cancel))
            {
                return await task.ConfigureAwait(false);
            }
        }
    }
}
