using System;
using System.Collections.Generic;

namespace QuareFen.AppCenter.Installations
{
    /// <summary>
    /// Result of installing one package with its optional packages. Version is the installed
    /// version when known, else null.
    /// </summary>
    public class PackageInstallationResult
    {
        public PackageInstallationResult(PackageInfo packageInfo, IReadOnlyList<PackageInfo> optionalPackages, InstallationResultStatus status, Version version, Exception error)
        {
            PackageInfo = packageInfo;
            OptionalPackages = optionalPackages;
            InstallationStatus = status;
            Version = version;
            Error = error;
        }

        public PackageInfo PackageInfo
        {
            get;
        }

        public IReadOnlyList<PackageInfo> OptionalPackages
        {
            get;
        }

        public InstallationResultStatus InstallationStatus
        {
            get;
        }

        public Version Version
        {
            get;
        }

        public Exception Error
        {
            get;
        }
    }
}
