// Stand-in for the maker's QuareFen.Configuration.Installer library (not available here): the global install
// configuration data file (its existence, and writing it as JSON while it may be busy), and the default data of a
// download that carries none.
using System.Globalization;
using System.Text;
using System.Text.Json;
using QuareFen.Constants;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Data;

namespace QuareFen.Configuration.Installer
{
    public interface IInstallConfigurationManager
    {
        InstallConfigurationData CreateConfigurationData();

        bool Exists();
    }

    public interface IFileInstallConfigurationDataStore
    {
        void Store(InstallConfigurationData installConfigurationData);
    }

    /// <summary>The install configuration data file; it exists when the file is there.</summary>
    public class FileInstallConfigurationDataSource : IInstallConfigurationDataSource
    {
        private readonly ILogger logger;
        private readonly string filePath;

        /// <param name="retryCount">Attempts at reading a busy file; Exists does not read it.</param>
        /// <param name="retryDelayMilliseconds">The pause between those attempts.</param>
        public FileInstallConfigurationDataSource(ILogger logger, string filePath, int retryCount, int retryDelayMilliseconds)
        {
            this.logger = logger;
            this.filePath = filePath;
        }

        public bool Exists()
        {
            bool exists = File.Exists(filePath);
            logger.LogDebug($"{nameof(FileInstallConfigurationDataSource)}: \"{filePath}\" exists: {exists}.");
            return exists;
        }
    }

    /// <summary>
    /// Writes install configuration data as JSON to its file, trying again after a pause while the file is busy.
    /// Null data is replaced by the generator's.
    /// </summary>
    public class FileInstallConfigurationDataStore : IFileInstallConfigurationDataStore
    {
        private readonly ILogger logger;
        private readonly IInstallConfigurationDataGenerator generator;
        private readonly string filePath;
        private readonly int retryCount;
        private readonly int retryDelayMilliseconds;

        public FileInstallConfigurationDataStore(
            ILogger logger,
            IInstallConfigurationDataGenerator generator,
            string filePath,
            int retryCount,
            int retryDelayMilliseconds)
        {
            this.logger = logger;
            this.generator = generator;
            this.filePath = filePath;
            this.retryCount = Math.Max(1, retryCount);
            this.retryDelayMilliseconds = retryDelayMilliseconds;
        }

        /// <summary>The last failure, after every attempt, is thrown to the caller.</summary>
        public void Store(InstallConfigurationData installConfigurationData)
        {
            installConfigurationData ??= generator.Generate();
            byte[] json = Encoding.UTF8.GetBytes(
                JsonSerializer.Serialize(installConfigurationData, JsonSourceGenerationContext.Default.InstallConfigurationData));

            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));

            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    // Emptied only once the open has succeeded, so a file another holder keeps open stays as it is.
                    using (var stream = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None))
                    {
                        stream.SetLength(0);
                        stream.Write(json, 0, json.Length);
                    }

                    logger.LogInfo($"{nameof(FileInstallConfigurationDataStore)}: Stored to \"{filePath}\".");
                    return;
                }
                catch (IOException) when (attempt < retryCount)
                {
                    Thread.Sleep(retryDelayMilliseconds);
                }
            }
        }
    }

    /// <summary>
    /// The data of a download without its own: the default products and modules, marked auto-generated, with a fresh
    /// analytics id and a permile drawn from 0..999.
    /// </summary>
    public class DefaultInstallConfigurationDataGenerator : IInstallConfigurationDataGenerator
    {
        private static readonly Random random = new Random();

        private readonly DefaultProductModulesPair defaultProductModulesPair;

        public DefaultInstallConfigurationDataGenerator(DefaultProductModulesPair defaultProductModulesPair)
        {
            this.defaultProductModulesPair = defaultProductModulesPair;
        }

        public InstallConfigurationData Generate()
        {
            int permile;
            lock (random)
            {
                permile = random.Next(0, 1000);
            }

            return new InstallConfigurationData
            {
                Products = defaultProductModulesPair.Products.ToList(),
                OptionalModules = defaultProductModulesPair.OptionalModules.ToList(),
                IsAutoGenerated = true,
                AnalyticsId = Guid.NewGuid().ToString(),
                Permile = permile.ToString(CultureInfo.InvariantCulture),
            };
        }
    }
}
