namespace QuareFen.AppCenter.Installations
{
    /// <summary>
    /// Summary status of an installation. None is the default, before anything ran.
    /// </summary>
    public enum InstallationResultStatus
    {
        None,
        Completed,
        Cancelled,
        Error
    }
}
