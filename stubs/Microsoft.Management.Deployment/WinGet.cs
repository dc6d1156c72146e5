// Stand-in for Microsoft.Management.Deployment, the WinGet COM API (the WinGet interop package is not served here):
// the "winget" catalog is the WinGet catalog folder of the simulated package store (WinGet id -> package file), and an
// install deploys that package into the same store through Windows.Internal.PackageDeployer, as AddPackageAsync does.
using System.IO;
using System.Runtime.InteropServices;
using Windows.Foundation;
using Windows.Internal;

namespace Microsoft.Management.Deployment
{
    public enum ConnectResultStatus
    {
        Ok = 0,
    }

    public enum FindPackagesResultStatus
    {
        Ok = 0,
    }

    public enum PackageMatchField
    {
        Id = 1,
    }

    public enum PackageFieldMatchOption
    {
        Equals = 0,
    }

    public enum PackageInstallMode
    {
        Silent = 1,
    }

    public enum PackageInstallScope
    {
        User = 1,
    }

    /// <summary>
    /// This enum keeps only three of the real API's values, so results such as CatalogError,
    /// InternalError or ManifestError never arise here.
    /// </summary>
    public enum InstallResultStatus
    {
        Ok = 0,
        DownloadError = 5,
        InstallError = 6,
    }

    /// <summary>
    /// The real enum also has Finished, which this stub never reports; its last state here is
    /// PostInstall.
    /// </summary>
    public enum PackageInstallProgressState
    {
        Queued = 0,
        Downloading = 1,
        Installing = 2,
        PostInstall = 3,
    }

    public struct InstallProgress
    {
        public PackageInstallProgressState State;
        public double DownloadProgress;
        public double InstallationProgress;
    }

    /// <summary>
    /// Matches ignores Field and Option: every filter compares the whole id, unlike the real API,
    /// which matches on the chosen field with the chosen option.
    /// </summary>
    public sealed class PackageMatchFilter
    {
        public PackageMatchField Field { get; set; }

        public PackageFieldMatchOption Option { get; set; }

        public string Value { get; set; }

        /// <summary>The Equals option: the id is the value, case included.</summary>
        internal bool Matches(string id) => string.Equals(id, Value ?? string.Empty, StringComparison.Ordinal);
    }

    public sealed class FindPackagesOptions
    {
        public IList<PackageMatchFilter> Filters { get; } = new List<PackageMatchFilter>();
    }

    public sealed class CatalogPackage
    {
        private readonly Lazy<string> name;

        internal CatalogPackage(string id, string location)
        {
            Id = id;
            Location = location;
            name = new Lazy<string>(ReadName);
        }

        public string Id { get; }

        /// <summary>The package's display name from its manifest, else its id.</summary>
        public string Name => name.Value;

        /// <summary>The package file (path or URI) the catalog holds for the id.</summary>
        internal string Location { get; }

        private string ReadName()
        {
            try
            {
                if (File.Exists(Location))
                {
                    var manifest = PackageDeployer.ReadManifest(Location);
                    return string.IsNullOrEmpty(manifest.DisplayName) ? manifest.Name : manifest.DisplayName;
                }
            }
            catch (Exception ex) when (ex is IOException || ex is InvalidDataException || ex is global::System.Xml.XmlException || ex is UnauthorizedAccessException)
            {
                // An unreadable package is shown by its id; the install reports the failure.
            }

            return Id;
        }
    }

    public sealed class MatchResult
    {
        internal MatchResult(CatalogPackage catalogPackage)
        {
            CatalogPackage = catalogPackage;
        }

        public CatalogPackage CatalogPackage { get; }
    }

    public sealed class FindPackagesResult
    {
        internal FindPackagesResult(FindPackagesResultStatus status, IReadOnlyList<MatchResult> matches, Exception extendedErrorCode)
        {
            Status = status;
            Matches = matches;
            ExtendedErrorCode = extendedErrorCode;
        }

        public FindPackagesResultStatus Status { get; }

        public IReadOnlyList<MatchResult> Matches { get; }

        public Exception ExtendedErrorCode { get; }
    }

    public sealed class PackageCatalog
    {
        internal PackageCatalog()
        {
        }

