using System.Collections.Generic;

namespace QuareFen.AppCenter.Installations
{
    /// <summary>
    /// Flattens the chosen snapshots into the sources to install, in order.
    /// </summary>
    internal interface IInstallationSourcesBuilder
    {
        IReadOnlyList<InstallationSource> Build(IReadOnlyList<InstallationSourceSnapshot> installationSourceSnapshots);
    }
}
