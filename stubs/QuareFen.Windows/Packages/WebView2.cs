// Stand-in for the maker's QuareFen.Windows.Packages WebView2 prerequisite (IWebView2InstallationDetector,
// WebView2InstallationDetector, IWebView2Installer, WebView2Installer; not available here). On Windows the WebView2
// Runtime is found in the registry and installed by Microsoft's bootstrapper; here it is the package named
// "Microsoft.WebView2" in the simulated package store, installed from the "winget" catalog entry of the runtime
// (id Microsoft.EdgeWebView2Runtime).
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;
using Windows.Internal;
using Windows.Management.Deployment;

namespace QuareFen.Windows.Packages
{
    public interface IWebView2InstallationDetector
    {
        /// <summary>The installed version of the WebView2 Runtime, null when it is not installed.</summary>
        Version GetInstalledVersion();
    }

    public interface IWebView2Installer
    {
        Task<bool> TryInstallAsync(CancellationToken cancellationToken);
    }

    internal static class WebView2Runtime
    {
        public const string PackageName = "Microsoft.WebView2";
        public const string WinGetId = "Microsoft.EdgeWebView2Runtime";

        public static bool IsWebView2(string name) => string.Equals(name, PackageName, StringComparison.OrdinalIgnoreCase);
    }

    public class WebView2InstallationDetector : IWebView2InstallationDetector
    {
        private readonly ILogger logger;
        private readonly ITelemetry telemetry;

        public WebView2InstallationDetector(ILogger logger, ITelemetry telemetry)
        {
            this.logger = logger;
            this.telemetry = telemetry;
        }

        public Version GetInstalledVersion()
        {
            try
            {
                return PackageStore.GetPackages()
                    .Where(p => WebView2Runtime.IsWebView2(p.Name))
                    .Select(p => p.GetVersion())
                    .OrderByDescending(v => v)
                    .FirstOrDefault();
            }
            catch (Exception ex)
            {
                logger.LogError("WebView2InstallationDetector: Could not read the installed WebView2 Runtime.", ex);
                telemetry.SendException(ex);
                return null;
            }
        }
    }

    public class WebView2Installer : IWebView2Installer
    {
        private readonly ILogger logger;

        public WebView2Installer(ILogger logger)
        {
            this.logger = logger;
        }

        public Task<bool> TryInstallAsync(CancellationToken cancellationToken) =>
            CatalogPackageDeployer.TryDeployAsync(new PackageManager(), WebView2Runtime.WinGetId, logger, cancellationToken);
    }
}