        /// <summary>The catalog's ids that pass every filter (an id filter, as the WinGet source matches ids).</summary>
        public IAsyncOperation<FindPackagesResult> FindPackagesAsync(FindPackagesOptions options)
        {
            return new TaskAsyncOperation<FindPackagesResult>(_ =>
            {
                var filters = options?.Filters ?? new List<PackageMatchFilter>();
                var matches = PackageStore.GetCatalogIds()
                    .Where(id => filters.All(f => f.Matches(id)))
                    .Select(id => new MatchResult(new CatalogPackage(id, PackageStore.FindInCatalog(id))))
                    .ToList();
                return Task.FromResult(new FindPackagesResult(FindPackagesResultStatus.Ok, matches, null));
            });
        }
    }

    public sealed class ConnectResult
    {
        internal ConnectResult(ConnectResultStatus status, PackageCatalog packageCatalog, Exception extendedErrorCode)
        {
            Status = status;
            PackageCatalog = packageCatalog;
            ExtendedErrorCode = extendedErrorCode;
        }

        public ConnectResultStatus Status { get; }

        public PackageCatalog PackageCatalog { get; }

        public Exception ExtendedErrorCode { get; }
    }

    public sealed class PackageCatalogReference
    {
        internal PackageCatalogReference()
        {
        }

        /// <summary>
        /// Connecting always succeeds with Ok here, whereas the real API can report a failed
        /// connection as CatalogError.
        /// </summary>
        public IAsyncOperation<ConnectResult> ConnectAsync() =>
            new TaskAsyncOperation<ConnectResult>(_ => Task.FromResult(new ConnectResult(ConnectResultStatus.Ok, new PackageCatalog(), null)));
    }

    public sealed class InstallOptions
    {
        public PackageInstallMode PackageInstallMode { get; set; }

        public PackageInstallScope PackageInstallScope { get; set; }

        public bool AcceptPackageAgreements { get; set; }
    }

    public sealed class InstallResult
    {
        internal InstallResult(InstallResultStatus status, uint installerErrorCode, Exception extendedErrorCode)
        {
            Status = status;
            InstallerErrorCode = installerErrorCode;
            ExtendedErrorCode = extendedErrorCode;
        }

        public InstallResultStatus Status { get; }

        public uint InstallerErrorCode { get; }

        public Exception ExtendedErrorCode { get; }
    }

    public sealed class PackageManager
    {
        public const string WinGetCatalogName = "winget";
        private const int ErrorDownloadFailed = unchecked((int)0x8A150008);

        /// <summary>The "winget" catalog; null for a catalog name this machine does not have.</summary>
        public PackageCatalogReference GetPackageCatalogByName(string catalogName) =>
            string.Equals(catalogName, WinGetCatalogName, StringComparison.OrdinalIgnoreCase) ? new PackageCatalogReference() : null;

        /// <summary>
        /// Deploys the catalog's package file for the user: Queued, Downloading (opening the file) and Installing
        /// (registering it in the package store), each with its own 0 to 1 fraction.
        /// </summary>
        public IAsyncOperationWithProgress<InstallResult, InstallProgress> InstallPackageAsync(CatalogPackage package, InstallOptions options)
        {
            // The options argument is ignored: install mode, scope and package agreements have no
            // effect in this stub, unlike the real API.
            return new TaskAsyncOperationWithProgress<InstallResult, InstallProgress>(async (cancellationToken, report) =>
            {
                report(new InstallProgress { State = PackageInstallProgressState.Queued });

                var location = package?.Location;
                var localFile = location != null && !location.Contains("://");
                if (string.IsNullOrEmpty(location) || (localFile && !File.Exists(location)))
                {
                    var error = new COMException($"The package file of '{package?.Id}' ({location}) could not be found.", ErrorDownloadFailed);
                    return new InstallResult(InstallResultStatus.DownloadError, 0, error);
                }

                var uri = localFile ? new Uri(Path.GetFullPath(location)) : new Uri(location);
                try
                {
                    await PackageDeployer.DeployAsync(uri, null, null, false, percentage =>
                    {
                        // The deployer's first half opens (downloads) the package, its second half registers it.
                        report(percentage <= 50
                            ? new InstallProgress { State = PackageInstallProgressState.Downloading, DownloadProgress = percentage / 50.0 }
                            : new InstallProgress { State = PackageInstallProgressState.Installing, DownloadProgress = 1, InstallationProgress = (percentage - 50) / 50.0 });
                    }, cancellationToken).ConfigureAwait(false);
                }
                catch (COMException ex)
                {
                    return new InstallResult(InstallResultStatus.InstallError, unchecked((uint)ex.HResult), ex);
                }

                report(new InstallProgress { State = PackageInstallProgressState.PostInstall, DownloadProgress = 1, InstallationProgress = 1 });
                return new InstallResult(InstallResultStatus.Ok, 0, null);
            });
        }
    }
}
