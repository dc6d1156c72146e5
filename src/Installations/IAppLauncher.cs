using System.Threading.Tasks;

namespace QuareFen.AppCenter.Installations
{
    /// <summary>
    /// Launches an installed app by its name.
    /// </summary>
    internal interface IAppLauncher
    {
        Task LaunchAsync(AppLaunchContext appLaunchContext);
    }
}
