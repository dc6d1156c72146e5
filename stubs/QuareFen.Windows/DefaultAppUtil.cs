// Stand-in for the maker's QuareFen.Windows.DefaultAppUtil (not available here): whether a package is the default
// app of a file extension. Windows keeps that per user (the extension's UserChoice); here the simulated package
// store keeps it.
using Windows.Internal;

namespace QuareFen.Windows
{
    public static class DefaultAppUtil
    {
        public static bool IsPackageDefaultForExtension(string packageFamilyName, string extension) =>
            string.Equals(PackageStore.GetDefaultApp(extension), packageFamilyName, StringComparison.OrdinalIgnoreCase);
    }
}
