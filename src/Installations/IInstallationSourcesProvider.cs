using System.Collections.Generic;

namespace QuareFen.AppCenter.Installations
{
    /// <summary>
    /// The products offered for install.
    /// </summary>
    internal interface IInstallationSourcesProvider
    {
        IReadOnlyList<InstallationSource> GetSources();
    }
}
