namespace QuareFen.AppCenter.Configuration
{
    /// <summary>
    /// Drops the cached install configuration data, so the next read builds it again.
    /// </summary>
    internal interface IInstallConfigurationDataCache
    {
        void Invalidate();
    }
}
