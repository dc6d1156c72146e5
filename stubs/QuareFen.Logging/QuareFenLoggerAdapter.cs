// Stand-in for the maker's QuareFen.Logging.QuareFenLoggerAdapter (not available here): the
// QuareFen.Core.Contracts.Interfaces.ILogger every class takes, over a Microsoft.Extensions.Logging logger.
using QuareFen.Core.Contracts.Interfaces;
using MsLogging = Microsoft.Extensions.Logging;

namespace QuareFen.Logging
{
    public class QuareFenLoggerAdapter : ILogger
    {
        private readonly MsLogging.ILogger logger;

        public QuareFenLoggerAdapter(MsLogging.ILogger logger)
        {
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public bool IsEnabled(LogLevel logLevel) => logger.IsEnabled(LogLevelMapper.ToMicrosoft(logLevel));

        public void LogDebug(object message) => Write(LogLevel.Debug, message, null);
        public void LogDebug(object message, Exception exception) => Write(LogLevel.Debug, message, exception);
        public void LogDebug(string message) => Write(LogLevel.Debug, message, null);
        public void LogDebug(Exception exception) => Write(LogLevel.Debug, null, exception);
        public void LogDebug(string message, Exception exception) => Write(LogLevel.Debug, message, exception);

        public void LogError(object message) => Write(LogLevel.Error, message, null);
        public void LogError(object message, Exception exception) => Write(LogLevel.Error, message, exception);
        public void LogError(string message) => Write(LogLevel.Error, message, null);
        public void LogError(Exception exception) => Write(LogLevel.Error, null, exception);
        public void LogError(string message, Exception exception) => Write(LogLevel.Error, message, exception);

        public void LogInfo(object message, Exception exception) => Write(LogLevel.Info, message, exception);
        public void LogInfo(object message) => Write(LogLevel.Info, message, null);
        public void LogInfo(string message) => Write(LogLevel.Info, message, null);
        public void LogInfo(Exception exception) => Write(LogLevel.Info, null, exception);
        public void LogInfo(string message, Exception exception) => Write(LogLevel.Info, message, exception);

        public void LogWarn(object message) => Write(LogLevel.Warn, message, null);
        public void LogWarn(object message, Exception exception) => Write(LogLevel.Warn, message, exception);
        public void LogWarn(string message) => Write(LogLevel.Warn, message, null);
        public void LogWarn(Exception exception) => Write(LogLevel.Warn, null, exception);
        public void LogWarn(string message, Exception exception) => Write(LogLevel.Warn, message, exception);

        private void Write(LogLevel level, object message, Exception exception)
        {
            var msLevel = LogLevelMapper.ToMicrosoft(level);
            if (!logger.IsEnabled(msLevel))
            {
                return;
            }

            // An exception alone is logged under its own message; its full text follows from the formatter.
            string text = message?.ToString() ?? exception?.Message ?? string.Empty;
            logger.Log(msLevel, default, text, exception, (state, _) => state);
        }
    }
}
