/*
 * Copies every descriptive field of an existing source but substitutes a new children list,
 * letting callers reshape children while equality, which uses the family name, stays the same.
 */
using System.Collections.Generic;

namespace QuareFen.AppCenter.Installations
{
    public class InstallationSourceSnapshot : InstallationSource
    {
        public InstallationSourceSnapshot(InstallationSource installationSource, IReadOnlyList<InstallationSource> children) 
            : base(installationSource.PackageInfo,
                   installationSource.Name,
                   installationSource.ServiceHostProtocolName,
                   installationSource.InstallConfigurationDataName,
                   installationSource.ServiceHostInitializedEventWaitHandleName,
                   children)
        {
        }
    }
}
