/*
 * Checks that the composition's logger writes info lines to the main log file, and writes debug
 * lines only when the WriteDebugLogsInRelease setting is on. A random marker ties the lines to
 * this run, because the log file may also hold lines from earlier runs.
 */
using QuareFen.AppCenter.DIConfig;
using QuareFen.Core.Contracts.Interfaces;
using Xunit;

namespace QuareFen.AppCenter.Tests
{
    public class LoggingTests
    {
        public LoggingTests() => TestEnvironment.Init();

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Logger_WritesToTheMainLogFile_DebugLinesOnlyWithWriteDebugLogsInRelease(bool writeDebugLogs)
        {
            TestEnvironment.Reset();
            TestEnvironment.WriteSettings(("WriteDebugLogsInRelease", writeDebugLogs));
            // The "N" format gives 32 hex digits without hyphens.
            string marker = Guid.NewGuid().ToString("N");

            // The composition's ILogger root: the adapter over the logger AppCenterLoggerFactory made; disposing the
            // composition flushes it.
            using (var composition = new Composition())
            {
                var logger = composition.Resolve<ILogger>();
                logger.LogInfo("info " + marker);
                logger.LogDebug("debug " + marker);
            }

            // The file is read only after the using block has ended, so the disposal has already
            // flushed the logger.
            string log = File.ReadAllText(new GlobalSettings().MainLogFilePath);
            Assert.Contains("info " + marker, log);
            // The debug line must appear exactly when the setting is true.
            Assert.Equal(writeDebugLogs, log.Contains("debug " + marker));
        }
    }
}
