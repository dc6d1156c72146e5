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

    /// <summary>The numbers of WPF's System.Windows.Threading.DispatcherPriority, cast by number.</summary>
    public enum DispatcherPriority
    {
        Invalid = -1,
        Inactive = 0,
        SystemIdle = 1,
        ApplicationIdle = 2,
        ContextIdle = 3,
        Background = 4,
        Input = 5,
        Loaded = 6,
        Render = 7,
        DataBind = 8,
        Normal = 9,
        Send = 10,
    }
}
