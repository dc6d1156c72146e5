namespace QuareFen.AppCenter.Installations
{
    /// <summary>
    /// Decides which products install without the user's choice.
    /// </summary>
    internal interface IAutoInstallationsProvider
    {
        bool IsAutoInstall(IInstallationSourceInfo installationSourceInfo);
    }
}
