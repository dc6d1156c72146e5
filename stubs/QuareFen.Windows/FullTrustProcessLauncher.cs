// Stand-in for the maker's QuareFen.Windows.IPackageExecutableLauncher and FullTrustProcessLauncher (not available
// here). On Windows it starts a full-trust helper program of a package, which shows the system's default-app
// dialog; the stand-in dialog (DefaultAppExtensionDialogService) needs no helper program, so it has no members.
namespace QuareFen.Windows
{
    public interface IPackageExecutableLauncher
    {
    }

    public class FullTrustProcessLauncher : IPackageExecutableLauncher
    {
    }
}
