/*
 * Builds a new FileWriteLock for each Create call with the factory's logger and telemetry. Because
 * the lock catches its own open failures, Create returns a lock even when the file could not be
 * opened.
 */
#nullable enable

namespace QuareFen.AppCenter.IO
{
    using QuareFen.Core.Contracts.Interfaces;
    using QuareFen.Telemetry;

    public class FileWriteLockFactory : IFileWriteLockFactory
    {
        private readonly ILogger logger;
        private readonly ITelemetry telemetry;

        public FileWriteLockFactory(ILogger logger,
            ITelemetry telemetry)
        {
            this.logger = logger;
            this.telemetry = telemetry;
        }

        public IFileWriteLock Create(string filePath)
        {
            return new FileWriteLock(logger, telemetry, filePath);
        }
    }
}
