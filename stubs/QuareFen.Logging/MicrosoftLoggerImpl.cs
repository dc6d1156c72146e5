// Stand-in for the maker's QuareFen.Logging.MicrosoftLoggerImpl (not available here): the Microsoft.Extensions.Logging
// logger that LoggerFactory.CreateZLogger builds; it owns its logger factory, so disposing it flushes the log file.
using MsLogging = Microsoft.Extensions.Logging;

namespace QuareFen.Logging
{
    public sealed class MicrosoftLoggerImpl : MsLogging.ILogger, IDisposable
    {
        private readonly MsLogging.ILoggerFactory factory;
        private readonly MsLogging.ILogger logger;

        internal MicrosoftLoggerImpl(MsLogging.ILoggerFactory factory, MsLogging.ILogger logger)
        {
            this.factory = factory;
            this.logger = logger;
        }

        public IDisposable BeginScope<TState>(TState state) => logger.BeginScope(state);

        public bool IsEnabled(MsLogging.LogLevel logLevel) => logger.IsEnabled(logLevel);

        public void Log<TState>(MsLogging.LogLevel logLevel, MsLogging.EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter) =>
            logger.Log(logLevel, eventId, state, exception, formatter);

        /// <summary>Disposes the providers, which writes out what is still buffered.</summary>
        public void Dispose() => factory.Dispose();
    }
}
