namespace QuareFen.AppCenter;

/// <summary>
/// Category of an installation error. Unknown shares the value of Unspecified, so an unmapped
/// error shows the generic error text.
/// </summary>
public enum InstallationErrorType
{
    Unspecified = 0,
    Unknown = Unspecified,
    InstallOpenPackageFailed,
    InstallFailed,
    InstallRegistrationFailure,
    InstallResolveDependencyFailed,
    ErrorCode0x8013153B,
    InstallPolicyFailure,
    InstallWrongProcessorArchitecture,
    InstallOutOfDiskSpace,
    DeploymentBlockedByProfilePolicy,
    InstallFirewallServiceNotRunning,
    CannotDownloadPackagesDirectly
}
