// Stand-in for the maker's QuareFen.Windows.Packages external package prerequisites (IExternalPackageInstallationDetector,
// ExternalPackageInstallationDetector, IExternalPackageInstaller, ExternalPackageInstaller,
// IExternalPackageInstallationManager, ExternalPackageInstallationManager; not available here): the packages a
// product declares as dependencies that its App Installer manifest does not carry. They are looked up by name and
// minimum version in the simulated package store and installed from the simulated "winget" catalog (the WebView2
// Runtime through its own installer).
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;
using Windows.Internal;
using Windows.Management.Deployment;

namespace QuareFen.Windows.Packages
{
    public interface IExternalPackageInstallationDetector
    {
        bool IsInstalled(string name, Version minVersion);
    }

    public interface IExternalPackageInstaller
    {
        Task<bool> TryInstallPackage(string name, CancellationToken cancellationToken);
    }

    public interface IExternalPackageInstallationManager
    {
        bool IsInstalled(string name, Version minVersion);

        Task<bool> TryInstallPackage(string name, Version minVersion, CancellationToken cancellationToken);
    }

    public class ExternalPackageInstallationDetector : IExternalPackageInstallationDetector
    {
        private readonly IWebView2InstallationDetector webView2InstallationDetector;

        public ExternalPackageInstallationDetector(IWebView2InstallationDetector webView2InstallationDetector)
        {
            this.webView2InstallationDetector = webView2InstallationDetector;
        }

        /// <summary>Whether a package of that name is installed at the minimum version or later.</summary>
        public bool IsInstalled(string name, Version minVersion)
        {
            var installedVersion = WebView2Runtime.IsWebView2(name)
                ? webView2InstallationDetector.GetInstalledVersion()
                : PackageStore.GetPackages()
                    .Where(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
                    .Select(p => p.GetVersion())
                    .OrderByDescending(v => v)
                    .FirstOrDefault();

            return installedVersion != null && (minVersion == null || installedVersion >= minVersion);
        }
    }

    public class ExternalPackageInstaller : IExternalPackageInstaller
    {
        private readonly IComInstanceProvider comInstanceProvider;
        private readonly IWebView2Installer webView2Installer;
        private readonly ILogger logger;

        /// <summary>Failures are reported to telemetry by ExternalPackageInstallationManager.</summary>
        public ExternalPackageInstaller(IComInstanceProvider comInstanceProvider, IWebView2Installer webView2Installer, ITelemetry telemetry, ILogger logger)
        {
            this.comInstanceProvider = comInstanceProvider;
            this.webView2Installer = webView2Installer;
            this.logger = logger;
        }

        /// <summary>
        /// The WebView2 Runtime goes through its installer; any other package is deployed, through the package
        /// manager, from the catalog entry under its name.
        /// </summary>
        public async Task<bool> TryInstallPackage(string name, CancellationToken cancellationToken)
        {
            if (WebView2Runtime.IsWebView2(name))
            {
                return await webView2Installer.TryInstallAsync(cancellationToken).ConfigureAwait(false);
            }

            var packageManager = comInstanceProvider.CreateInstance<PackageManager>();
            if (packageManager == null)
            {
                logger.LogError($"ExternalPackageInstaller: No package manager to install {name}.");
                return false;
            }

            return await CatalogPackageDeployer.TryDeployAsync(packageManager, name, logger, cancellationToken).ConfigureAwait(false);
        }
    }

    public class ExternalPackageInstallationManager : IExternalPackageInstallationManager
    {
        private readonly IExternalPackageInstallationDetector installationDetector;
        private readonly IExternalPackageInstaller installer;
        private readonly ITelemetry telemetry;
        private readonly ILogger logger;

        public ExternalPackageInstallationManager(IExternalPackageInstallationDetector installationDetector, IExternalPackageInstaller installer, ITelemetry telemetry, ILogger logger)
        {
            this.installationDetector = installationDetector;
            this.installer = installer;
            this.telemetry = telemetry;
            this.logger = logger;
        }

        public bool IsInstalled(string name, Version minVersion) => installationDetector.IsInstalled(name, minVersion);

        /// <summary>True when the package is installed at the minimum version or later afterwards; cancellation is passed on.</summary>
        public async Task<bool> TryInstallPackage(string name, Version minVersion, CancellationToken cancellationToken)
        {
            try
            {
                logger.LogInfo($"ExternalPackageInstallationManager: Installing {name} (at least {minVersion}).");
                if (!await installer.TryInstallPackage(name, cancellationToken).ConfigureAwait(false))
                {
                    return false;
                }

                var installed = installationDetector.IsInstalled(name, minVersion);
                if (!installed)
                {
                    logger.LogWarn($"ExternalPackageInstallationManager: {name} is still not installed at version {minVersion} or later.");
                }

                return installed;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                logger.LogError($"ExternalPackageInstallationManager: Installing {name} failed.", ex);
                telemetry.SendException(ex);
                return false;
            }
        }
    }
}
