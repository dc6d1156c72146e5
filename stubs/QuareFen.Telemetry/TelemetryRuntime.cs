// Stand-in for the maker's QuareFen.Telemetry.SentryIO runtime (not available here): initialises the Sentry SDK with
// the product's DSN and release for the life of the program, and flushes what is queued when disposed.
using Sentry;

namespace QuareFen.Telemetry.SentryIO
{
    public class TelemetryRuntimeParameters
    {
        public TelemetryRuntimeParameters(string product, string dsn, string release, Func<SentryLevel, bool> sentryLevelPredicate)
        {
            Product = product;
            Dsn = dsn;
            Release = release;
            SentryLevelPredicate = sentryLevelPredicate;
        }

        public string Product { get; }

        public string Dsn { get; }

        public string Release { get; }

        /// <summary>Which levels of event are sent; the others are dropped before sending.</summary>
        public Func<SentryLevel, bool> SentryLevelPredicate { get; }
    }

    public sealed class TelemetryRuntime : IDisposable
    {
        private static readonly TimeSpan FlushTimeout = TimeSpan.FromSeconds(2);

        private readonly IDisposable sdk;

        /// <summary>
        /// A DSN the SDK cannot parse leaves telemetry off rather than failing the start. An unreachable host costs
        /// only the failed sends, which the SDK drops.
        /// </summary>
        public TelemetryRuntime(TelemetryRuntimeParameters parameters)
        {
            try
            {
                sdk = SentrySdk.Init(options =>
                {
                    options.Dsn = parameters.Dsn;
                    options.Release = parameters.Release;
                    options.TracesSampleRate = 1.0;
                    options.ShutdownTimeout = FlushTimeout;
                    options.IsGlobalModeEnabled = true;
                    options.SetBeforeSend(sentryEvent =>
                        parameters.SentryLevelPredicate == null || parameters.SentryLevelPredicate(sentryEvent.Level ?? SentryLevel.Error)
                            ? sentryEvent
                            : null);
                });

                if (!string.IsNullOrEmpty(parameters.Product))
                {
                    SentrySdk.ConfigureScope(scope => scope.SetTag("product", parameters.Product));
                }
            }
            catch (Exception exception)
            {
                System.Diagnostics.Trace.TraceError($"TelemetryRuntime: Sentry could not be initialised: {exception.Message}");
                sdk = null;
            }
        }

        public void Dispose()
        {
            if (sdk == null)
            {
                return;
            }

            SentrySdk.Flush(FlushTimeout);
            sdk.Dispose();
        }
    }
}
