using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.AppCenter.Installations
{
    /// <summary>
    /// Installs products, gives the catalogue to install from and the installed versions.
    /// </summary>
    public interface IInstallationsManager
    {
        event EventHandler<InstallationProgressChangedEventArgs> InstallationSourceProgressChanged;

        event EventHandler<InstallationCompletedEventArgs> InstallationCompleted;

        /// <summary>
        /// The installed version of the package, or null when it is not installed.
        /// </summary>
        Version GetInstalledPackageVersion(PackageInfo packageInfo);

        IEnumerable<InstallationSource> GetSourcesForInstall();

        Task<InstallationResult> Install(InstallationSourceSnapshot installationSourceSnapshot, CancellationToken cancellationToken);
    }
}
