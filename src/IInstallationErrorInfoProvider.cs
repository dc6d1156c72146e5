namespace QuareFen.AppCenter;

/// <summary>
/// The name, text and help link shown for an installation error; null when there is none.
/// </summary>
internal interface IInstallationErrorInfoProvider
{
    InstallationErrorInfo? GetInstallationErrorInfo(InstallationErrorType installationErrorType);
}
