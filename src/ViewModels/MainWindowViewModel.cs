/*
 * This view model runs an installer window. It builds a tree of installation-source view models
 * from the installations manager, picks an install mode, and turns the current selection into
 * snapshots whose install tasks run in parallel. ContinueCommandExecutedAsync is the central path:
 * it pauses package-watcher events, marks a run in progress, awaits every task, launches an app
 * and sends analytics, then in its finally block sets error state, recomputes mode and finish
 * screen and resumes listening. Installations-manager events are applied through the dispatcher.
 * Initialize must run first, since it fills the collections and hooks every view model's events.
 */
using QuareFen.AppCenter.Analytics;
using QuareFen.AppCenter.Configuration;
using QuareFen.AppCenter.Installations;
using QuareFen.AppCenter.ProcessManagement;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Data;
using QuareFen.Telemetry;
using QuareFen.Windows;
using QuareFen.Windows.Packages;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;

namespace QuareFen.AppCenter.ViewModels
{
    internal class MainWindowViewModel : BindableBase
    {
        /// <summary>
        /// Written into the install configuration data at the start of every installation run,
        /// before any install task is created.
        /// </summary>
        private const int CurrentEulaVersion = 4;
        private const string offlineInstallerLink = "https://support.example/hc/articles/deploy-products-in-corporate-environment";
        private readonly ILogger logger;
        private readonly IInstallationsManager installationsManager;
        /// <summary>
        /// Takes a source and a parent view model; Initialize passes a null parent for every
        /// top-level source.
        /// </summary>
        private readonly Func<InstallationSource, InstallationSourceViewModelBase, InstallationSourceViewModelBase> installationSourceViewModelFactory;
        private readonly IDispatcher dispatcher;
        private readonly IAnalyticsService analyticsService;
        private readonly IActionQueue actionQueue;
        private readonly IPackageWatcher packageWatcher;
        private readonly ITelemetry telemetry;
        private readonly IConfigurationProvider configurationProvider;
        private readonly IAutoInstallationsProvider autoInstallationsProvider;
        private readonly IInstallationErrorTypeProvider installationErrorTypeProvider;
        private readonly IImageProvider imageProvider;
        private readonly IUserFlowProvider userFlowProvider;
        /// <summary>
        /// Called once per run with that run's snapshots; the result replaces
        /// installationProgressAccumulator and feeds the aggregate progress bar.
        /// </summary>
        private readonly Func<IReadOnlyList<InstallationSource>, IInstallationProgressAccumulator> installationProgressAccumulatorFactory;
        private readonly Func<InstallationSourceViewModelBase, AdditionalInstallationSourceViewModel> additionalInstallationSourceViewModelFactory;
        private readonly IInstallConfigurationDataUpdater installConfigurationDataUpdater;
        private readonly IDefaultAppExtensionDialogService defaultAppExtensionDialogService;
        private readonly IAppLauncher appLauncher;
        private readonly IExecutableRunner executableRunner;

        /// <summary>
        /// Set once the first run starts and never reset; SendCancelAnalyticsIfNeeded uses it to
        /// choose between the selection-cancel and the in-progress-cancel analytic.
        /// </summary>
        private bool userHasStartedAtLeastOneInstallation;
        /// <summary>
        /// Null until the first run reaches its start analytic, which is why the cancel analytic
        /// falls back to 0 milliseconds.
        /// </summary>
        private Stopwatch analyticsStopwatch;
        /// <summary>
        /// Kept after a run that ends with an error so RetryInstallations and
        /// CancelRunningInstallations can reuse it; cleared in the finally block only when the run
        /// ends without error.
        /// </summary>
        private IReadOnlyList<InstallationSourceSnapshot> lastSnapshotsToInstall;
        /// <summary>
        /// Captured at the start of each run, because the finally block recomputes InstallMode from
        /// installed state and a retry must replay the mode the user actually ran.
        /// </summary>
        private InstallMode? previousInstallMode;
        /// <summary>
        /// Replaced on every run; the progress handler reads it only while InstallInProgress is
        /// true, after it has been assigned.
        /// </summary>
        private IInstallationProgressAccumulator installationProgressAccumulator;

