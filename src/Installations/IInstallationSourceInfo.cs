using System.Collections.Generic;

namespace QuareFen.AppCenter.Installations
{
    /// <summary>
    /// A node of the tree of installable products, as the providers see it.
    /// </summary>
    public interface IInstallationSourceInfo
    {
        InstallationSource InstallationSource
        {
            get;
        }

        bool IsPrioritized
        {
            get;
        }

        IReadOnlyList<IInstallationSourceInfo> Children
        {
            get;
        }

        IInstallationSourceInfo ParentInfo
        {
            get;
        }
    }
}
