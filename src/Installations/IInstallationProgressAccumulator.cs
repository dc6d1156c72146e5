namespace QuareFen.AppCenter.Installations
{
    /// <summary>
    /// Turns the progress of one package into the overall progress of a list of sources.
    /// </summary>
    internal interface IInstallationProgressAccumulator
    {
        (uint Progress, InstallationProgressState State) GetProgressInfo(
            PackageInfo packageInfo,
            uint packageProgress,
            InstallationProgressState packageState);
    }
}
