// Stand-in for the maker's QuareFen.Platform library (not available here): how the running program was deployed,
// found from whether the process has a package identity (an MSIX/App Installer side-load) or not (a plain desktop exe).
using System.Runtime.InteropServices;

namespace QuareFen.Platform
{
    public enum DeploymentType
    {
        Desktop,
        SideLoading,
    }

    public static class DeploymentTypeDetector
    {
        private const int ErrorInsufficientBuffer = 122;

        private static readonly Lazy<DeploymentType> deploymentType = new Lazy<DeploymentType>(Detect);

        /// <summary>The deployment type of the running process, found once.</summary>
        public static DeploymentType DeploymentType => deploymentType.Value;

        /// <summary>The name of the deployment type, as telemetry reports it.</summary>
        public static string GetDeploymentTypeName(this DeploymentType deploymentType) => deploymentType.ToString();

        private static DeploymentType Detect()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return DeploymentType.Desktop;
            }

            try
            {
                int length = 0;
                int result = GetCurrentPackageFullName(ref length, null);
                return result == ErrorInsufficientBuffer ? DeploymentType.SideLoading : DeploymentType.Desktop;
            }
            catch (EntryPointNotFoundException)
            {
                // Windows before 8 has no packages.
                return DeploymentType.Desktop;
            }
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetCurrentPackageFullName(ref int packageFullNameLength, char[] packageFullName);
    }
}
