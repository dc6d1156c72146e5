// Stand-in for the maker's QuareFen.Windows.IDefaultAppExtensionDialogService and DefaultAppExtensionDialogService
// (not available here). On Windows it shows the system's dialog that makes a package the default app of a file
// extension; here the dialog's outcome is that choice, written to the simulated package store.
using QuareFen.Core.Contracts.Interfaces;
using Windows.Internal;

namespace QuareFen.Windows
{
    public interface IDefaultAppExtensionDialogService
    {
        /// <summary>True when the dialog ran without error.</summary>
        bool ShowDialog(string packageFamilyName, string extension);
    }

    public class DefaultAppExtensionDialogService : IDefaultAppExtensionDialogService
    {
        private readonly ILogger logger;

        /// <summary>The launcher of the package's helper program is not needed here (see FullTrustProcessLauncher).</summary>
        public DefaultAppExtensionDialogService(IPackageExecutableLauncher packageExecutableLauncher, ILogger logger)
        {
            this.logger = logger;
        }

        /// <summary>Makes the package the default app of the extension; false when the package is not installed.</summary>
        public bool ShowDialog(string packageFamilyName, string extension)
        {
            try
            {
                if (PackageStore.FindByFamilyName(packageFamilyName).Count == 0)
                {
                    logger.LogError($"DefaultAppExtensionDialogService: Package {packageFamilyName} is not installed, so it cannot be the default app of {extension}.");
                    return false;
                }

                PackageStore.SetDefaultApp(extension, packageFamilyName);
                logger.LogInfo($"DefaultAppExtensionDialogService: {packageFamilyName} is now the default app of {extension}.");
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                logger.LogError($"DefaultAppExtensionDialogService: Could not make {packageFamilyName} the default app of {extension}.", ex);
                return false;
            }
        }
    }
}
