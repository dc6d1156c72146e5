// Stand-in for the maker's QuareFen.Windows extension PackageVersion.ToSystemVersion() (not available here).
using Windows.ApplicationModel;

namespace QuareFen.Windows
{
    public static class PackageVersionExtensions
    {
        /// <summary>Major.Minor.Build.Revision of a package version as a <see cref="System.Version"/>.</summary>
        public static Version ToSystemVersion(this PackageVersion packageVersion) =>
            new Version(packageVersion.Major, packageVersion.Minor, packageVersion.Build, packageVersion.Revision);
    }
}
