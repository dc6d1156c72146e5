// Stand-in for the maker's QuareFen.Telemetry.MsTelemetry (not available here): the process-wide ITelemetry, handing
// exceptions, messages, scopes, transactions and spans on to the Sentry SDK. Until TelemetryRuntime has initialised
// the SDK (and after it is disposed) Sentry drops what it is given.
using System.Runtime.InteropServices;
using Sentry;
using Sentry.Protocol;

namespace QuareFen.Telemetry
{
    public sealed class MsTelemetry : ITelemetry
    {
        public static MsTelemetry Instance { get; } = new MsTelemetry();

        // The scope WithScope is running its action in, on this flow of execution.
        private static readonly AsyncLocal<TelemetryScope> currentScope = new AsyncLocal<TelemetryScope>();

        private MsTelemetry()
        {
        }

        public void SendException(Exception exception) => SendException(exception, true);

        public void SendException(Exception exception, bool handled)
        {
            if (exception == null)
            {
                return;
            }

            exception.Data[Mechanism.HandledKey] = handled;
            SentrySdk.CaptureException(exception, ApplyCurrentScope);
        }

        public void SendComException(COMException exception) => SendComException(exception, true);

        public void SendComException(COMException exception, bool handled)
        {
            if (exception == null)
            {
                return;
            }

            exception.Data[Mechanism.HandledKey] = handled;
            SentrySdk.CaptureException(exception, scope =>
            {
                ApplyCurrentScope(scope);
                scope.SetTag("hresult", $"0x{exception.HResult:X8}");
            });
        }

        public void SendMessage(string message) => SendMessage(message, SeverityLevel.Info);

        public void SendMessage(string message, SeverityLevel severityLevel)
        {
            SentrySdk.CaptureMessage(message, ApplyCurrentScope, ToSentryLevel(severityLevel));
        }

        /// <summary>
        /// Runs the action in a scope of its own: what it sends belongs to the transaction it sets on the scope.
        /// </summary>
        public void WithScope(Action<TelemetryScope> scopeAction)
        {
            var previousScope = currentScope.Value;
            currentScope.Value = new TelemetryScope();
            try
            {
                scopeAction(currentScope.Value);
            }
            finally
            {
                currentScope.Value = previousScope;
            }
        }

        public ITransaction StartTransaction(string name, string operation) =>
            new SentryTransactionWrapper(SentrySdk.StartTransaction(name, operation));

        private static void ApplyCurrentScope(Scope scope)
        {
            if (currentScope.Value?.Transaction is SentryTransactionWrapper transaction)
            {
                scope.Transaction = transaction.Tracer;
            }
        }

        internal static SentryLevel ToSentryLevel(SeverityLevel severityLevel) => severityLevel switch
        {
            SeverityLevel.Info => SentryLevel.Info,
            SeverityLevel.Warning => SentryLevel.Warning,
            _ => SentryLevel.Error,
        };

        internal static Sentry.SpanStatus ToSentryStatus(SpanStatus status) => status switch
        {
            SpanStatus.Ok => Sentry.SpanStatus.Ok,
            SpanStatus.Cancelled => Sentry.SpanStatus.Cancelled,
            _ => Sentry.SpanStatus.InternalError,
        };
    }

    /// <summary>A span of the telemetry contracts over a Sentry span.</summary>
    internal class SentrySpanWrapper : ISpan
    {
        private readonly Sentry.ISpan span;

        public SentrySpanWrapper(Sentry.ISpan span)
        {
            this.span = span;
        }

        public ISpan StartChild(string operation) => new SentrySpanWrapper(span.StartChild(operation));

        public void Finish(SpanStatus status) => span.Finish(MsTelemetry.ToSentryStatus(status));

        public void Finish(Exception exception, SpanStatus status) => span.Finish(exception, MsTelemetry.ToSentryStatus(status));
    }

    /// <summary>A transaction of the telemetry contracts over a Sentry transaction.</summary>
    internal sealed class SentryTransactionWrapper : SentrySpanWrapper, ITransaction
    {
        public SentryTransactionWrapper(ITransactionTracer tracer)
            : base(tracer)
        {
            Tracer = tracer;
        }

        public ITransactionTracer Tracer { get; }

        public void SetTag(string key, string value) => Tracer.SetTag(key, value);
    }
}
