/*
 * Runs queued asynchronous installation actions one at a time, in the order they were enqueued, on
 * a single background loop started by the constructor. EnqueueAsync wraps each caller action in a
 * closure that forwards its result or exception to a TaskCompletionSource and returns that task,
 * so callers await their own action while the loop only awaits the wrapper. One
 * CancellationTokenSource is shared by the loop, the wrappers and the Add call. Disposing cancels
 * it, waits for the loop, then runs the leftover wrappers so their callers see a cancellation
 * exception. A counter tracks actions from enqueue to completion.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.AppCenter.Installations {
    internal class ActionQueue : IActionQueue, IDisposable {
        /// <summary>
        /// Holds the wrapped actions; the loop consumes it, and Dispose drains it and then disposes
        /// it.
        /// </summary>
        private readonly BlockingCollection<Func<Task>> queue = new BlockingCollection<Func<Task>>();
        private CancellationTokenSource cancellationTokenSource;
        private Task processingTask;
        private bool disposedValue;
        /// <summary>
        /// Changed only with Interlocked and read with Volatile, since the enqueuing thread and the
        /// loop thread both touch it.
        /// </summary>
        private int pendingActions;

        public ActionQueue() {
            Start();
        }

        private void Start() {
            // Creates a new token source and loop only when no loop is alive, so a call while the
            // loop is still running does nothing.
            if (this.processingTask == null || this.processingTask.IsCompleted) {
                this.cancellationTokenSource = new CancellationTokenSource();
                this.processingTask = Task.Run(this.ProcessTasksLoopAsync);
            }
        }

        private void Stop() {
            // Cancelling makes the consuming enumeration in the loop throw
            // OperationCanceledException, which the loop catches, so Wait below returns once any
            // action in progress has finished.
            this.cancellationTokenSource?.Cancel();
            if (this.processingTask != null) {
                try {
                    this.processingTask.Wait();
                }
                catch { }
            }
        }

        /// <summary>
        /// True from an action's enqueue until its finally block, so an action the loop has just taken
        /// still counts.
        /// </summary>
        public bool HasRunningActions() {
            return Volatile.Read(ref this.pendingActions) > 0;
        }

        public Task<InstallationResult> EnqueueAsync(
            Func<CancellationToken, Task<InstallationResult>> action,
            CancellationToken callerCancellationToken
        ) {
            // Refuses new work once Dispose has cancelled the shared token.
            if (this.cancellationTokenSource == null || this.cancellationTokenSource.IsCancellationRequested) {
                throw new InvalidOperationException("Queue is not running.");
            }

            var taskCompletionSource = new TaskCompletionSource<InstallationResult>();

            Interlocked.Increment(ref this.pendingActions);
            this.queue.Add(async () => {
                // The action sees cancellation from either disposal of the queue or its caller,
                // whichever comes first.
                using var linkedCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(
                    this.cancellationTokenSource.Token,
                    callerCancellationToken);
                try {
                    // An action still queued when the queue is disposed does not run; its caller
                    // gets the cancellation.
                    this.cancellationTokenSource.Token.ThrowIfCancellationRequested();
                    InstallationResult result = await action(linkedCancellationTokenSource.Token);
                    taskCompletionSource.SetResult(result);
                }
                catch (Exception ex) {
                    // Any failure, including OperationCanceledException, faults the caller's task,
                    // so awaiting it rethrows that exception; the loop itself never sees it.
                    taskCompletionSource.SetException(ex);
                }
                finally {
                    Interlocked.Decrement(ref this.pendingActions);
                }
            }, this.cancellationTokenSource.Token);

            return taskCompletionSource.Task;
        }

        private async Task ProcessTasksLoopAsync() {
            try {
                // The consuming enumeration blocks until an item arrives or the token is
                // cancelled; awaiting each action before taking the next keeps execution strictly
                // sequential.
                foreach (Func<Task> action in this.queue.GetConsumingEnumerable(this.cancellationTokenSource.Token)) {
                    this.cancellationTokenSource.Token.ThrowIfCancellationRequested();

                    try {
                        await action();
                    }
                    catch (Exception) {
                    }
                }
            }
            catch (OperationCanceledException) {
            }
            catch (Exception) {
            }
        }

        protected virtual void Dispose(bool disposing) {
            if (!this.disposedValue) {
                if (disposing) {
                    // The loop is stopped before the collection is completed and disposed, so it
                    // is no longer enumerating it. The actions left in it are then handed their
                    // cancellation, so no caller waits forever.
                    this.Stop();
                    this.queue.CompleteAdding();
                    foreach (Func<Task> action in this.queue.GetConsumingEnumerable()) {
                        action();
                    }
                    this.queue.Dispose();
                    this.cancellationTokenSource?.Dispose();
                }

                // Set even when disposing is false, so any later call does nothing.
                this.disposedValue = true;
            }
        }

        public void Dispose() {
            this.Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