        public MainWindowViewModel(ILogger logger,
                                   IInstallationsManager installationsManager,
                                   Func<InstallationSource, InstallationSourceViewModelBase, InstallationSourceViewModelBase> installationSourceViewModelFactory,
                                   IDispatcher dispatcher,
                                   IAnalyticsService analyticsService,
                                   IActionQueue actionQueue,
                                   IPackageWatcher packageWatcher,
                                   ITelemetry telemetry,
                                   IConfigurationProvider configurationProvider,
                                   IAutoInstallationsProvider autoInstallationsProvider,
                                   IInstallationErrorTypeProvider installationErrorTypeProvider,
                                   IImageProvider imageProvider,
                                   IUserFlowProvider userFlowProvider,
                                   Func<IReadOnlyList<InstallationSource>, IInstallationProgressAccumulator> installationProgressAccumulatorFactory,
                                   Func<InstallationSourceViewModelBase, AdditionalInstallationSourceViewModel> additionalInstallationSourceViewModelFactory,
                                   IInstallConfigurationDataUpdater installConfigurationDataUpdater,
                                   IDefaultAppExtensionDialogService defaultAppExtensionDialogService,
                                   IAppLauncher appLauncher,
                                   IExecutableRunner executableRunner)
        {
            this.logger = logger;
            this.installationsManager = installationsManager;
            this.installationSourceViewModelFactory = installationSourceViewModelFactory;
            this.dispatcher = dispatcher;
            this.analyticsService = analyticsService;
            this.actionQueue = actionQueue;
            this.packageWatcher = packageWatcher;
            this.telemetry = telemetry;
            this.configurationProvider = configurationProvider;
            this.autoInstallationsProvider = autoInstallationsProvider;
            this.installationErrorTypeProvider = installationErrorTypeProvider;
            this.imageProvider = imageProvider;
            this.userFlowProvider = userFlowProvider;
            this.installationProgressAccumulatorFactory = installationProgressAccumulatorFactory;
            this.additionalInstallationSourceViewModelFactory = additionalInstallationSourceViewModelFactory;
            this.installConfigurationDataUpdater = installConfigurationDataUpdater;
            this.defaultAppExtensionDialogService = defaultAppExtensionDialogService;
            this.appLauncher = appLauncher;
            // These package-watcher handlers are removed at the start of each run and re-added at
            // its end, so package events during a run cannot clear HasError.
            packageWatcher.PackageInstalled += PackageWatcher_PackageInstalled;
            packageWatcher.PackageUninstalled += PackageWatcher_PackageUninstalled;

            // Both installations-manager handlers may be raised off the UI thread, so each one
            // hands its work to the dispatcher.
            installationsManager.InstallationSourceProgressChanged += InstallationsManager_InstallationSourceProgressChanged;
            installationsManager.InstallationCompleted += InstallationsManager_InstallationCompleted;

            // Continue's enabled state depends on InstallInProgress and on uninstalled sources, so
            // it is re-raised when InstallMode changes, when any IsInstalled changes, and at the
            // start and end of each run.
            ContinueCommand = new DelegateCommand(ContinueCommandExecuted, ContinueCommandCanExecute);
            RetryCommand = new DelegateCommand(RetryCommandExecuted);
            ShowLogsCommand = new DelegateCommand(ShowLogsCommandExecuted);
            OpenOfflineInstallerLinkCommand = new DelegateCommand(OpenOfflineInstallerLinkCommandExecuted);

            // One progress view model lives for the whole window; each run resets it rather than
            // replacing it.
            InstallationProgressViewModel = new InstallationProgressViewModel();
            this.executableRunner = executableRunner;
        }

        /// <summary>
        /// InstallationStarted and InstallationFinished bracket each non-empty run; the progress
        /// event forwards per-source progress on the dispatcher.
        /// </summary>
        public event EventHandler InstallationStarted;
        public event EventHandler InstallationFinished;
        public event EventHandler<InstallationSourceProgressChangedEventArgs> InstallationSourceProgressChanged;

        public SettingsViewModel Settings { get; } = new SettingsViewModel();

        public DelegateCommand ContinueCommand { get; }

        public DelegateCommand RetryCommand { get; }

        public DelegateCommand ShowLogsCommand { get; }

        public DelegateCommand OpenOfflineInstallerLinkCommand { get;  }

        /// <summary>
        /// Holds only top-level view models; children are reached through EnumerateRecursive.
        /// </summary>
        public ObservableCollection<InstallationSourceViewModelBase> InstallationSources 
        { 
            get => installationSources; 
            set => SetProperty(ref installationSources, value); 
        }

        /// <summary>
        /// The visible subset of allAdditionalInstallationSources whose CanInstall is true, kept in
        /// the same relative order by SynchronizeAdditionalInstallationSourcesCollection.
        /// </summary>
        public ObservableCollection<AdditionalInstallationSourceViewModel> AdditionalInstallationSources 
        { 
            get => additionalInstallationSources; 
            set => SetProperty(ref additionalInstallationSources, value); 
        }

        public InstallationProgressViewModel InstallationProgressViewModel { get; }

        public void Initialize()
        {
            // The image download is started without being awaited, with the logger handed to
            // Forget.
            imageProvider.DownloadImagesAsync().Forget(logger);
            UserFlow = userFlowProvider.GetUserFlow();

            // Every source gets a view model. Sources that are not auto-installed also get an
            // additional wrapper, which is always kept in the full list but is shown only while
            // CanInstall is true.
            foreach (var installationSource in installationsManager.GetSourcesForInstall())
            {
                var installationSourceViewModel = installationSourceViewModelFactory(installationSource, null);
                installationSources.Add(installationSourceViewModel);

                if (!autoInstallationsProvider.IsAutoInstall(installationSourceViewModel))
                {
                    var additionalInstallationSourceViewModel = additionalInstallationSourceViewModelFactory(installationSourceViewModel);
                    allAdditionalInstallationSources.Add(additionalInstallationSourceViewModel);

                    if (additionalInstallationSourceViewModel.CanInstall)
                    {
                        additionalInstallationSources.Add(additionalInstallationSourceViewModel);
                    }
                }
            }

            AppCenterConfiguration configuration = configurationProvider.GetConfiguration();

            // Configuration can force AutoInstall; otherwise the mode is MultiInstall when any
            // auto-install source is still uninstalled, else SingleInstall. With auto-install
            // sources A (installed) and B (not installed) the result is MultiInstall.
            if (configuration.AutoInstallEnabled || configuration.IsSilent)
            {
                InstallMode = AppCenter.InstallMode.AutoInstall;
            }
            else
            {
                bool isMultiInstall = GetIsMultiInstall();
                InstallMode = isMultiInstall ? AppCenter.InstallMode.MultiInstall : AppCenter.InstallMode.SingleInstall;
            }

            // Computed after the mode, and from the tree that is now populated, so it reflects the
            // installed state at start-up.
            IsFinishScreen = GetIsFinishScreen();

            // EnumerateRecursive flattens the tree, so children are subscribed as well as
            // top-level sources.
            foreach (var viewModel in EnumerateRecursive(InstallationSources))
            {
                viewModel.PropertyChanged += InstallationSourceViewModel_PropertyChanged;
                viewModel.InstallExecuted += InstallationSourceViewModel_InstallExecuted;
            }
        }

