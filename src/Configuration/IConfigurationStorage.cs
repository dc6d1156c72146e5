namespace QuareFen.AppCenter.Configuration
{
    /// <summary>
    /// Holds the launch configuration of this session.
    /// </summary>
    internal interface IConfigurationStorage
    {
        void SetConfiguration(AppCenterConfiguration configuration);
    }
}
