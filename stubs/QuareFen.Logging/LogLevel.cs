// Stand-in for the maker's QuareFen.Logging library (not available here): the levels of ILogger.
// It lives in QuareFen.Logging so that NullLogger finds it before mscorlib's internal System.LogLevel.
namespace QuareFen.Logging
{
    public enum LogLevel
    {
        Debug,
        Info,
        Warn,
        Error,
    }
}
