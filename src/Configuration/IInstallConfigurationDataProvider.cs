using QuareFen.Data;

namespace QuareFen.AppCenter.Configuration
{
    /// <summary>
    /// Gives the install configuration data of this installer.
    /// </summary>
    internal interface IInstallConfigurationDataProvider
    {
        InstallConfigurationData GetInstallConfigurationData();
    }
}
