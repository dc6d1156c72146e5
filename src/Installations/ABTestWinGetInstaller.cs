/*
 * Picks one of two installer implementations on each install call and forwards the call unchanged
 * to it. The permile string is read from the install configuration on every call, so a changed
 * configuration takes effect on the next install. The matching factory builds a fresh installer
 * each time, and its result or exception passes straight back to the caller.
 */
#nullable enable

namespace QuareFen.AppCenter.Installations
{
    using QuareFen.AppCenter.Configuration;
    using QuareFen.Core.Contracts.Interfaces;
    using QuareFen.Telemetry;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// AB test installer that selects the API or CLI installation method
    /// based on the configured permile distribution value.
    /// When permile is below 500, the API method is used.
    /// When permile is 500 or above, the CLI method is used.
    /// </summary>
    internal class ABTestWinGetInstaller : IWinGetInstaller
    {
        private readonly Func<WinGetInstaller> apiInstallerFactory;
        private readonly Func<WinGetCliInstaller> cliInstallerFactory;
        private readonly IInstallConfigurationDataProvider installConfigurationDataProvider;
        private readonly ILogger logger;

        public ABTestWinGetInstaller(ILogger logger,
            IInstallConfigurationDataProvider installConfigurationDataProvider,
            Func<WinGetInstaller> apiInstallerFactory,
            Func<WinGetCliInstaller> cliInstallerFactory)
        {
            this.logger = logger;
            this.installConfigurationDataProvider = installConfigurationDataProvider;
            this.apiInstallerFactory = apiInstallerFactory;
            this.cliInstallerFactory = cliInstallerFactory;
        }

        public async Task<PackageInstallationResult> InstallAsync(
            PackageInfo packageInfo,
            Action<PackageInfo, IReadOnlyList<PackageInfo>, uint, InstallationProgressState> progressCallback,
            ITransaction parentTransaction,
            CancellationToken cancellationToken)
        {
            // A=API method, B=CLI method
            var installConfigurationData = installConfigurationDataProvider.GetInstallConfigurationData();
            // A missing or non-numeric value parses to -1; for example "750" gives 750 and "abc"
            // gives -1.
            int permile = int.TryParse(installConfigurationData.Permile, out int parsedPermile)
                ? parsedPermile
                : -1;

            // Only parsed values of 500 or more choose cli: "500" gives cli, "499" gives api, and
            // -1 or any other negative value gives api.
            string variant = permile != -1 && permile >= 500 ? "cli" : "api";

            // Logs the parsed number, so an unparsable setting shows up here as permile=-1.
            logger.LogInfo($"ABTestWinGetInstaller: permile={permile}, variant={variant}, package='{packageInfo.Id}'");

            IWinGetInstaller installer;

            if (variant == "cli")
            {
                installer = cliInstallerFactory();
            }
            else
            {
                installer = apiInstallerFactory();
            }

            // ConfigureAwait(false) lets the continuation run without returning to the caller's
            // synchronization context.
            return await installer
                .InstallAsync(packageInfo, progressCallback, parentTransaction, cancellationToken)
                .ConfigureAwait(false);
        }
    }
}
