// Stand-in for the maker's QuareFen.Core contracts (not available here): the logger interface every class takes.
using QuareFen.Logging;

namespace QuareFen.Core.Contracts.Interfaces
{
    public interface ILogger
    {
        bool IsEnabled(LogLevel logLevel);

        void LogDebug(object message);
        void LogDebug(object message, Exception exception);
        void LogDebug(string message);
        void LogDebug(Exception exception);
        void LogDebug(string message, Exception exception);

        void LogError(object message);
        void LogError(object message, Exception exception);
        void LogError(string message);
        void LogError(Exception exception);
        void LogError(string message, Exception exception);

        void LogInfo(object message, Exception exception);
        void LogInfo(object message);
        void LogInfo(string message);
        void LogInfo(Exception exception);
        void LogInfo(string message, Exception exception);

        void LogWarn(object message);
        void LogWarn(object message, Exception exception);
        void LogWarn(string message);
        void LogWarn(Exception exception);
        void LogWarn(string message, Exception exception);
    }
}
