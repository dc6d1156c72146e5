using QuareFen.Data;

namespace QuareFen.AppCenter.Configuration
{
    /// <summary>
    /// Reads the install configuration data carried by the installer's own executable.
    /// </summary>
    internal interface IPayloadInstallConfigurationDataSource
    {
        bool TryRead(out InstallConfigurationData installConfigurationData);
    }
}
