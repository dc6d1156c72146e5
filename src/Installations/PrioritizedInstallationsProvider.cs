using System;
using System.Linq;
using QuareFen.AppCenter.Configuration;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.AppCenter.Installations
{
    /// <summary>
    /// The prioritized source is the product this installer was downloaded for: the first product
    /// of the install configuration data. MainWindowViewModel lists it first and launches it first.
    /// </summary>
    internal class PrioritizedInstallationsProvider : IPrioritizedInstallationsProvider
    {
        private readonly ILogger logger;
        private readonly IInstallConfigurationDataProvider installConfigurationDataProvider;

        public PrioritizedInstallationsProvider(ILogger logger, IInstallConfigurationDataProvider installConfigurationDataProvider)
        {
            this.logger = logger;
            this.installConfigurationDataProvider = installConfigurationDataProvider;
        }

        /// <summary>
        /// Compares the source's install configuration data name with the first product, exactly
        /// and case-sensitively. No products, or a failed read, prioritize nothing.
        /// </summary>
        public bool IsPrioritized(IInstallationSourceInfo installationSourceInfo)
        {
            try
            {
                string firstProduct = installConfigurationDataProvider.GetInstallConfigurationData().Products?.FirstOrDefault();

                return firstProduct != null && firstProduct == installationSourceInfo.InstallationSource.InstallConfigurationDataName;
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
                return false;
            }
        }
    }
}
