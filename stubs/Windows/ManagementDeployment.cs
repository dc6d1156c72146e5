// Stand-in for Windows.Management.Deployment of the Windows SDK (PackageManager and its option, progress and result
// types): finds the packages of the simulated per-user package store and deploys packages into it
// (Windows.Internal.PackageStore, Windows.Internal.PackageDeployer).
using System.Runtime.InteropServices;
using Windows.ApplicationModel;
using Windows.Foundation;
using Windows.Internal;

namespace Windows.Management.Deployment
{
    [Flags]
    public enum PackageTypes : uint
    {
        Main = 1,
        Bundle = 8,
        Optional = 32,
    }

    [Flags]
    public enum DeploymentOptions : uint
    {
        None = 0,
        ForceApplicationShutdown = 1,
    }

    public enum DeploymentProgressState
    {
        Queued = 0,
        Processing = 1,
    }

    public struct DeploymentProgress
    {
        public DeploymentProgressState state;
        public uint percentage;
    }

    public sealed class DeploymentResult
    {
        internal DeploymentResult(string errorText, Exception extendedErrorCode)
        {
            ErrorText = errorText ?? string.Empty;
            ExtendedErrorCode = extendedErrorCode;
        }

        public string ErrorText { get; }

        /// <summary>The COMException with the deployment HRESULT; null when the deployment succeeded.</summary>
        public Exception ExtendedErrorCode { get; }
    }

    public sealed class PackageVolume
    {
        internal PackageVolume(string packageStorePath)
        {
            PackageStorePath = packageStorePath;
        }

        public string PackageStorePath { get; }
    }

    public sealed class PackageManager
    {
        /// <summary>
        /// The packages of a family installed for the user whose kind is in <paramref name="packageTypes"/>. The store is
        /// the current user's, which an empty user security id names.
        /// </summary>
        public IEnumerable<Package> FindPackagesForUserWithPackageTypes(string userSecurityId, string packageFamilyName, PackageTypes packageTypes)
        {
            return PackageStore.FindByFamilyName(packageFamilyName)
                .Where(p => Matches(p, packageTypes))
                .Select(p => new Package(p))
                .ToList();
        }

        public PackageVolume GetDefaultPackageVolume() => new PackageVolume(PackageStore.ProgramsPath);

        /// <summary>
        /// Deploys the package at <paramref name="packageUri"/> with the framework packages of
        /// <paramref name="dependencyPackageUris"/> and the optional packages of <paramref name="packageUrisToInstall"/>.
        /// A failure completes the operation with ErrorText and ExtendedErrorCode set.
        /// </summary>
        public IAsyncOperationWithProgress<DeploymentResult, DeploymentProgress> AddPackageAsync(
            Uri packageUri,
            IEnumerable<Uri> dependencyPackageUris,
            DeploymentOptions deploymentOptions,
            PackageVolume targetVolume,
            IEnumerable<string> optionalPackageFamilyNames,
            IEnumerable<Uri> packageUrisToInstall,
            IEnumerable<Uri> relatedPackageUris)
        {
            var dependencies = dependencyPackageUris?.ToList();
            var optionals = packageUrisToInstall?.ToList();
            return new TaskAsyncOperationWithProgress<DeploymentResult, DeploymentProgress>(async (cancellationToken, report) =>
            {
                report(new DeploymentProgress { state = DeploymentProgressState.Queued, percentage = 0 });
                try
                {
                    await PackageDeployer.DeployAsync(
                        packageUri,
                        dependencies,
                        optionals,
                        false,
                        percentage => report(new DeploymentProgress { state = DeploymentProgressState.Processing, percentage = percentage }),
                        cancellationToken).ConfigureAwait(false);
                    return new DeploymentResult(string.Empty, null);
                }
                catch (COMException ex)
                {
                    return new DeploymentResult(ex.Message, ex);
                }
            });
        }

        private static bool Matches(StoredPackage package, PackageTypes packageTypes)
        {
            if (package.IsOptional)
            {
                return (packageTypes & PackageTypes.Optional) != 0;
            }

            if (package.IsFramework)
            {
                return false;
            }

            // A package installed from a bundle is both the bundle's main package and, for this view, the bundle.
            return (packageTypes & PackageTypes.Main) != 0 || (package.IsBundle && (packageTypes & PackageTypes.Bundle) != 0);
        }
    }
}
