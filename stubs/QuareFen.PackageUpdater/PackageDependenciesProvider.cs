// Stand-in for the maker's update service client QuareFen.PackageUpdater.Service (not available here):
// the dependencies of an App Installer manifest's main package: the packages that the manifest lists under
// Dependencies (deployed together with it) and the other package dependencies that the main package's
// AppxManifest.xml declares, by name and minimum version.
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Internal;

namespace QuareFen.PackageUpdater.Service
{
    public interface IAppInstallerDependenciesProvider
    {
        /// <summary>The package dependencies that the main package of the manifest declares.</summary>
        Task<IReadOnlyList<PackageManifestDependency>> GetDeclaredDependenciesAsync(AppInstaller appInstaller, CancellationToken cancellationToken);
    }

    public interface IPackageDependenciesProvider
    {
        Task<PackageDependencies> GetPackageDependencies(AppInstaller appInstaller, CancellationToken cancellationToken);
    }

    public class PackageDependencies
    {
        public PackageDependencies(IReadOnlyList<AppInstallerPackage> appInstallerDependencies, IReadOnlyList<PackageManifestDependency> otherDependencies)
        {
            AppInstallerDependencies = appInstallerDependencies;
            OtherDependencies = otherDependencies;
        }

        /// <summary>The packages listed under the manifest's Dependencies, to deploy with the main package.</summary>
        public IReadOnlyList<AppInstallerPackage> AppInstallerDependencies { get; }

        /// <summary>Declared dependencies that the manifest does not carry: to be present or installed otherwise.</summary>
        public IReadOnlyList<PackageManifestDependency> OtherDependencies { get; }
    }

    public class AppInstallerDependenciesProvider : IAppInstallerDependenciesProvider
    {
        private readonly ILogger logger;
        private readonly IAppxPackageReaderFactory appxPackageReaderFactory;
        private readonly IAppxManifestReader appxManifestReader;

        public AppInstallerDependenciesProvider(ILogger logger, IAppxPackageReaderFactory appxPackageReaderFactory, IAppxManifestReader appxManifestReader)
        {
            this.logger = logger;
            this.appxPackageReaderFactory = appxPackageReaderFactory;
            this.appxManifestReader = appxManifestReader;
        }

        public async Task<IReadOnlyList<PackageManifestDependency>> GetDeclaredDependenciesAsync(AppInstaller appInstaller, CancellationToken cancellationToken)
        {
            var mainUri = appInstaller.MainBundle?.Uri ?? appInstaller.MainPackage?.Uri
                ?? throw new InvalidOperationException("The App Installer manifest has no main package URI.");

            using var packageReader = await appxPackageReaderFactory.CreateAsync(mainUri, cancellationToken).ConfigureAwait(false);
            using var manifest = packageReader.OpenManifest();
            var dependencies = await appxManifestReader.ReadPackageDependenciesAsync(manifest, cancellationToken).ConfigureAwait(false);
            logger?.LogInfo($"AppInstallerDependenciesProvider: {mainUri} declares {dependencies.Count} package dependencies: {string.Join(", ", dependencies.Select(x => $"{x.Name} {x.MinVersion}"))}");
            return dependencies;
        }
    }

    public class PackageDependenciesProvider : IPackageDependenciesProvider
    {
        private readonly ILogger logger;
        private readonly ITelemetry telemetry;
        private readonly IAppInstallerDependenciesProvider appInstallerDependenciesProvider;

        public PackageDependenciesProvider(ILogger logger, ITelemetry telemetry, IAppInstallerDependenciesProvider appInstallerDependenciesProvider)
        {
            this.logger = logger;
            this.telemetry = telemetry;
            this.appInstallerDependenciesProvider = appInstallerDependenciesProvider;
        }

        /// <summary>
        /// When the main package cannot be read, only the manifest's listed dependencies are given, so
        /// that the deployment itself reports why the package cannot be installed.
        /// </summary>
        public async Task<PackageDependencies> GetPackageDependencies(AppInstaller appInstaller, CancellationToken cancellationToken)
        {
            if (appInstaller == null)
            {
                throw new ArgumentNullException(nameof(appInstaller));
            }

            var listed = appInstaller.Dependencies;
            IReadOnlyList<PackageManifestDependency> declared;
            try
            {
                declared = await appInstallerDependenciesProvider.GetDeclaredDependenciesAsync(appInstaller, cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                logger?.LogWarn("PackageDependenciesProvider: Could not read the package dependencies of the main package.", ex);
                telemetry?.SendException(ex, true);
                declared = Array.Empty<PackageManifestDependency>();
            }

            var other = declared
                .Where(x => !listed.Any(y => string.Equals(y.Name, x.Name, StringComparison.OrdinalIgnoreCase)))
                .ToList();

            return new PackageDependencies(listed, other);
        }
    }
}
