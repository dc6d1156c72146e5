// Stand-in for the maker's QuareFen.Telemetry contracts (not available here), shaped after the Sentry SDK they build on.
using System.Runtime.InteropServices;

namespace QuareFen.Telemetry
{
    public interface ITelemetry
    {
        void SendException(Exception exception);
        void SendException(Exception exception, bool handled);
        void SendComException(COMException exception);
        void SendComException(COMException exception, bool handled);
        void SendMessage(string message);
        void SendMessage(string message, SeverityLevel severityLevel);
        void WithScope(Action<TelemetryScope> scopeAction);
        ITransaction StartTransaction(string name, string operation);
    }

    public enum SeverityLevel
    {
        Info,
        Warning,
        Error,
    }

    public enum SpanStatus
    {
        Ok,
        Cancelled,
        InternalError,
    }

    public interface ISpan
    {
        ISpan StartChild(string operation);
        void Finish(SpanStatus status);
        void Finish(Exception exception, SpanStatus status);
    }

    public interface ITransaction : ISpan
    {
        void SetTag(string key, string value);
    }

    /// <summary>The scope that WithScope hands its action: what is sent inside it belongs to Transaction.</summary>
    public class TelemetryScope
    {
        public ITransaction Transaction { get; set; }
    }
}
