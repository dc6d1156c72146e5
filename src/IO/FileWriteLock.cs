/*
 * Holds a file open for writing while other handles may only read it, so the open handle acts as
 * the write lock. The constructor acquires it and Dispose releases it. Open failures are caught,
 * logged and sent to telemetry, which leaves IsLockAcquired false and both handles null.
 */
#nullable enable

namespace QuareFen.AppCenter.IO
{
    using QuareFen.Core.Contracts.Interfaces;
    using QuareFen.Telemetry;
    using System;
    using System.IO;

    public class FileWriteLock : IFileWriteLock
    {
        private readonly ILogger logger;
        private readonly ITelemetry telemetry;

        private FileStream? fileStream;
        private StreamWriter? fileWriter;

        public bool IsLockAcquired { get; private set; } = false;
        public FileWriteLock(ILogger logger,
            ITelemetry telemetry,
            string filePath)
        {
            this.logger = logger;
            this.telemetry = telemetry;

            try
            {
                // OpenOrCreate creates a missing file but keeps existing contents. FileShare.Read
                // lets other handles read but refuses them write access while this stream is open.
                fileStream = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read);
                // AutoFlush pushes each Write straight to the stream, so Overwrite leaves nothing
                // buffered.
                fileWriter = new StreamWriter(fileStream) { AutoFlush = true };
                IsLockAcquired = true;
            }
            catch (Exception ex)
            {
                logger.LogError("Failed to acquire write lock on file " + filePath, ex);
                telemetry.SendException(ex);

                fileStream = null;
                fileWriter = null;
            }
        }

        public void Overwrite(string content)
        {
            try
            {
                // Truncating first stops the tail of older, longer contents from surviving a
                // shorter write; the seek then starts the write at offset zero.
                fileStream!.SetLength(0);
                fileStream.Seek(0, SeekOrigin.Begin);
                fileWriter!.Write(content);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
                telemetry.SendException(ex);
                throw;
            }
        }

        public void Dispose()
        {
            // Each field is nulled after release, so a second Dispose does nothing.
            if (fileWriter is not null)
            {
                fileWriter.Dispose();
                fileWriter = null;
            }

            if (fileStream is not null)
            {
                fileStream.Close();
                fileStream.Dispose();
                fileStream = null;

                IsLockAcquired = false;
            }
        }
    }
}
