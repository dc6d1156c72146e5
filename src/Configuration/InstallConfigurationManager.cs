/*
 * Produces the install configuration data for this install and writes it to the global file store.
 * CreateConfigurationData always generates a default set first, then tries the payload. Payload
 * values win, with an empty Permile or AnalyticsId filled from the generated set; when no payload
 * can be read, the generated set is used whole. The result is stored, with a storage failure only
 * logged, and then returned. Exists asks the global data source, not the store.
 */
using QuareFen.Configuration.Installer;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Data;

using System;

namespace QuareFen.AppCenter.Configuration
{
    internal class InstallConfigurationManager : IInstallConfigurationManager
    {
        private readonly ILogger logger;
        private readonly IInstallConfigurationDataSource globalInstallConfigurationDataSource;
        private readonly IPayloadInstallConfigurationDataSource payloadInstallConfigurationDataSource;
        private readonly IFileInstallConfigurationDataStore globalInstallConfigurationDataStore;
        private readonly IInstallConfigurationDataGenerator installConfigurationDataGenerator;

        public InstallConfigurationManager(
            ILogger logger,
            IInstallConfigurationDataSource globalInstallConfigurationDataSource,
            IPayloadInstallConfigurationDataSource payloadInstallConfigurationDataSource,
            IFileInstallConfigurationDataStore globalInstallConfigurationDataStore,
            IInstallConfigurationDataGenerator installConfigurationDataGenerator)
        {

            this.logger = logger;
            this.globalInstallConfigurationDataSource = globalInstallConfigurationDataSource;
            this.payloadInstallConfigurationDataSource = payloadInstallConfigurationDataSource;
            this.globalInstallConfigurationDataStore = globalInstallConfigurationDataStore;
            this.installConfigurationDataGenerator = installConfigurationDataGenerator;
        }

        public InstallConfigurationData CreateConfigurationData()
        {
            logger.LogInfo($"{nameof(InstallConfigurationManager)}: Reading {nameof(InstallConfigurationData)}...");

            InstallConfigurationData installConfigurationData = null;

            logger.LogInfo($"{nameof(InstallConfigurationManager)}: Reading {nameof(InstallConfigurationData)}...");

            logger.LogInfo($"{nameof(InstallConfigurationManager)}: Reading {nameof(InstallConfigurationData)} from payload...");

            // Generated values fill in the parts missing from the payload, or replace it entirely.
            InstallConfigurationData generatedConfigurationData = installConfigurationDataGenerator.Generate();

            // Example: a payload with Permile set and AnalyticsId empty keeps its Permile and
            // takes the generated AnalyticsId. Only these two fields are filled; any other empty
            // field stays as read.
            if (payloadInstallConfigurationDataSource.TryRead(out installConfigurationData))
            {
                if (string.IsNullOrEmpty(installConfigurationData.Permile))
                {
                    installConfigurationData.Permile = generatedConfigurationData.Permile;
                }

                if (string.IsNullOrEmpty(installConfigurationData.AnalyticsId))
                {
                    installConfigurationData.AnalyticsId = generatedConfigurationData.AnalyticsId;
                }
            }
            else
            {
                logger.LogWarn($"{nameof(InstallConfigurationManager)}: Payload was null! Using Auto Generated install configuration data.");

                // Only this path checks the generated set for null, since nothing else can supply
                // the data here; the exception propagates to the caller.
                installConfigurationData = generatedConfigurationData;

                if (installConfigurationData == null)
                {
                    throw new InvalidOperationException("Critical Error!: Default Install Data Generator returned null!");
                }
            }

            // Automatically store the read install configuration data to the installation folder.
            logger.LogInfo($"{nameof(InstallConfigurationManager)}: Storing {nameof(InstallConfigurationData)} to global store...");
            // Storing is best effort: any exception is logged and swallowed, so the caller still
            // gets the data even when the global store could not be written.
            try
            {
                globalInstallConfigurationDataStore.Store(installConfigurationData);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }

            return installConfigurationData;
        }

        /// <summary>
        /// Checks the injected global data source rather than the payload or the store, so what
        /// counts as existing depends on that source.
        /// </summary>
        public bool Exists()
        {
            return globalInstallConfigurationDataSource.Exists();
        }
    }
}
