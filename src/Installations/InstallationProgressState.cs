namespace QuareFen.AppCenter.Installations
{
    /// <summary>
    /// Phase of an installation in progress.
    /// </summary>
    public enum InstallationProgressState
    {
        None,
        Queued,
        Preparing,
        Processing
    }
}
