namespace QuareFen.AppCenter.Installations
{
    /// <summary>
    /// Kind of operation run on an installation source.
    /// </summary>
    public enum InstallationOperation
    {
        Install,
        Uninstall
    }
}
