// Stand-in for the maker's QuareFen.Logging.LoggerFactory and its ZLogger builder (not available here): builds a
// Microsoft.Extensions.Logging logger that writes, through ZLogger's file provider, to the file it is given (rolled
// over by size when the logger is made).
using System.Buffers;
using ZLogger;
using MsLogging = Microsoft.Extensions.Logging;

namespace QuareFen.Logging
{
    public class LoggerFactory
    {
        private const string CategoryName = "QuareFen";

        /// <summary>
        /// Builds the logger the configure action describes. Without a rolling file name nothing is written.
        /// </summary>
        public MicrosoftLoggerImpl CreateZLogger(Action<ZLoggerBuilder> configure)
        {
            var builder = new ZLoggerBuilder();
            configure?.Invoke(builder);

            var factory = MsLogging.LoggerFactory.Create(logging =>
            {
                MsLogging.LoggingBuilderExtensions.SetMinimumLevel(logging, LogLevelMapper.ToMicrosoft(builder.MinimumLevel));

                if (!string.IsNullOrEmpty(builder.RollingFileName))
                {
                    string fileName = Path.GetFullPath(builder.RollingFileName);
                    Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                    RollOverIfFull(fileName, builder.RollingSizeKB);

                    logging.AddZLoggerFile(fileName, options =>
                    {
                        options.UsePlainTextFormatter(formatter =>
                        {
                            formatter.SetPrefixFormatter(
                                $"{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] ",
                                (in MessageTemplate template, in LogInfo info) => template.Format(info.Timestamp.Local, info.LogLevel));
                            formatter.SetExceptionFormatter((writer, exception) =>
                                writer.Write<byte>(System.Text.Encoding.UTF8.GetBytes(Environment.NewLine + exception)));
                        });
                    });
                }
            });

            return new MicrosoftLoggerImpl(factory, factory.CreateLogger(CategoryName));
        }

        /// <summary>
        /// The log is always written to the file name given, appending. ZLogger's own rolling provider insists on a
        /// sequence number at the end of the name, so the roll happens here, once per logger: a file that has reached
        /// the size limit moves aside to name.1.ext (replacing the previous one) and a new file starts.
        /// </summary>
        private static void RollOverIfFull(string fileName, int rollingSizeKB)
        {
            var file = new FileInfo(fileName);
            if (!file.Exists || file.Length < (long)rollingSizeKB * 1024)
            {
                return;
            }

            string previousFileName = Path.Combine(
                file.DirectoryName,
                $"{Path.GetFileNameWithoutExtension(fileName)}.1{Path.GetExtension(fileName)}");
            File.Delete(previousFileName);
            File.Move(fileName, previousFileName);
        }
    }

    /// <summary>The settings CreateZLogger's configure action gives.</summary>
    public class ZLoggerBuilder
    {
        internal LogLevel MinimumLevel { get; private set; } = LogLevel.Info;

        internal string RollingFileName { get; private set; }

        internal int RollingSizeKB { get; private set; } = 10 * 1024;

        public ZLoggerBuilder SetMinimumLevel(LogLevel level)
        {
            MinimumLevel = level;
            return this;
        }

        public ZLoggerBuilder SetRollingFileName(string fileName)
        {
            RollingFileName = fileName;
            return this;
        }
    }

    internal static class LogLevelMapper
    {
        public static MsLogging.LogLevel ToMicrosoft(LogLevel level) => level switch
        {
            LogLevel.Debug => MsLogging.LogLevel.Debug,
            LogLevel.Info => MsLogging.LogLevel.Information,
            LogLevel.Warn => MsLogging.LogLevel.Warning,
            _ => MsLogging.LogLevel.Error,
        };
    }
}
