/*
 * Applies a caller's change to the install configuration data and persists it. It fetches the
 * data, which may be a cached instance, and runs the update action on it in place. It then
 * serializes it to JSON with the source-generated context, overwrites the locked file, and
 * invalidates the cache so the next read rebuilds from its sources.
 */
using QuareFen.AppCenter.IO;
using QuareFen.Data;

using System;
using System.Text.Json;

namespace QuareFen.AppCenter.Configuration
{
    internal class InstallConfigurationDataUpdater : IInstallConfigurationDataUpdater
    {
        private readonly IInstallConfigurationDataProvider installConfigurationDataProvider;
        private readonly ILockedFileManager lockedFileManager;
        private readonly IInstallConfigurationDataCache installConfigurationDataCache;

        public InstallConfigurationDataUpdater(
            IInstallConfigurationDataProvider installConfigurationDataProvider,
            ILockedFileManager lockedFileManager,
            IInstallConfigurationDataCache installConfigurationDataCache)
        {
            this.installConfigurationDataProvider = installConfigurationDataProvider;
            this.lockedFileManager = lockedFileManager;
            this.installConfigurationDataCache = installConfigurationDataCache;
        }

        public void Update(Action<InstallConfigurationData> updateAction)
        {
            var installConfigurationData = installConfigurationDataProvider.GetInstallConfigurationData();
            updateAction(installConfigurationData);
            var json = JsonSerializer.Serialize(installConfigurationData, JsonSourceGenerationContext.Default.InstallConfigurationData);
            lockedFileManager.Overwrite(json);
            // Reached only if serialization and the overwrite succeed; an exception in either
            // skips invalidation.
            installConfigurationDataCache.Invalidate();
        }
    }
}
