/*
 * Lazily builds install configuration data through a manager from the factory and caches it until
 * Invalidate clears the field, so the next read rebuilds it.
 */
using QuareFen.Configuration.Installer;
using QuareFen.Data;
using System;

namespace QuareFen.AppCenter.Configuration
{
    internal class InstallConfigurationDataProvider : IInstallConfigurationDataProvider, IInstallConfigurationDataCache
    {
        private readonly Func<IInstallConfigurationManager> installConfigurationManagerFactory;
        private InstallConfigurationData installConfigurationData;

        public InstallConfigurationDataProvider(
            Func<IInstallConfigurationManager> installConfigurationManagerFactory)
        {

            this.installConfigurationManagerFactory = installConfigurationManagerFactory;
        }

        public InstallConfigurationData GetInstallConfigurationData()
        {
            if (installConfigurationData == null)
            {
                // The factory is invoked only on a cache miss; if creation throws, the field stays
                // null and the next call tries again.
                installConfigurationData = installConfigurationManagerFactory().CreateConfigurationData();
            }

            return installConfigurationData;
        }

        public void Invalidate()
        {
            installConfigurationData = null;
        }
    }
}
