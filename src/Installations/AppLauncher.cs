using QuareFen.AppCenter.Analytics;
using QuareFen.AppCenter.ProcessManagement;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;

using System;
using System.Linq;
using System.Threading.Tasks;

namespace QuareFen.AppCenter.Installations {
    /// <summary>
    /// Launches applications by name.
    /// </summary>
    internal class AppLauncher : IAppLauncher {
        private readonly IAnalyticsService analyticsService;
        private readonly IExecutableRunner executableRunner;
        private readonly IProtocolNamesProvider protocolNamesProvider;
        private readonly IProductNameProvider productNameProvider;
        private readonly ILogger logger;
        private readonly ITelemetry telemetry;

        /// <summary>
        /// Creates an instance of the class.
        /// </summary>
        /// <param name="analyticsService">The analytics service to be used when sending the analytics report.</param>
        /// <param name="executableRunner">
        /// The specific launcher to use when launching the app, depending on the flow.
        /// </param>
        /// <param name="protocolNamesProvider">Used to identify correct protocols by the provided name.</param>
        /// <param name="productNameProvider">Used to identify product names by the provided protocol.</param>
        /// <param name="logger">Used to log deep level execution details.</param>
        /// <param name="telemetry">Used to report errors that could occur while performing launch steps.</param>
        public AppLauncher(
            IAnalyticsService analyticsService,
            IExecutableRunner executableRunner,
            IProtocolNamesProvider protocolNamesProvider,
            IProductNameProvider productNameProvider,
            ILogger logger,
            ITelemetry telemetry
        ) {
            this.analyticsService = analyticsService;
            this.executableRunner = executableRunner;
            this.protocolNamesProvider = protocolNamesProvider;
            this.productNameProvider = productNameProvider;
            this.logger = logger;
            this.telemetry = telemetry;
        }

        /// <summary>
        /// Searches for a protocol name that could launch an application with the given name and launches the app.
        /// </summary>
        /// <returns>Task object for asynchronous operations.</returns>
        public async Task LaunchAsync(AppLaunchContext appLaunchContext) {
            try {
                this.logger.LogInfo($"Searching for protocol {appLaunchContext.Name}");
                var protocolNames = this.protocolNamesProvider.GetProtocolNames(appLaunchContext.Name);
                if (protocolNames.Count > 0) {
                    string protocolName = protocolNames.First();
                    // The product name is resolved before launching. It is used only for the
                    // launch analytic.
                    string productName = this.productNameProvider.GetByProtocolName(protocolName);
                    // With ConfigureAwait(false), the code after this await may run on a pool
                    // thread rather than the caller's thread.
                    bool didLaunch = await this.executableRunner.LaunchAsync(protocolName).ConfigureAwait(false);
                    if (didLaunch) {
                        this.analyticsService.SendInstallerAppLaunchAnalytic(productName);
                    }
                    else {
                        this.logger.LogError($"Failed to launch {protocolName}");
                    }
                }
                else {
                    this.logger.LogInfo($"Missing protocol {appLaunchContext.Name}");
                }
            }
            catch (Exception ex) {
                this.logger.LogError(ex);
                this.telemetry.SendException(ex);
            }
        }
    }
}
