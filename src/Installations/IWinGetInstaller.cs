using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Telemetry;

namespace QuareFen.AppCenter.Installations
{
    /// <summary>
    /// Installs a package from the WinGet catalog by its WinGet id.
    /// </summary>
    internal interface IWinGetInstaller
    {
        Task<PackageInstallationResult> InstallAsync(
            PackageInfo packageInfo,
            Action<PackageInfo, IReadOnlyList<PackageInfo>, uint, InstallationProgressState> progressCallback,
            ITransaction parentTransaction,
            CancellationToken cancellationToken);
    }
}
