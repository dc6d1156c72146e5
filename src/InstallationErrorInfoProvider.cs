/*
 * Maps an installation error type to the error name, localized message and help-center link shown
 * for it. GetInstallationErrorInfo first builds the link from the current user flow, then picks
 * the record in a switch. Several Windows install errors share the generic unknown-error text,
 * while policy, processor architecture, disk space, profile, firewall and direct-download errors
 * each get a specific message. An error type with no case returns null, and a user flow other than
 * the three products throws.
 */
using QuareFen.AppCenter.Resources;

namespace QuareFen.AppCenter;

internal class InstallationErrorInfoProvider : IInstallationErrorInfoProvider
{
    private readonly IUserFlowProvider userFlowProvider;

    public InstallationErrorInfoProvider(IUserFlowProvider userFlowProvider)
    {
        this.userFlowProvider = userFlowProvider;
    }

    public InstallationErrorInfo? GetInstallationErrorInfo(InstallationErrorType installationErrorType)
    {
        // The link is built before the switch, so an unsupported user flow throws
        // NotSupportedException even for an error type that would return null.
        var hyperlink = BuildHelpCenterHyperlink();
        // Error names are fixed strings, Windows error constant names or hex codes, not derived
        // from the enum names; for example ErrorCode0x8013153B gives "0x8013153B".
        return installationErrorType switch
        {
            InstallationErrorType.InstallOpenPackageFailed => new InstallationErrorInfo("ERROR_INSTALL_OPEN_PACKAGE_FAILED",
                AppResources.ErrorWindow_UnknownWindowsError, hyperlink),
            InstallationErrorType.InstallFailed => new InstallationErrorInfo("ERROR_INSTALL_FAILED",
                AppResources.ErrorWindow_UnknownWindowsError, hyperlink),
            InstallationErrorType.InstallRegistrationFailure => new InstallationErrorInfo(
                "ERROR_INSTALL_REGISTRATION_FAILURE",
                AppResources.ErrorWindow_UnknownWindowsError, hyperlink),
            InstallationErrorType.InstallResolveDependencyFailed => new InstallationErrorInfo(
                "ERROR_INSTALL_RESOLVE_DEPENDENCY_FAILED",
                AppResources.ErrorWindow_UnknownWindowsError, hyperlink),
            InstallationErrorType.ErrorCode0x8013153B => new InstallationErrorInfo("0x8013153B",
                AppResources.ErrorWindow_UnknownWindowsError, hyperlink),
            InstallationErrorType.InstallPolicyFailure => new InstallationErrorInfo("ERROR_INSTALL_POLICY_FAILURE",
                AppResources.ErrorWindow_InstallationOfNonMicrosoftAppsBlocked, hyperlink),
            InstallationErrorType.InstallWrongProcessorArchitecture => new InstallationErrorInfo(
                "ERROR_INSTALL_WRONG_PROCESSOR_ARCHITECTURE",
                AppResources.ErrorWindow_InstallationRequires64BitSystem, hyperlink),
            InstallationErrorType.InstallOutOfDiskSpace => new InstallationErrorInfo("ERROR_INSTALL_OUT_OF_DISK_SPACE",
                AppResources.ErrorWindow_InsufficientDiskSpace, hyperlink),
            InstallationErrorType.DeploymentBlockedByProfilePolicy => new InstallationErrorInfo(
                "ERROR_DEPLOYMENT_BLOCKED_BY_PROFILE_POLICY",
                AppResources.ErrorWindow_MsixAppsCannotBeInstalledOnNonPersistentProfiles, hyperlink),
            InstallationErrorType.InstallFirewallServiceNotRunning => new InstallationErrorInfo(
                "ERROR_INSTALL_FIREWALL_SERVICE_NOT_RUNNING",
                AppResources.ErrorWindow_FirewallMustBeEnabled, hyperlink),
            InstallationErrorType.CannotDownloadPackagesDirectly => new InstallationErrorInfo("0x80D03002",
                AppResources.ErrorWindow_DirectPackageDownloadFailed, hyperlink),
            _ => null
        };
    }
    
    private string BuildHelpCenterHyperlink()
    {
        var userFlow = userFlowProvider.GetUserFlow();
        // The product value becomes the product query parameter of the troubleshooting article
        // link, e.g. UserFlow.MobiPDF gives product=mobipdf.
        var product = userFlow switch
        {
            UserFlow.MobiOffice => "mobioffice",
            UserFlow.MobiPDF => "mobipdf",
            UserFlow.MobiDrive => "mobidrive",
            _ => throw new NotSupportedException($"UserFlow '{userFlow}' is not supported.")
        };

        return $"https://support.vendor.example/hc/articles/24994358001821-Troubleshoot-Common-Installation-Errors?platform=windows&product={product}";
    }
}