        /// <summary>
        /// The handler is attached before the loop starts, so changes raised once the loop runs
        /// reach it.
        /// </summary>
        private void StartImageLoop()
        {
            imageProvider.ImageChanged += ImageProvider_ImageChanged;
            imageProvider.StartImageLoop();
        }

        /// <summary>
        /// Clears the shown image first; image callbacks still queued on the dispatcher are then
        /// dropped because InstallInProgress is already false.
        /// </summary>
        private void StopImageLoop()
        {
            CurrentImageSource = null;
            imageProvider.StopImageLoop();
            imageProvider.ImageChanged -= ImageProvider_ImageChanged;
        }

        public ImageSource CurrentImageSource
        {
            get => currentImageSource;
            private set => SetProperty(ref currentImageSource, value);
        }

        public bool HasError 
        { 
            get => hasError; 
            private set => SetProperty(ref hasError, value); 
        }

        public InstallationErrorType ErrorType 
        { 
            get => errorType; 
            private set => SetProperty(ref errorType, value); 
        }

        /// <summary>
        /// Applies the image on the dispatcher and ignores it once no run is in progress, so a late
        /// image cannot reappear after StopImageLoop cleared it.
        /// </summary>
        private void ImageProvider_ImageChanged(object sender, ImageInfo e)
        {
            dispatcher.InvokeAsync(() =>
            {
                if (!InstallInProgress)
                {
                    return;
                }

                try
                {
                    CurrentImageSource = e.ImageSource;
                }
                catch (Exception ex)
                {
                    logger.LogError(ex);
                }
            });
        }

        /// <summary>
        /// A single source's own install request runs only that source, bypassing
        /// GetSnapshotsForInstall and the mode rules. A main source is snapshotted with all its
        /// children; a child is snapshotted as its parent restricted to that one child, for example
        /// parent P with children C1 and C2 clicked on C2 gives P plus [C2].
        /// </summary>
        private void InstallationSourceViewModel_InstallExecuted(object sender, EventArgs e)
        {
            IsFinishScreen = false;

            var viewModel = (InstallationSourceViewModelBase)sender;

            if (viewModel.IsMain)
            {
                lastSnapshotsToInstall = [CreateSnapshot(viewModel, source => true)];
            }
            else
            {
                lastSnapshotsToInstall = [CreateSnapshot(viewModel.ParentViewModel, source => source.InstallationSource == viewModel.InstallationSource)];
            }
            
            // The snapshot list is stored first so that a retry in SingleInstall mode and a cancel
            // can find it.
            ContinueCommandExecutedAsync(lastSnapshotsToInstall).Forget(logger);
        }

