using System;
using Microsoft.Win32;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;

namespace QuareFen.AppCenter.Installations
{
    /// <summary>
    /// Reads the Appx group policy that decides whether app packages from outside the Store may be
    /// installed. The policy is read again on every check.
    /// </summary>
    internal class SideLoadingPolicyChecker : ISideLoadingPolicyChecker
    {
        private const string AppxPolicyKeyPath = @"SOFTWARE\Policies\Microsoft\Windows\Appx";
        private const string AllowAllTrustedAppsValueName = "AllowAllTrustedApps";

        private readonly ILogger logger;
        private readonly ITelemetry telemetry;

        public SideLoadingPolicyChecker(ILogger logger, ITelemetry telemetry)
        {
            this.logger = logger;
            this.telemetry = telemetry;
        }

        /// <summary>
        /// AllowAllTrustedApps set to 0 disables side-loading; any other value, or no policy at
        /// all, leaves it enabled. A failed read gives Unknown.
        /// </summary>
        public SideLoadingCheckResult CheckSideLoading()
        {
            try
            {
                using RegistryKey appxPolicyKey = Registry.LocalMachine.OpenSubKey(AppxPolicyKeyPath);
                object allowAllTrustedApps = appxPolicyKey?.GetValue(AllowAllTrustedAppsValueName);

                logger.LogInfo($"SideLoadingPolicyChecker: {AllowAllTrustedAppsValueName} = {allowAllTrustedApps ?? "(not set)"}");

                if (allowAllTrustedApps is int value && value == 0)
                {
                    return SideLoadingCheckResult.SideLoadingDisabled;
                }

                return SideLoadingCheckResult.SideLoadingEnabled;
            }
            catch (Exception ex)
            {
                logger.LogError("SideLoadingPolicyChecker: Could not read the side-loading policy.", ex);
                telemetry.SendException(ex);
                return SideLoadingCheckResult.Unknown;
            }
        }
    }
}
