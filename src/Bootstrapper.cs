/*
 * Sets up process-wide error reporting, logging and telemetry, then runs the installer app. RunApp
 * parses the arguments into a stored configuration and sends start analytics. It exits early if
 * another instance runs for the same user. Otherwise, once the Windows and .NET Framework checks
 * pass, it locks files and either drives MainWindowViewModel without UI in silent mode or runs the
 * WPF App. The instance guard, action queue and telemetry runtime are disposed in a finally block
 * on every exit path.
 */
using QuareFen.AppCenter.Analytics;
using QuareFen.AppCenter.Configuration;
using QuareFen.AppCenter.Installations;
using QuareFen.AppCenter.IO;
using QuareFen.AppCenter.ViewModels;
using QuareFen.Configuration;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Platform;
using QuareFen.Telemetry;
using QuareFen.Telemetry.SentryIO;
using QuareFen.Windows;
using QuareFen.Wpf;
using Sentry;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace QuareFen.AppCenter
{
    class Bootstrapper
    {
        /// <summary>
        /// Data source name handed to the telemetry runtime in InitializeTelemetryRuntime.
        /// </summary>
        private const string SentryDsn = "https://SENTRY_PUBLIC_KEY@sentry.example/PROJECT_ID";

        private readonly ILogger logger;
        private readonly TelemetryRuntime telemetryRuntime;
        private readonly ITelemetry telemetry;
        private readonly IActionQueue actionQueue;
        private readonly IConfigurationStorage configurationStorage;
        private readonly ILockedFileManager lockedFileManager;
        private readonly IAnalyticsService analyticsService;
        private readonly IAppResourcesProvider appResourcesProvider;
        private readonly WindowUtils windowUtils;
        private readonly BootstrapperPrerequisiteChecker prerequisiteChecker;

        public Bootstrapper(
            Func<ILogger> loggerFactory,
            Func<ITelemetry> telemetryFactory,
            IActionQueue actionQueue,
            IConfigurationStorage configurationStorage,
            IAnalyticsService analyticsService,
            Func<ILockedFileManager> lockedFileManagerFactory,
            Func<IAppResourcesProvider> appResourcesProviderFactory)
        {
            // These handlers are process-wide and stay attached for the life of the process, so
            // exceptions on any thread and faulted tasks never observed are still logged and
            // reported.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

            logger = loggerFactory();
            // The runtime is created before telemetryFactory is called and lives until the finally
            // block of RunApp disposes it.
            telemetryRuntime = InitializeTelemetryRuntime();
            telemetry = telemetryFactory();

            this.actionQueue = actionQueue;
            this.configurationStorage = configurationStorage;
            this.lockedFileManager = lockedFileManagerFactory();
            this.analyticsService = analyticsService;
            this.appResourcesProvider = appResourcesProviderFactory();

            windowUtils = new WindowUtils(logger);
            prerequisiteChecker = new BootstrapperPrerequisiteChecker(logger, telemetry);
        }

        public void RunApp(string[] args)
        {
            logger.LogInfo("AppCenter: RunApp executing...");

            // Ensure all instances of LogicShared app, in the same context (user and architecture), will access the same file resources.
            var multiInstanceGuard = new MultiInstanceGuard("QuareFen.AppCenter");

            // Create default configuration and parse arguments.
            var launchContext = new LaunchContext();
            // When the arguments cannot be parsed, defaults apply: a user launch, a fresh tracking
            // ID and not silent. A parse failure never stops the launch.
            if (!new ConfigurationParser(logger, telemetry).TryParse(args, launchContext, out AppCenterConfiguration parsedConfiguration))
            {
                // Example: unparsable arguments still lead to a normal interactive launch with a
                // new GUID as tracking ID.
                parsedConfiguration = new AppCenterConfiguration(
                    launchType: AppCenterEvents.LaunchType.User,
                    trackingId: Guid.NewGuid().ToString(),
                    isSilent: false);
            }

            // Write configuration values.
            configurationStorage.SetConfiguration(parsedConfiguration);

            // Both analytics are sent before the duplicate-instance check, so a second instance
            // also reports them before it exits.
            analyticsService.SendInstallerBootstrapperStartAnalytic();
            analyticsService.SendInstallerBootstrapperSuccessAnalytic();

            try
            {
                // The early return below still runs the finally block, so this process disposes
                // its own guard, queue and telemetry.
                if (multiInstanceGuard.IsAnotherInstanceAlreadyRunning())
                {
                    logger.LogWarn("Detected an existing instance of the application running for the current user. The current process will now exit to prevent multiple instances.");

                    // Only move to front if not in silent mode
                    if (!parsedConfiguration.IsSilent)
                    {
                        // A silent launch leaves the running instance's window untouched.
                        windowUtils.TryBringExistingInstanceToFront();
                    }

                    try
                    {
                        analyticsService.SendAnotherInstanceRunningAnalytic();
                    }
                    catch (Exception ex)
                    {
                        // An analytics failure is only logged, so the second instance still exits
                        // through the normal return.
                        logger.LogError(ex);
                    }

                    // Do not continue.
                    return;
                }

                // Check prerequisites.
                if (prerequisiteChecker.CheckWindowsVersionSupported()
                    && prerequisiteChecker.CheckNetFrameworkVersionSupported())
                {
                    // Reached only when both checks pass. Because of &&, a failed Windows check
                    // skips the .NET check, and RunApp falls through to the finally block without
                    // locking anything. The using disposes the lock manager when this block ends,
                    // including on exceptions.
                    using (lockedFileManager)
                    {
                        // Prevents the Deployment Manager from updating the app while the installer is running.
                        lockedFileManager.Lock();

                        logger.LogInfo("AppCenter: Initializing...");

                        // Both modes go on to use the same view model; only the interactive one
                        // creates the App.
                        if (parsedConfiguration.IsSilent)
                        {
                            // Use mechanism similar to showing the UI, but do not actually show the UI, since we are going to use the same core ViewModel to execute same actions in both modes.
                            var serviceLocator = new AppServiceLocator();
                            MainWindowViewModel mainWindowViewModel = serviceLocator.MainWindowViewModel;
                            mainWindowViewModel.SendInstallerMainLaunchAnalytic();
                            mainWindowViewModel.Initialize();
                            // Wait blocks this thread until the install completes. A failure comes
                            // out of RunApp as an AggregateException, after the finally block has
                            // run.
                            mainWindowViewModel.InstallAsync().Wait();
                        }
                        else
                        {
                            // The static resource provider is set before the App and its XAML are
                            // created.
                            LStrResource.appResourcesProvider = appResourcesProvider;
                            var app = new App(telemetry, logger);
                            app.InitializeComponent();
                            app.DispatcherUnhandledException += App_DispatcherUnhandledException;
                            // Run blocks until the App calls Shutdown, either when the main window
                            // closes or when window creation fails.
                            app.Run();
                        }
                    }
                }
                // "finally" below handles the cleanup
            }
            finally
            {
                logger.LogInfo("AppCenter: Exiting...");

                multiInstanceGuard?.Dispose();
                actionQueue.Dispose();
                // Every exit path reaches these three disposals: the duplicate-instance return,
                // failed prerequisites, normal completion and exceptions.
                telemetryRuntime?.Dispose();
            }
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The thrown object may not derive from Exception. In that case its ToString text is
            // logged and sent as a plain telemetry message.
            if (e.ExceptionObject is Exception exception)
            {
                logger.LogError(exception);
                telemetry.SendException(exception);
            }
            else
            {
                logger.LogError(e.ExceptionObject.ToString());
                telemetry.SendMessage(e.ExceptionObject.ToString());
            }
        }

        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            logger.LogError(e.Exception);
            telemetry.SendException(e.Exception);
        }

        /// <summary>
        /// Handled is left unset, so WPF still treats the exception as unhandled after it is logged
        /// and reported.
        /// </summary>
        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            logger.LogError(e.Exception);
            telemetry.SendException(e.Exception);
        }

        /// <summary>
        /// The predicate accepts every severity level, and the release is named after the detected
        /// deployment type.
        /// </summary>
        private TelemetryRuntime InitializeTelemetryRuntime()
        {
            var telemetryRuntimeParameters = new TelemetryRuntimeParameters(
                product: QuareFen.Constants.ProductInfo.ProductName,
                dsn: SentryDsn,
                release: DeploymentTypeDetector.DeploymentType.GetDeploymentTypeName(),
                sentryLevelPredicate: l => true);

            return new TelemetryRuntime(telemetryRuntimeParameters);
        }
    }
}
