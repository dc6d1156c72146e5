using System;
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.AppCenter.Installations
{
    /// <summary>
    /// Runs queued installation work one at a time. Disposing stops the queue.
    /// </summary>
    internal interface IActionQueue : IDisposable
    {
        Task<InstallationResult> EnqueueAsync(Func<CancellationToken, Task<InstallationResult>> action, CancellationToken callerCancellationToken);

        /// <summary>
        /// True while work is waiting or running.
        /// </summary>
        bool HasRunningActions();
    }
}
