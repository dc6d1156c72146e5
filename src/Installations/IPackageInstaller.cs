using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Telemetry;

namespace QuareFen.AppCenter.Installations
{
    /// <summary>
    /// Installs an MSIX package with its optional packages from its App Installer manifest.
    /// </summary>
    internal interface IPackageInstaller
    {
        Task<PackageInstallationResult> Install(
            PackageInfo package,
            IReadOnlyList<PackageInfo> optionalPackages,
            Action<PackageInfo, IReadOnlyList<PackageInfo>, uint, InstallationProgressState> progressCallback,
            ITransaction parentTransaction,
            CancellationToken cancellationToken);
    }
}
