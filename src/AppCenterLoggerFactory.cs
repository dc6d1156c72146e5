/*
 * Builds the app's file logger. It writes to the rolling log file path from GlobalSettings at Info
 * level, or at Debug level when the test configuration turns that on.
 */
using QuareFen.Configuration;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Logging;

namespace QuareFen.AppCenter
{
    internal class AppCenterLoggerFactory : IAppCenterLoggerFactory
    {
        public MicrosoftLoggerImpl CreateLogger(ITestConfiguration testConfiguration)
        {
            var settings = new GlobalSettings();
            var minimumLogLevel = LogLevel.Info;

            // Debug logging needs the key to be present, readable as a bool and true; any other
            // case keeps Info.
            if (testConfiguration.TryReadValue<bool>("WriteDebugLogsInRelease", out var writeDebugLogs) && writeDebugLogs)
            {
                minimumLogLevel = LogLevel.Debug;
            }

            return new LoggerFactory().CreateZLogger(builder => builder
                .SetMinimumLevel(minimumLogLevel)
                .SetRollingFileName(settings.MainLogFilePath));
        }
    }
}
