using System.Windows;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.AppCenter;

/// <summary>
/// Represents a dispatcher that operates on the main thread.
/// </summary>
public class MainThreadDispatcher : IDispatcher
{
    /// <summary>
    /// Initializes a new instance of the <see cref="MainThreadDispatcher"/> class.
    /// </summary>
    public MainThreadDispatcher() : base()
    {
    }

    /// <inheritdoc/>
    public bool CheckAccess()
    {
        // With no current Application callbacks run on the caller's thread, so it has access.
        return Application.Current?.Dispatcher.CheckAccess() ?? true;
    }

    /// <inheritdoc/>
    public void Invoke(Action callback)
    {
        // Runs the callback on the caller's thread when there is no current Application.
        if (Application.Current != null)
        {
            Application.Current.Dispatcher.Invoke(callback);
        }
        else
        {
            callback();
        }
    }

    /// <inheritdoc/>
    public Task InvokeAsync(Action callback)
    {
        // Runs the callback on the caller's thread when there is no current Application.
        return Application.Current?.Dispatcher.InvokeAsync(callback).Task ?? RunOnCallerThread(new Task(callback));
    }

    /// <inheritdoc/>
    public T? InvokeFunc<T>(Func<T> callback)
    {
        if (Application.Current != null)
        {
            return Application.Current.Dispatcher.Invoke(callback);
        }

        // Without an Application the callback runs on the caller's thread.
        return callback();
    }

    /// <inheritdoc/>
    public Task<T>? InvokeFuncAsync<T>(Func<T> callback)
    {
        return Application.Current?.Dispatcher.InvokeAsync(callback).Task ?? RunOnCallerThread(new Task<T>(callback));
    }

    /// <inheritdoc/>
    public Task InvokeAsync(Action callback, DispatcherPriority priority)
    {
        // The local priority is cast to the WPF enum by numeric value.
        return Application.Current?.Dispatcher.InvokeAsync(callback, (System.Windows.Threading.DispatcherPriority)priority).Task ?? RunOnCallerThread(new Task(callback));
    }

    /// <inheritdoc/>
    public void VerifyAccess()
    {
        // Without an Application no check is made, so nothing is thrown.
        Application.Current?.Dispatcher.VerifyAccess();
    }

    /// <summary>
    /// Runs the task at once on the caller's thread, as silent mode has no WPF Application. As
    /// with the WPF dispatcher, an exception of the callback ends up in the returned task.
    /// </summary>
    private static TTask RunOnCallerThread<TTask>(TTask task) where TTask : Task
    {
        task.RunSynchronously();
        return task;
    }
}
