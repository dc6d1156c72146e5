namespace QuareFen.AppCenter.Configuration
{
    /// <summary>
    /// Gives the launch configuration of this session.
    /// </summary>
    internal interface IConfigurationProvider
    {
        AppCenterConfiguration GetConfiguration();
    }
}
