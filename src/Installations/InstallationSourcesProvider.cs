/*
 * Builds the product list shown for installation and caches it after the first request, so the
 * install configuration is read only once per instance. MobiOffice always comes first and
 * MobiDrive last. The PDF product appears either as a standalone MobiPDF source or as the MobiPDF
 * Reader child of MobiOffice, depending on whether the configuration lists the "mobioffice"
 * product. Both PDF sources wrap the same package, so they compare equal despite their different
 * names.
 */
using System.Collections.Generic;
using System.Linq;
using QuareFen.AppCenter.Configuration;
using QuareFen.Data;

namespace QuareFen.AppCenter.Installations
{
    internal class InstallationSourcesProvider : IInstallationSourcesProvider
    {
        /// <summary>
        /// Created once in the constructor, so repeated builds reuse the same instances.
        /// </summary>
        private readonly InstallationSource mobiPdfSource;
        private readonly InstallationSource mobiPdfReaderSource;
        private readonly IPackageInfoProvider packageInfoProvider;
        private readonly IInstallConfigurationDataProvider installConfigurationDataProvider;
        
        private IReadOnlyList<InstallationSource> sources;
        
        public InstallationSourcesProvider(IPackageInfoProvider packageInfoProvider, IInstallConfigurationDataProvider installConfigurationDataProvider)
        {
            this.packageInfoProvider = packageInfoProvider;
            this.installConfigurationDataProvider = installConfigurationDataProvider;

            mobiPdfSource = new InstallationSource(
                packageInfoProvider.MobiPdfPackage,
                name: "MobiPDF",
                serviceHostProtocolName: "mobipdf-servicehost-protocol",
                installConfigurationDataName: "mobipdf",
                serviceHostInitializedEventWaitHandleName: "MobiPdfServiceHostInitialized");

            mobiPdfReaderSource = new InstallationSource(
                packageInfoProvider.MobiPdfPackage,
                name: "MobiPDF Reader",
                serviceHostProtocolName: "mobipdf-servicehost-protocol",
                installConfigurationDataName: "mobipdf",
                serviceHostInitializedEventWaitHandleName: "MobiPdfServiceHostInitialized");
        }

        private IReadOnlyList<InstallationSource> BuildSources()
        {
            // The MobiOffice source keeps a reference to this list, so items added to it after
            // construction still show up in its Children.
            var mobiOfficeDependencies = new List<InstallationSource>();

            var installationSources = new List<InstallationSource>
            {
                new InstallationSource(
                    packageInfoProvider.MobiOfficePackage,
                    name: "MobiOffice",
                    serviceHostProtocolName: "mobioffice-servicehost-protocol",
                    installConfigurationDataName: "mobioffice",
                    serviceHostInitializedEventWaitHandleName: "MobiOfficeServiceHostInitialized",
                    children: mobiOfficeDependencies)
            };

            var installConfigurationData = installConfigurationDataProvider.GetInstallConfigurationData();
            // When MobiOffice is configured, the reader is offered only as part of it; otherwise
            // the full PDF product is offered on its own, for example giving [MobiOffice, MobiPDF,
            // MobiDrive].
            if (installConfigurationData.Products.Contains("mobioffice"))
            {
                mobiOfficeDependencies.Add(mobiPdfReaderSource);
            }
            else
            {
                installationSources.Add(mobiPdfSource);
            }

            installationSources.Add(new InstallationSource(
                packageInfoProvider.MobiDrivePackage,
                name: "MobiDrive",
                serviceHostProtocolName: "mobidrive-servicehost-protocol",
                installConfigurationDataName: "mobidrive",
                serviceHostInitializedEventWaitHandleName: "MobiDriveServiceHostInitialized"));

            return installationSources;
        }

        public IReadOnlyList<InstallationSource> GetSources()
        {
            // The cache is never reset, so later configuration changes are not reflected.
            if (sources == null)
            {
                sources = BuildSources();
            }

            return sources;
        }
    }
}
