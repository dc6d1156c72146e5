// Stand-in for the maker's QuareFen.Core contracts (not available here): the UI-thread dispatcher.
namespace QuareFen.Core.Contracts.Interfaces
{
    public interface IDispatcher
    {
        bool CheckAccess();
        void Invoke(Action callback);
        Task InvokeAsync(Action callback);
        Task InvokeAsync(Action callback, DispatcherPriority priority);
        T InvokeFunc<T>(Func<T> callback);
        Task<T> InvokeFuncAsync<T>(Func<T> callback);
        void VerifyAccess();
    }

    /// <summary>
    /// WPF's System.Windows.Threading.DispatcherPriority, cast to it by number. The program passes no priority,
    /// so no value is named.
    /// </summary>
    public enum DispatcherPriority
    {
    }
}
