// Stand-in for the maker's QuareFen.Windows.MSEnvironment (not available here): the maker's data folder of the
// current user, <LocalApplicationData>/<MsAppDataPathProvider folder name> (under Mono on Linux, LocalApplicationData
// follows XDG_DATA_HOME).
using QuareFen.Platform;

namespace QuareFen.Windows
{
    public static class MSEnvironment
    {
        /// <summary>The maker's data folder under the user's local application data, for the running deployment type.</summary>
        public static string GetLocalAppDataFolderPath() =>
            GetLocalAppDataFolderPath(DeploymentTypeDetector.DeploymentType);

        internal static string GetLocalAppDataFolderPath(DeploymentType deploymentType) =>
            Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify),
                MsAppDataPathProvider.GetQuareFenFolderName(deploymentType));
    }
}
