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
    public MainThreadDispatcher()
    {
    }

    /// <inheritdoc/>
    public bool CheckAccess()
    {
        // With no current Application this reports no access instead of throwing.
        return Application.Current?.Dispatcher.CheckAccess() ?? false;
    }

    /// <inheritdoc/>
    public void Invoke(Action callback)
    {
        // Does nothing when there is no current Application.
        Application.Current?.Dispatcher.Invoke(callback);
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

        // Without an Application the callback never runs and default(T) is returned.
        return default(T);
    }

    /// <inheritdoc/>
    public Task<T>? InvokeFuncAsync<T>(Func<T> callback)
    {
        return Application.Current?.Dispatcher.InvokeAsync(callback).Task;
    }

    /// <inheritdoc/>
    public Task InvokeAsync(Action callback, DispatcherPriority priority)
    {
        // The local priority is cast to the WPF enum by numeric value.
        return Application.Current?.Dispatcher.InvokeAsync(callback, (System.Windows.Threading.DispatcherPriority)priority).Task!;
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
    private static Task RunOnCallerThread(Task task)
    {
        task.RunSynchronously();
        return task;
    }
}
