// Stand-in for the maker's QuareFen.Windows.MsAppDataPathProvider (not available here): the name of the maker's
// data folder under the user's local application data.
using QuareFen.Platform;

namespace QuareFen.Windows
{
    public static class MsAppDataPathProvider
    {
        private const string QuareFenFolderName = "QuareFen";

        /// <summary>
        /// The maker's folder name. Every deployment type uses the same name; a side-loaded package gets its own
        /// base folder (the package's LocalCache) instead, which the callers choose.
        /// </summary>
        public static string GetQuareFenFolderName(DeploymentType deploymentType) => QuareFenFolderName;
    }
}
