/*
 * Checks that ActionQueue runs the asynchronous actions it is given strictly one after another, in
 * the order they were queued. It checks that HasRunningActions is true only while an action is in
 * progress, and that each action's result or exception comes back through the task EnqueueAsync
 * returned to its caller. The first test holds its first action open on a gate so it can look at
 * the queue mid-run, then releases it and checks the log of start and end marks. The second test
 * shows that a throwing action fails only its own caller's task and the queue goes on.
 */
using System.Collections.Concurrent;
using QuareFen.AppCenter.Installations;
using Xunit;

namespace QuareFen.AppCenter.Tests
{
    public class ActionQueueTests
    {
        /// <summary>
        /// Upper bound for every wait in these tests: if a wait hits it, the Assert.Same on WhenAny
        /// fails instead of hanging the run.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        [Fact]
        public async Task RunsQueuedActionsOneAtATimeInOrderAndReportsWhileTheyRun()
        {
            using var queue = new ActionQueue();
            Assert.False(queue.HasRunningActions());

            var log = new ConcurrentQueue<string>();
            // running counts how many action bodies are inside at once, and mostRunning keeps its
            // peak, so any overlap between actions would push it above 1.
            int running = 0, mostRunning = 0;
            // Continuations run asynchronously, so that releasing the first action does not run the queue's loop on
            // this thread.
            var firstStarted = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var releaseFirst = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

            // Builds an action that logs its start, signals firstStarted when it is the "first"
            // one, waits on gate, logs its end and returns the given result, so the test decides
            // when each action may end.
            Func<CancellationToken, Task<InstallationResult>> Work(string name, Task gate, InstallationResult result) => async _ =>
            {
                // Interlocked keeps the count right even if the queue ran two bodies on different
                // threads.
                int now = Interlocked.Increment(ref running);
                mostRunning = Math.Max(mostRunning, now);
                log.Enqueue(name + " start");
                if (name == "first")
                {
                    firstStarted.SetResult(true);
                }

                await gate;
                log.Enqueue(name + " end");
                Interlocked.Decrement(ref running);
                return result;
            };

            var firstResult = new InstallationResult(null, InstallationOperation.Install, InstallationResultStatus.Completed, null);
            var secondResult = new InstallationResult(null, InstallationOperation.Install, InstallationResultStatus.Error, null);
            // Both actions are queued before either finishes; the second one's gate is already
            // complete, so only the queue's ordering keeps it from starting early.
            Task<InstallationResult> first = queue.EnqueueAsync(Work("first", releaseFirst.Task, firstResult), CancellationToken.None);
            Task<InstallationResult> second = queue.EnqueueAsync(Work("second", Task.CompletedTask, secondResult), CancellationToken.None);

            // Waits for the first body to begin; if it never does within Timeout, WhenAny returns
            // the delay and the assertion fails.
            Assert.Same(firstStarted.Task, await Task.WhenAny(firstStarted.Task, Task.Delay(Timeout)));
            // The pause gives a queue that wrongly ran actions side by side time to start the
            // second action, which would then show up in the log.
            await Task.Delay(200);
            Assert.True(queue.HasRunningActions());
            Assert.Equal(new[] { "first start" }, log);

            // Opening the gate lets the first action end, and only then may the queue start the
            // second.
            releaseFirst.SetResult(true);
            Task both = Task.WhenAll(first, second);
            Assert.Same(both, await Task.WhenAny(both, Task.Delay(Timeout)));
            // The queue completes its callers' tasks on its own loop, so this method may now be running there, where the
            // action has not yet ended and Dispose would wait for the loop itself: leave it.
            await Task.Yield();

            // Start and end marks must pair up without interleaving: first start, first end,
            // second start, second end.
            Assert.Equal(new[] { "first start", "first end", "second start", "second end" }, log);
            Assert.Equal(1, mostRunning);
            Assert.Same(firstResult, first.Result);
            Assert.Same(secondResult, second.Result);
            // HasRunningActions may stay true for a moment after the callers' tasks complete, so
            // this polls it for up to Timeout instead of checking once.
            Assert.True(SpinWait.SpinUntil(() => !queue.HasRunningActions(), Timeout));
        }

        [Fact]
        public async Task HandsAnActionsFailureToItsCallerAndRunsTheNext()
        {
            using var queue = new ActionQueue();
            var expected = new InstallationResult(null, InstallationOperation.Install, InstallationResultStatus.Completed, null);

            // The lambda throws synchronously rather than returning a faulted task, and the test
            // expects the queue to deliver that exception to this caller's task as well.
            Task<InstallationResult> failing = queue.EnqueueAsync(_ => throw new InvalidOperationException("boom"), CancellationToken.None);
            Task<InstallationResult> next = queue.EnqueueAsync(_ => Task.FromResult(expected), CancellationToken.None);

            var exception = await Assert.ThrowsAsync<InvalidOperationException>(() => failing);
            Assert.Equal("boom", exception.Message);
            // The failure does not stop the queue: the next action still runs and its result
            // reaches its own caller.
            Assert.Same(expected, await next);
            // As in the first test, the yield moves this method off the queue's loop before
            // Dispose runs.
            await Task.Yield();
        }
    }
}
