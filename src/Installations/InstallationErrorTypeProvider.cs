/*
 * Translates installation results into error categories. Each result with Error status yields one
 * category, taken from the HRESULT of a COMException when the code is one of the listed values,
 * and otherwise from a side-loading policy check. Results with any other status are skipped, so
 * the returned list can be shorter than the input and is not aligned with it by index; an empty
 * input yields an empty list.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;


namespace QuareFen.AppCenter.Installations {
    internal class InstallationErrorTypeProvider : IInstallationErrorTypeProvider {
        private readonly ISideLoadingPolicyChecker sideLoadingPolicyChecker;

        public InstallationErrorTypeProvider(ISideLoadingPolicyChecker sideLoadingPolicyChecker) {
            this.sideLoadingPolicyChecker = sideLoadingPolicyChecker;
        }

        public IReadOnlyList<InstallationErrorType> GetErrorTypes(IReadOnlyList<InstallationResult> installationResults) {
            var errorTypes = new List<InstallationErrorType>();
            foreach (InstallationResult installationResult in installationResults) {
                if (installationResult.Result == InstallationResultStatus.Error) {
                    InstallationErrorType errorType = installationResult.Error
                        is COMException comException
                            ? (uint)comException.HResult switch {
                            0x80073CF0 => InstallationErrorType.InstallOpenPackageFailed,
                            0x80073CF9 => InstallationErrorType.InstallFailed,
                            0x80073CF6 => InstallationErrorType.InstallRegistrationFailure,
                            0x80073CF3 => InstallationErrorType.InstallResolveDependencyFailed,
                            0x8013153B => InstallationErrorType.ErrorCode0x8013153B,
                            0x80073CFF => InstallationErrorType.InstallPolicyFailure,
                            0x80073D10 => InstallationErrorType.InstallWrongProcessorArchitecture,
                            0x80073CF4 => InstallationErrorType.InstallOutOfDiskSpace,
                            0x80073D23 => InstallationErrorType.DeploymentBlockedByProfilePolicy,
                            0x80073D0A => InstallationErrorType.InstallFirewallServiceNotRunning,
                            0x80D03002 => InstallationErrorType.CannotDownloadPackagesDirectly,
                            _ => this.GetErrorTypeIfPossibleOrDefault()
                        }
                            : this.GetErrorTypeIfPossibleOrDefault();

                    errorTypes.Add(errorType);
                }
            }
            return errorTypes;
        }

        /// <summary>
        /// Runs the side-loading check anew on each call, once per unmatched error result; disabled
        /// side-loading is reported as a policy failure and any other outcome as Unknown.
        /// </summary>
        private InstallationErrorType GetErrorTypeIfPossibleOrDefault() {
            InstallationErrorType errorType = InstallationErrorType.Unknown;

            SideLoadingCheckResult sideLoadingCheckResult = sideLoadingPolicyChecker.CheckSideLoading();
            if (sideLoadingCheckResult == SideLoadingCheckResult.SideLoadingDisabled) {
                errorType = InstallationErrorType.InstallPolicyFailure;
            }

            return errorType;
        }
    }
}
