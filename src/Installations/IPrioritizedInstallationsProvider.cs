namespace QuareFen.AppCenter.Installations
{
    /// <summary>
    /// Tells whether a source is the product this installer was downloaded for.
    /// </summary>
    public interface IPrioritizedInstallationsProvider
    {
        bool IsPrioritized(IInstallationSourceInfo installationSourceInfo);
    }
}
