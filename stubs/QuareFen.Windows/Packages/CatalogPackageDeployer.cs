// Part of the stand-ins for the maker's external package installers (QuareFen.Windows.Packages): deploys the
// package file that the simulated "winget" catalog holds for an id, through the Windows package manager stand-in,
// so that it lands in the same package store as every other install.
using QuareFen.Core.Contracts.Interfaces;
using Windows.Internal;
using Windows.Management.Deployment;

namespace QuareFen.Windows.Packages
{
    internal static class CatalogPackageDeployer
    {
        /// <summary>True when the catalog has the id and its package was deployed.</summary>
        public static async Task<bool> TryDeployAsync(PackageManager packageManager, string catalogId, ILogger logger, CancellationToken cancellationToken)
        {
            var location = PackageStore.FindInCatalog(catalogId);
            if (location == null)
            {
                logger.LogWarn($"No package for '{catalogId}' in the winget catalog.");
                return false;
            }

            var packageUri = Path.IsPathRooted(location) ? new Uri(Path.GetFullPath(location)) : new Uri(location);
            var result = await packageManager
                .AddPackageAsync(packageUri, null, DeploymentOptions.None, packageManager.GetDefaultPackageVolume(), null, null, null)
                .AsTask(cancellationToken)
                .ConfigureAwait(false);

            if (result.ExtendedErrorCode != null)
            {
                logger.LogError($"Deploying {packageUri} for '{catalogId}' failed: {result.ErrorText}", result.ExtendedErrorCode);
                return false;
            }

            logger.LogInfo($"Deployed {packageUri} for '{catalogId}'.");
            return true;
        }
    }
}