        public void SendInstallerMainLaunchAnalytic()
        {
            try
            {
                analyticsService.SendInstallerMainLaunchAnalytic();

            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        }

        /// <summary>
        /// When no run has started, it sends the selection-cancel analytic. After a run has
        /// started, it sends the cancel analytic only while actions are still queued. When a run
        /// has finished and nothing is running, nothing is sent.
        /// </summary>
        public void SendCancelAnalyticsIfNeeded(bool isAppExit)
        {
            try
            {
                bool hasRunningActions = actionQueue.HasRunningActions();
                if (!userHasStartedAtLeastOneInstallation)
                {
                    analyticsService.SendInstallerMainSelectionCancelAnalytic();
                }
                else if (hasRunningActions)
                {
                    analyticsService.SendInstallerMainCancelAnalytic(analyticsStopwatch?.ElapsedMilliseconds ?? 0, isAppExit);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        }

        /// <summary>
        /// Reports false rather than failing when there is no action queue.
        /// </summary>
        public bool HasRunningActions => actionQueue?.HasRunningActions() ?? false;

        /// <summary>
        /// Does nothing when no snapshots are kept, for example after a run that ended without
        /// error; only top-level view models whose own install or a direct child's install is in
        /// progress are cancelled.
        /// </summary>
        public void CancelRunningInstallations()
        {
            if (lastSnapshotsToInstall != null)
            {
                /* Get only the view models which are part of the last installation.
                 Without the condition below, older installations would be cancelled as well.
                 */
                var viewModels = InstallationSources
               .Where(x => lastSnapshotsToInstall.Contains(x.InstallationSource))
               .Where(x => x.IsInstallInProgress || x.Children.Any(c => c.IsInstallInProgress))
               .ToList();

                foreach (var viewModel in viewModels)
                {
                    viewModel.CancelCommand?.Execute();
                }
            }
        }

        /// <summary>
        /// Does nothing before the first run. AutoInstall and MultiInstall rerun Continue, which
        /// rebuilds snapshots from the current state. SingleInstall replays the stored snapshots,
        /// because single-source runs come from InstallExecuted rather than from the selection.
        /// </summary>
        public void RetryInstallations()
        {
            if (previousInstallMode != null)
            {
                // Restoring the mode is needed because, for example, a failed AutoInstall run
                // leaves uninstalled auto-install sources, and the finally block then switches the
                // mode to MultiInstall.
                InstallMode = previousInstallMode.Value;

                if (InstallMode == AppCenter.InstallMode.AutoInstall ||
                    InstallMode == AppCenter.InstallMode.MultiInstall)
                {
                    ContinueCommand?.Execute();
                }
                else if (InstallMode == AppCenter.InstallMode.SingleInstall)
                {
                    if (lastSnapshotsToInstall != null)
                    {
                        ContinueCommandExecutedAsync(lastSnapshotsToInstall).Forget(logger);
                    }
                }
            }
        }

        private void RetryCommandExecuted()
        {
            try
            {
                RetryInstallations();
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
                telemetry.SendException(ex);
            }
        }

        /// <summary>
        /// Opens the logs directory in Explorer; failures are logged and sent to telemetry only,
        /// with nothing shown to the user.
        /// </summary>
        private void ShowLogsCommandExecuted()
        {
            try
            {
                var settings = new GlobalSettings();
                var startInfo = new ProcessStartInfo
                {
                    Arguments = settings.ApplicationLogsDirectory,
                    FileName = "explorer.exe",
                    UseShellExecute = true
                };
                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
                telemetry.SendException(ex);
            }
        }

        /// <summary>
        /// Shell execute lets the system's default handler open the link; failures are only logged
        /// and reported.
        /// </summary>
        private void OpenOfflineInstallerLinkCommandExecuted()
        {
            try
            {
                var startInfo = new ProcessStartInfo
                {
                    FileName = offlineInstallerLink,
                    UseShellExecute = true
                };
                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
                telemetry.SendException(ex);
            }
        }

        /// <summary>
        /// Disabled during a run, and also when every view model in the tree is already installed.
        /// </summary>
        private bool ContinueCommandCanExecute()
        {
            return !InstallInProgress && GetViewModelsWithChanges(InstallationSources).Any();
        }

        private void ContinueCommandExecuted()
        {
            // Goes through InstallAsync so the snapshots are recomputed from the current mode and
            // selection each time.
            InstallAsync().Forget(logger); 
        }

        /// <summary>
        /// Runs synchronously: it checks the file association, shows the dialog only when the
        /// package is not yet the default, re-checks, and sends a before and an after analytic. The
        /// finally block launches the app whenever the product name was resolved, and blocks the
        /// caller until the launch task completes.
        /// </summary>
        internal void SetDefaultExtension()
        {
            string productName = null;

            try
            {
                logger.LogInfo("SetDefaultExtensionAsync executed");

                // Only one UserFlow case maps to a product, package and extension; any other value
                // throws before productName is set, so the finally block logs an error and
                // launches nothing.
                var (mainModuleProductName, packageId, extension) = UserFlow switch
                {
                    UserFlow.MobiPDF => ("MobiPDF", "QuareFen.MobiPdf_bvgb55c3tfatp", ".pdf"),
                    _ => throw new InvalidOperationException($"Unsupported UserFlow value {UserFlow}")
                };

                // Assigned right after the switch so that a failure in the association check or
                // the dialog still leads to the launch in the finally block.
                productName = mainModuleProductName;

                bool isPackageDefaultForExtension = DefaultAppUtil.IsPackageDefaultForExtension(packageId, extension);
                analyticsService.SendInstallerDefaultExtensionAnalytic(UserFlow, beforePrompt: true, isDefault: isPackageDefaultForExtension);
                if (isPackageDefaultForExtension)
                {
                    logger.LogInfo($"The extension {extension} is already associated to package {packageId}");
                }
                else
                {
                    logger.LogInfo($"The extension {extension} is NOT associated to package {packageId}. Showing DefaultAppExtension dialog...");
                    bool dialogSuccess = defaultAppExtensionDialogService.ShowDialog(packageId, extension);
                    if (dialogSuccess)
                    {
                        logger.LogInfo("DefaultAppExtension dialog closed without error");
                    }
                    else
                    {
                        logger.LogError("DefaultAppExtension dialog closed due to error");
                    }

                    // Re-checked whatever the dialog returned, because the dialog's result feeds
                    // only the log and says nothing about the association itself.
                    isPackageDefaultForExtension = DefaultAppUtil.IsPackageDefaultForExtension(packageId, extension);
                    analyticsService.SendInstallerDefaultExtensionAnalytic(UserFlow, beforePrompt: false, isDefault: isPackageDefaultForExtension);
                    logger.LogInfo(isPackageDefaultForExtension
                        ? $"POST DefaultAppExtensionDialog: The extension {extension} is now associated to package {packageId}"
                        : $"POST DefaultAppExtensionDialog: The extension {extension} is still not associated to package {packageId}");
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
            finally
            {
                if (string.IsNullOrEmpty(productName))
                {
                    logger.LogError("Product name was not assigned!");
                }
                else
                {
                    logger.LogInfo("Launching app...");
                    appLauncher.LaunchAsync(new AppLaunchContext(productName)).GetAwaiter().GetResult();
                }
            }
        }

        public bool InstallInProgress 
        { 
            get => installInProgress; 
            set => SetProperty(ref installInProgress, value); 
        }

        /// <summary>
        /// Raising CanExecuteChanged only on a real change avoids redundant refreshes when the
        /// recomputed mode stays the same.
        /// </summary>
        public InstallMode InstallMode 
        { 
            get => installMode; 
            private set
            {
                if (SetProperty(ref installMode, value))
                {
                    ContinueCommand.RaiseCanExecuteChanged();
                }
            }
        }


        /// <summary>
        /// FinishScreenType is derived from UserFlow, so its change notification is raised here as
        /// well.
        /// </summary>
        public UserFlow UserFlow
        {
            get => userFlow;
            set
            {
                if (SetProperty(ref userFlow, value))
                {
                    RaisePropertyChanged(nameof(FinishScreenType));
                }
            }
        }

        public bool IsFinishScreen
        {
            get => isFinishScreen;
            private set => SetProperty(ref isFinishScreen, value);
        }

        /// <summary>
        /// One flow uses the set-default-extension finish screen; every other flow, including the
        /// default value, uses the regular one.
        /// </summary>
        public FinishScreenType FinishScreenType => UserFlow switch
        {
            UserFlow.MobiPDF => FinishScreenType.SetDefaultExtension,
            _ => FinishScreenType.Regular
        };

        /// <summary>
        /// True when there is no error and every auto-install view model in the tree is installed;
        /// with no auto-install sources at all it is true, because All over an empty sequence is
        /// true.
        /// </summary>
        private bool GetIsFinishScreen()
        {
            return !HasError && EnumerateRecursive(InstallationSources)
                .Where(autoInstallationsProvider.IsAutoInstall)
                .All(x => x.IsInstalled);
        }

        /// <summary>
        /// True as soon as any view model at any depth reports installed.
        /// </summary>
        public bool HasInstalledProducts()
        {
            return EnumerateRecursive(InstallationSources)
                .Any(x => x.IsInstalled);
        }


        /// <summary>
        /// Stores the computed snapshots before running so that retry and cancel work on this run's
        /// selection.
        /// </summary>
        public Task InstallAsync()
        {
            lastSnapshotsToInstall = GetSnapshotsForInstall();
            return ContinueCommandExecutedAsync(lastSnapshotsToInstall);
        }

        /// <summary>
        /// Returns the first match in priority order, or null when no view model has that package
        /// id.
        /// </summary>
        public InstallationSourceViewModelBase GetInstallationSourceViewModel(string packageInfoId)
        {
            return EnumerateRecursive(InstallationSources)
                .Where(x => x.InstallationSource.PackageInfo.Id == packageInfoId)
                .FirstOrDefault();
        }

        /// <summary>
        /// True when at least one auto-install view model at any depth is still uninstalled; this
        /// is the rule used for MultiInstall versus SingleInstall.
        /// </summary>
        private bool GetIsMultiInstall()
        {
            return EnumerateRecursive(InstallationSources)
                .Where(autoInstallationsProvider.IsAutoInstall)
                .Any(x => !x.IsInstalled);
        }

        /// <summary>
        /// A source qualifies when it, or one of its direct children, passes the predicate and is
        /// not already installing. An installed parent with one uninstalled auto-install child that
        /// is not in progress qualifies through the child.
        /// </summary>
        private bool CanInstallSource(InstallationSourceViewModelBase viewModel, Func<InstallationSourceViewModelBase, bool> canInstall)
        {
            var hasPossibleChange = canInstall(viewModel) && !viewModel.IsInstallInProgress;
            var hasPossibleChildChange = viewModel.Children.Count > 0 && viewModel.Children.Any(c => canInstall(c) && !c.IsInstallInProgress);

            return hasPossibleChange || hasPossibleChildChange;
        }

        /// <summary>
        /// Looks up the top-level view model with the snapshot's package id and lets it perform the
        /// install or uninstall.
        /// </summary>
        private Task<InstallationResult> CreateInstallationTask(InstallationSourceSnapshot installationSourceSnapshot)
        {
            var viewModel = InstallationSources.FirstOrDefault(x => x.InstallationSource.PackageInfo.Id == installationSourceSnapshot.PackageInfo.Id);
            return viewModel.RunInstallOrUninstallAsync(installationSourceSnapshot);
        }

        private async Task ContinueCommandExecutedAsync(IReadOnlyList<InstallationSourceSnapshot> snapshotsToInstall)
        {
            // An empty or null selection returns before any state changes, so no start or finish
            // events are raised.
            if (snapshotsToInstall == null || snapshotsToInstall.Count == 0)
            {
                return;
            }

            // Package events are paused for the run, so installs performed by this run cannot
            // reset HasError until the finally block re-subscribes.
            StopListeningForPackageEvents();
            previousInstallMode = InstallMode;

            InstallInProgress = true;
            InstallationStarted?.Invoke(this, EventArgs.Empty);
            ContinueCommand.RaiseCanExecuteChanged();
            ResetHasError();

            InstallationProgressViewModel.Reset();
            InstallationProgressViewModel.ProgressState = InstallationProgressState.Queued;

            Settings.IsVisible = false;

            // Awaited before any task starts; the update runs on the thread pool and a failure
            // there is only logged, so the run continues.
            await UpdateInstallConfigurationDataEulaVersionAsync();

            // Starts empty so the finally block can evaluate errors even when something throws
            // before the results are collected.
            IReadOnlyList<InstallationResult> installationResults = new List<InstallationResult>();

            try
            {
                userHasStartedAtLeastOneInstallation = true;
                installationProgressAccumulator = installationProgressAccumulatorFactory(snapshotsToInstall);

                var installationTasks = new List<Task<InstallationResult>>();

                var (productTitles, optionalModuleTitles) = analyticsService.GetProductsAndOptionalModules(snapshotsToInstall);
                analyticsService.SendInstallerMainStartAnalytic(snapshotsToInstall, productTitles, optionalModuleTitles, InstallMode == AppCenter.InstallMode.AutoInstall);
                analyticsStopwatch = Stopwatch.StartNew();

                foreach (var snapshotSource in snapshotsToInstall)
                {
                    var installationTask = CreateInstallationTask(snapshotSource);
                    installationTasks.Add(installationTask);
                }

                if (installationTasks.Count > 0)
                {
                    StartImageLoop();
                }

                // A copy is needed because the loop removes finished tasks; the copy keeps
                // snapshot order for building the results.
                var installationTasksSnapshot = installationTasks.ToList();

                // Wait for all installation tasks (in parallel) to complete
                bool hasSuccessfullyFinishedTask = false;
                // Tasks are awaited in completion order so each failure is logged as soon as its
                // task ends.
                while (installationTasks.Count > 0)
                {
                    var firstInstallationTask = await Task.WhenAny(installationTasks);
                    installationTasks.Remove(firstInstallationTask);

                    // The task has completed, so Result does not block; if the task faulted, the
                    // exception leaves the try block, and the finally block still runs with the
                    // empty result list.
                    var result = firstInstallationTask.Result;
                    if (result.Result == InstallationResultStatus.Completed)
                    {
                        hasSuccessfullyFinishedTask = true;
                    }
                    else
                    {
                        // Log error output
                        logger.LogError($"Installation task failed for package {result.InstallationSource.PackageInfo.Id} with error {result.Error}");
                    }
                }

                // Results are in the same order as snapshotsToInstall, not in completion order.
                installationResults = installationTasksSnapshot.Select(x => x.Result).ToList();

                // Outside one specific flow, and only with the regular finish screen, a completed
                // install of one specific package id triggers the runner with a stop-autostart
                // argument.
                if (UserFlow != UserFlow.MobiDrive && FinishScreenType == FinishScreenType.Regular)
                {
                    var mobiDriveInstallationResult = installationResults.FirstOrDefault(x => x.InstallationSource.PackageInfo.Id == "QuareFen.MobiDriveSync");
                    if (mobiDriveInstallationResult?.Result == InstallationResultStatus.Completed)
                    {
                        executableRunner.LaunchAsync("mobidrive-protocol", ["stop-autostart"]).Forget(logger);
                    }
                }

                // Only the regular finish screen auto-launches here; the set-default-extension
                // screen launches through SetDefaultExtension instead.
                if (Settings.StartAppAfterInstall)
                {
                    if (FinishScreenType == FinishScreenType.Regular)
                    {
                        var appLaunchContext = GetAppLaunchContext(installationResults);
                        if (appLaunchContext != null)
                        {
                            appLauncher.LaunchAsync(appLaunchContext).Forget(logger);
                        }
                    }
                }

                // Send analytic about the status of the installations
                SendAnalytics(installationResults, analyticsStopwatch, (productTitles, optionalModuleTitles));
            }
            finally
            {
                // Order matters: errors are set before the snapshots are kept or cleared, and
                // InstallInProgress is cleared before StopImageLoop so late image and progress
                // callbacks are ignored.
                SetErrorIfNeeded(installationResults);

                // After a failed run the snapshots stay in place so Retry and Cancel still target
                // that run.
                if (!HasError)
                {
                    lastSnapshotsToInstall = null;
                }

                InstallInProgress = false;
                ContinueCommand.RaiseCanExecuteChanged();
                StopImageLoop();
                InstallationProgressViewModel.Reset();

                // The mode is recomputed from what is now installed, which is why
                // previousInstallMode was captured at the start.
                bool isMultiInstall = GetIsMultiInstall();
                InstallMode = isMultiInstall ? AppCenter.InstallMode.MultiInstall : AppCenter.InstallMode.SingleInstall;

                IsFinishScreen = GetIsFinishScreen();
                InstallationFinished?.Invoke(this, EventArgs.Empty);

                // Re-subscribes the package handlers removed at the start, so each add is paired
                // with the earlier remove.
                StartListeningForPackageEvents();
            }
        }

        /// <summary>
        /// Only ever sets the error, never clears it; clearing happens in ResetHasError at run
        /// start and on package events. The error type is the first non-Unknown one from the
        /// provider, for example [Unknown, NoSpace, Network] gives NoSpace, and all Unknown gives
        /// Unknown.
        /// </summary>
        private void SetErrorIfNeeded(IReadOnlyList<InstallationResult> installationResults)
        {
            if (installationResults.Any(x => x.Result == InstallationResultStatus.Error))
            {
                var errorType = InstallationErrorType.Unknown;
                var installationErrorTypes = installationErrorTypeProvider.GetErrorTypes(installationResults);
                foreach (var type in installationErrorTypes)
                {
                    if (type != InstallationErrorType.Unknown)
                    {
                        errorType = type;
                        break;
                    }
                }

                ErrorType = errorType;
                HasError = true;
            }
        }

        /// <summary>
        /// Product titles are narrowed to those whose configuration name matches a completed
        /// result. Optional module titles are dropped unless one specific product title remains.
        /// Each failed result then sends its own error analytic, using HResult 0 when no exception
        /// is attached.
        /// </summary>
        private void SendAnalytics(
            IEnumerable<InstallationResult> installationResults,
            Stopwatch analyticsStopwatch,
            (IReadOnlyList<string> productTitles, IReadOnlyList<string> optionalModuleTitles) productsAndOptionalModules)
        {
            var completedInstallationResults = installationResults.Where(x => x.Result == InstallationResultStatus.Completed);
            var productTitles = productsAndOptionalModules.productTitles.ToList();
            var completedInstallationProducts = completedInstallationResults.Select(x => x.InstallationSource.InstallConfigurationDataName).ToList();
            productTitles.RemoveAll(x => !completedInstallationProducts.Contains(x));
            var optionalModuleTitles = productsAndOptionalModules.optionalModuleTitles.ToList();

            if (!productTitles.Contains("mobioffice"))
            {
                optionalModuleTitles.Clear();
            }

            analyticsService.SendInstallerMainSuccessAnalytic(
                completedInstallationResults.Select(x => x.InstallationSource).ToList(),
                productTitles,
                optionalModuleTitles,
                analyticsStopwatch.ElapsedMilliseconds);

            var errorInstallationResults = installationResults.Where(x => x.Result == InstallationResultStatus.Error).ToList();

            foreach (var errorInstallationResult in errorInstallationResults)
            {
                analyticsService.SendInstallerMainErrorAnalytic(
                    analyticsStopwatch.ElapsedMilliseconds,
                    errorInstallationResult?.Error?.HResult ?? 0,
                    errorInstallationResult?.Error?.Message);
            }
        }

        /// <summary>
        /// Searches the whole tree, children included, and returns null when nothing matches.
        /// </summary>
        private InstallationSourceViewModelBase GetViewModel(InstallationSource installationSource)
        {
            return EnumerateRecursive(InstallationSources)
                .Where(x => x.InstallationSource == installationSource)
                .FirstOrDefault();
        }

        /// <summary>
        /// Prefers the first completed result whose view model is prioritized and otherwise takes
        /// the first completed result; it returns null when none completed or when the lookup
        /// throws, and the exception is logged and reported.
        /// </summary>
        private AppLaunchContext GetAppLaunchContext(IEnumerable<InstallationResult> installationResults)
        {
            AppLaunchContext appLaunchContext = null;
            try
            {
                var installationResult = installationResults.FirstOrDefault(x => GetViewModel(x.InstallationSource).IsPrioritized && x.Result == InstallationResultStatus.Completed);
                if (installationResult == null)
                {
                    installationResult = installationResults.FirstOrDefault(x => x.Result == InstallationResultStatus.Completed);
                }

                if (installationResult != null)
                {
                    appLaunchContext = new AppLaunchContext(installationResult.InstallationSource.Name);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
                telemetry.SendException(ex);
            }

            return appLaunchContext;
        }

        /// <summary>
        /// Only IsInstalled changes matter here; they refresh Continue, the mode, the finish screen
        /// and the visible optional entries together.
        /// </summary>
        private void InstallationSourceViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(InstallationSourceViewModelBase.IsInstalled))
            {
                ContinueCommand.RaiseCanExecuteChanged();
                bool isMultiInstall = GetIsMultiInstall();
                InstallMode = isMultiInstall ? AppCenter.InstallMode.MultiInstall : AppCenter.InstallMode.SingleInstall;
                IsFinishScreen = GetIsFinishScreen();
                SynchronizeAdditionalInstallationSourcesCollection();
            }
        }

        /// <summary>
        /// A change means any view model at any depth that is not installed.
        /// </summary>
        private IEnumerable<InstallationSourceViewModelBase> GetViewModelsWithChanges(ObservableCollection<InstallationSourceViewModelBase> installationSources)
        {
            return EnumerateRecursive(installationSources).Where(x => !x.IsInstalled);
        }

        private void ResetHasError()
        {
            HasError = false;
        }

        /// <summary>
        /// The installed package is matched by family name anywhere in the tree, and HasError is
        /// cleared on the dispatcher only when the manager reports an installed version for it.
        /// </summary>
        private void PackageWatcher_PackageInstalled(object sender, InstallPackageStateEventArgs e)
        {
            var packageInfo = EnumerateRecursive(InstallationSources)
                .Select(x => x.InstallationSource.PackageInfo)
                .Where(x => x.FamilyName == e.Package.Id.FamilyName)
                .FirstOrDefault();

            if (packageInfo != null)
            {
                var version = installationsManager.GetInstalledPackageVersion(packageInfo);
                if (version != null)
                {
                    dispatcher.InvokeAsync(ResetHasError);
                }
            }
        }

        private void PackageWatcher_PackageUninstalled(object sender, InstallPackageStateEventArgs e)
        {
            // Any uninstall clears the error, with no match against this installer's packages.
            dispatcher.InvokeAsync(ResetHasError);
        }

        /// <summary>
        /// Every mode picks auto-install sources that are not installed; single mode has none left,
        /// so only its selected optional entries run. Every selected optional entry is added with
        /// its children that are not installed.
        /// </summary>
        private IReadOnlyList<InstallationSourceSnapshot> GetSnapshotsForInstall()
        {
            Func<InstallationSourceViewModelBase, bool> canInstall = null;
            switch (InstallMode)
            {
                case AppCenter.InstallMode.MultiInstall:
                    canInstall = source => !source.IsInstalled && autoInstallationsProvider.IsAutoInstall(source);                 
                    break;
                case AppCenter.InstallMode.AutoInstall:
                case AppCenter.InstallMode.SingleInstall:
                    canInstall = source => !source.IsInstalled && autoInstallationsProvider.IsAutoInstall(source);
                    break;
            }

            // Main sources that qualify, through themselves or a direct child, are snapshotted
            // with only the children that pass the same predicate.
            var mainInstallationSourceSnapshots = EnumerateRecursive(InstallationSources)
                .Where(x => x.IsMain && CanInstallSource(x, canInstall))
                .Select(x => CreateSnapshot(x, canInstall))
                .ToList();

            // Selected optional entries ignore the mode predicate and take every uninstalled
            // direct child.
            var additionalInstallationSourceSnapshots = AdditionalInstallationSources
                .Where(x => x.IsSelected)
                .Select(x => CreateSnapshot(x.InstallationSourceViewModel, child => !child.IsInstalled))
                .ToList();

            var snapshotsForInstall = new List<InstallationSourceSnapshot>();
            snapshotsForInstall.AddRange(mainInstallationSourceSnapshots);
            snapshotsForInstall.AddRange(additionalInstallationSourceSnapshots);

            return snapshotsForInstall;
        }

        /// <summary>
        /// Only direct children are filtered into the snapshot; grandchildren are not carried.
        /// </summary>
        private InstallationSourceSnapshot CreateSnapshot(InstallationSourceViewModelBase viewModel, Func<InstallationSourceViewModelBase, bool> canInstallChild)
        {
            return new InstallationSourceSnapshot(
                viewModel.InstallationSource,
                viewModel.Children.Where(x => canInstallChild(x)).Select(x => x.InstallationSource).ToList());
        }

        /// <summary>
        /// Ignored when no run is in progress. Otherwise it raises the per-source event when the
        /// view model is found, and it feeds the accumulator even when it is not, so the overall
        /// progress bar still moves.
        /// </summary>
        private void InstallationsManager_InstallationSourceProgressChanged(object sender, InstallationProgressChangedEventArgs e)
        {
            dispatcher.InvokeAsync(() =>
            {
                try
                {
                    if (InstallInProgress)
                    {
                        var viewModel = GetViewModel(e.InstallationSourceSnapshot);
                        if (viewModel != null)
                        {
                            InstallationSourceProgressChanged?.Invoke(this, new InstallationSourceProgressChangedEventArgs(viewModel.InstallationSource, e.Percentage, e.InstallationProgressState));
                        }

                        var (elapsedSeconds, installationProgressState) = installationProgressAccumulator.GetProgressInfo(e.Package, e.Percentage, e.InstallationProgressState);
                        InstallationProgressViewModel.Update(elapsedSeconds, installationProgressState);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogError(nameof(InstallationsManager_InstallationSourceProgressChanged), ex);
                }
            });
        }

        /// <summary>
        /// Hands the final status to the matching view model on the dispatcher, whether or not a
        /// run is in progress; an unmatched snapshot is ignored.
        /// </summary>
        private void InstallationsManager_InstallationCompleted(object sender, InstallationCompletedEventArgs e)
        {
            dispatcher.InvokeAsync(() =>
            {
                try
                {
                    var viewModel = GetViewModel(e.InstallationSourceSnapshot);
                    if (viewModel != null)
                    {
                        viewModel.UpdateOnInstallationCompleted(e.InstallationSourceSnapshot, e.PackageInstallationResult.InstallationStatus);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogError(nameof(InstallationsManager_InstallationCompleted), ex);
                }
            });
        }

        /// <summary>
        /// Removes entries that can no longer install, walking backwards so the indexes stay valid,
        /// then inserts the missing ones so the order matches the full list. With desired [A,B,C]
        /// and shown [A,C]: A matches at 0, B is inserted at 1, and C matches at 2.
        /// </summary>
        private void SynchronizeAdditionalInstallationSourcesCollection()
        {
            var installationSourcesToInstall = allAdditionalInstallationSources.Where(x => x.CanInstall).ToList();

            for (int i = AdditionalInstallationSources.Count - 1; i >= 0; i--)
            {
                if (!installationSourcesToInstall.Contains(AdditionalInstallationSources[i]))
                {
                    AdditionalInstallationSources.RemoveAt(i);
                }
            }

            int sortedIndex = 0;
            for (int i = 0; i < installationSourcesToInstall.Count; i++)
            {
                if (sortedIndex < AdditionalInstallationSources.Count)
                {
                    if (installationSourcesToInstall[i] == AdditionalInstallationSources[sortedIndex])
                    {
                        sortedIndex++;
                        continue;
                    }
                }

                AdditionalInstallationSources.Insert(sortedIndex, installationSourcesToInstall[i]);
                sortedIndex++;
            }
        }

        /// <summary>
        /// Adding again without a prior removal would attach the handler twice, so this is called
        /// only after StopListeningForPackageEvents.
        /// </summary>
        private void StartListeningForPackageEvents()
        {
            packageWatcher.PackageInstalled += PackageWatcher_PackageInstalled;
            packageWatcher.PackageUninstalled += PackageWatcher_PackageUninstalled;
        }

        /// <summary>
        /// Removing a handler that is not attached has no effect in C# events.
        /// </summary>
        private void StopListeningForPackageEvents()
        {
            packageWatcher.PackageInstalled -= PackageWatcher_PackageInstalled;
            packageWatcher.PackageUninstalled -= PackageWatcher_PackageUninstalled;
        }

        /// <summary>
        /// Runs the synchronous updater on the thread pool so the UI thread is not blocked;
        /// failures are only logged.
        /// </summary>
        private async Task UpdateInstallConfigurationDataEulaVersionAsync()
        {
            await Task.Run(() =>
            {
                try
                {
                    installConfigurationDataUpdater.Update(installConfigurationData =>
                    {
                        installConfigurationData.EulaVersion = CurrentEulaVersion;
                    });
                }
                catch (Exception ex)
                {
                    logger.LogError(ex);
                }
            });
        }

        /// <summary>
        /// Lazy depth-first pre-order traversal: each level is stably sorted with prioritized
        /// sources first, a parent is yielded before its children, and null children count as a
        /// leaf. For A and a prioritized B with child C, the order is B, C, A.
        /// </summary>
        internal static IEnumerable<T> EnumerateRecursive<T>(IEnumerable<T> sources) where T : IInstallationSourceInfo
        {
            foreach (var source in sources.OrderByDescending(x => x.IsPrioritized))
            {
                if (source.Children?.Any() == true)
                {
                    yield return source;

                    foreach (var viewModel in EnumerateRecursive(source.Children.Cast<T>()))
                    {
                        yield return viewModel;
                    }
                }
                else
                {
                    yield return source;
                }
            }
        }

        /// <summary>
        /// The tree roots bound to the UI; Initialize adds to this instance instead of replacing
        /// it.
        /// </summary>
        private ObservableCollection<InstallationSourceViewModelBase> installationSources = [];

        private ObservableCollection<AdditionalInstallationSourceViewModel> additionalInstallationSources = [];

        /// <summary>
        /// Every optional wrapper created at start-up, including hidden ones; this is the ordering
        /// reference for the visible collection.
        /// </summary>
        private ObservableCollection<AdditionalInstallationSourceViewModel> allAdditionalInstallationSources = [];

        private ImageSource currentImageSource;

        private bool hasError;

        private InstallationErrorType errorType;

        private bool installInProgress;

        private InstallMode installMode;

        private UserFlow userFlow;

        private bool isFinishScreen;
    }
}
