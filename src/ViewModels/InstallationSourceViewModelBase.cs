/*
 * Presents an installation source as a bindable node in a tree of view models, tracking whether
 * its package is installed and exposing install, open, cancel and install-or-open commands. The
 * constructor subscribes to package watcher events, reads the initial installed state and builds
 * one child view model per source child through the factory, listening for their IsInstalled
 * changes. RunInstallOrUninstallAsync pauses package-event listening for the whole subtree, marks
 * either this node or a chosen subset of children as in progress, awaits the installations
 * manager, then resets UI state, starts service hosts and resumes listening. Package watcher
 * events refresh installed state through the dispatcher, and IsInstallInProgress changes notify
 * the parent so it can recompute ChildInstallInProgress. InstallCommand does not install by
 * itself; it only raises InstallExecuted.
 */
using QuareFen.AppCenter.Installations;
using QuareFen.AppCenter.ProcessManagement;
using QuareFen.Core.Contracts.Interfaces;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.AppCenter.Analytics;
using QuareFen.Windows.Packages;

namespace QuareFen.AppCenter.ViewModels
{
    public abstract class InstallationSourceViewModelBase : BindableBase, IInstallationSourceInfo
    {
        private readonly ILogger logger;
        /// <summary>
        /// Null for a root node; IsMain, IsOptional and ParentInfo are all derived from whether
        /// this is set.
        /// </summary>
        private readonly InstallationSourceViewModelBase parent;
        /// <summary>
        /// Builds each child view model from a child source and this node as its parent, so the
        /// tree is built recursively from the constructor.
        /// </summary>
        private readonly Func<InstallationSource, InstallationSourceViewModelBase, InstallationSourceViewModelBase> installationSourceViewModelFactory;
        private readonly IInstallationsManager installationsManager;
        private readonly IDispatcher dispatcher;
        private readonly IExecutableRunner executableRunner;
        private readonly IAnalyticsService analyticsService;
        private readonly IPackageWatcher packageWatcher;
        private readonly IProtocolNamesProvider protocolNamesProvider;
        /// <summary>
        /// Replaced at the start of each RunInstallOrUninstallAsync call and disposed in its
        /// finally block; CancelCommandExecuted cancels whichever instance is current.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        private bool canCancel;
        private bool isInstalled;
        private bool isInstallInProgress;

        public InstallationSourceViewModelBase(ILogger logger,
            InstallationSource installationSource,
            InstallationSourceViewModelBase parent,
            Func<InstallationSource, InstallationSourceViewModelBase, InstallationSourceViewModelBase> installationSourceViewModelFactory,
            IInstallationsManager installationsManager,
            IDispatcher dispatcher,
            IExecutableRunner executableRunner,
            IPrioritizedInstallationsProvider prioritizedInstallationsProvider,
            IAnalyticsService analyticsService,
            IPackageWatcher packageWatcher,
            IProtocolNamesProvider protocolNamesProvider)
        {
            this.logger = logger;
            this.parent = parent;
            this.installationSourceViewModelFactory = installationSourceViewModelFactory;
            this.installationsManager = installationsManager;
            this.dispatcher = dispatcher;
            this.executableRunner = executableRunner;
            this.analyticsService = analyticsService;
            this.packageWatcher = packageWatcher;
            this.protocolNamesProvider = protocolNamesProvider;

            // These subscriptions are removed and re-added by StopListeningForPackageEvents and
            // StartListeningForPackageEvents, which stay balanced only because each run calls them
            // as a pair.
            packageWatcher.PackageInstalled += PackageWatcher_PackageInstalled;
            packageWatcher.PackageUninstalled += PackageWatcher_PackageUninstalled;

            InstallationSource = installationSource;
            // Evaluated once with this partly built instance, before Children are populated and
            // before the commands exist.
            IsPrioritized = prioritizedInstallationsProvider.IsPrioritized(this);

            // get initial installed state
            IsInstalled = installationsManager.GetInstalledPackageVersion(InstallationSource.PackageInfo) != null;

            // initialize child installation sources
            foreach (var installationSourceInfo in installationSource.Children)
            {
                // Each child receives this node as its parent, so the child's IsInstallInProgress
                // setter can notify this node of ChildInstallInProgress changes.
                var childViewModel = installationSourceViewModelFactory(installationSourceInfo, this);
                // Lets this node recompute HasInstalledChildren and CanInstall when a child's
                // IsInstalled changes.
                childViewModel.PropertyChanged += Child_PropertyChanged;
                Children.Add(childViewModel);
            }

            OpenCommand = new DelegateCommand<string>(OpenCommandExecuted, OpenCommandCanExecute);
            CancelCommand = new DelegateCommand(CancelCommandExecuted, CancelCommandCanExecute);
            InstallCommand = new DelegateCommand(InstallCommandExecuted, InstallCommandCanExecute);
            InstallOrOpenCommand = new DelegateCommand<string>(InstallOrOpenCommandExecuted);

            if (parent != null)
            {
                parent.PropertyChanged += Parent_PropertyChanged;
            }
        }

        public DelegateCommand<string> OpenCommand { get; }

        public DelegateCommand CancelCommand { get; }

        public DelegateCommand InstallCommand { get; }
        public DelegateCommand<string> InstallOrOpenCommand { get; }

        /// <summary>
        /// Raised by InstallCommand instead of starting an install here.
        /// </summary>
        public event EventHandler InstallExecuted;

        public bool CanOpen
        {
            get
            {
                // CanOpen is simply IsInstalled; progress is checked separately in
                // OpenCommandCanExecute.
                if (!IsInstalled) return false;

                return true;
            }
        }

        private bool OpenCommandCanExecute(string productName)
        {
            return CanOpen && !IsInstallInProgress;
        }

        private void OpenCommandExecuted(string productName)
        {
            // The async launch is not awaited here; the command returns at once and the logger is
            // handed to Forget along with the task.
            OpenCommandExecutedAsync(productName).Forget(logger);
        }

        private async Task OpenCommandExecutedAsync(string productName)
        {
            IReadOnlyList<string> protocolNames = protocolNamesProvider.GetProtocolNames(productName);
            if (protocolNames.Count > 0)
            {
                // Only the first protocol name is launched; with no names nothing happens, and
                // analytics are sent only when the launch reports success.
                var isLaunched = await executableRunner.LaunchAsync(protocolNames.First());
                if (isLaunched)
                {
                    analyticsService.SendInstallerAppLaunchAnalytic(productName, false);
                }
            }
        }

        /// <summary>
        /// Besides setting progress, this sets CanCancel so the cancel command becomes executable
        /// for the duration of the run.
        /// </summary>
        private void OnBeforeInstallStart()
        {
            IsInstallInProgress = true;

            RaisePropertyChanged(nameof(CanInstall));
            InstallCommand?.RaiseCanExecuteChanged();

            RaisePropertyChanged(nameof(CanOpen));
            OpenCommand?.RaiseCanExecuteChanged();

            CanCancel = true;
        }

        /// <summary>
        /// Clears progress and disables cancel; the status argument is accepted but not used in the
        /// body.
        /// </summary>
        private void OnAfterInstallFinish(InstallationResultStatus installationResultStatus)
        {
            IsInstallInProgress = false;

            RaisePropertyChanged(nameof(CanInstall));
            InstallCommand?.RaiseCanExecuteChanged();

            RaisePropertyChanged(nameof(CanOpen));
            OpenCommand?.RaiseCanExecuteChanged();

            CanCancel = false;
        }

        public async Task<InstallationResult> RunInstallOrUninstallAsync(InstallationSourceSnapshot installationSourceSnapshot)
        {
            InstallationResult result = null;

            // Empty means this node itself shows progress; otherwise only the selected children do
            // (see GetChildModelsToRun).
            IReadOnlyList<InstallationSourceViewModelBase> childViewModelsToRun = GetChildModelsToRun(installationSourceSnapshot);

            try
            {
                // stop listening for package events
                StopListeningForPackageEvents();

                // With children A, B and C and a snapshot holding A and C, only A and C are marked
                // in progress, and this node is not.
                if (childViewModelsToRun.Count == 0)
                {
                    // update UI before start
                    OnBeforeInstallStart();
                }
                else
                {
                    foreach (var childViewModel in childViewModelsToRun)
                    {
                        childViewModel.OnBeforeInstallStart();
                    }
                }

                // create CancellationTokenSource for each install operation
                cancellationTokenSource = new CancellationTokenSource();

                // run install
                result = await installationsManager.Install(installationSourceSnapshot, cancellationTokenSource.Token);
            }
            catch (Exception ex)
            {
                // The exception is logged and turned into an Error result rather than rethrown, so
                // the finally block and the caller still get a status.
                logger.LogError($"{nameof(InstallationSourceViewModelBase)}: Installation failed with error {ex}");
                result = new InstallationResult(
                    installationSourceSnapshot,
                    InstallationOperation.Install,
                    InstallationResultStatus.Error,
                    ex);
            }
            finally
            {
                // dispose CancellationTokenSource
                cancellationTokenSource?.Dispose();

                // update UI after finish
                if (childViewModelsToRun.Count == 0)
                {
                    // The same status is applied to whichever nodes were marked at the start, so
                    // start and finish always touch the same set.
                    OnAfterInstallFinish(result.Result);

                    // start service hosts, if needed
                    await StartServiceHostIfNeededAsync(result.Result);
                }
                else
                {
                    // Children are finished one after another; each child's service host start is
                    // awaited before the next child is updated.
                    foreach (var childViewModel in childViewModelsToRun)
                    {
                        childViewModel.OnAfterInstallFinish(result.Result);

                        // start service hosts of children, if needed
                        await childViewModel.StartServiceHostIfNeededAsync(result.Result);
                    }
                }

                // resume listening for package events                
                StartListeningForPackageEvents();
            }

            return result;
        }

        /// <summary>
        /// Recurses through the whole subtree; each call adds one more subscription, so it must
        /// follow a matching StopListeningForPackageEvents.
        /// </summary>
        private void StartListeningForPackageEvents()
        {
            // start listening for package events
            packageWatcher.PackageInstalled += PackageWatcher_PackageInstalled;
            packageWatcher.PackageUninstalled += PackageWatcher_PackageUninstalled;

            foreach (var child in Children)
            {
                child.StartListeningForPackageEvents();
            }
        }

        /// <summary>
        /// Removing these handlers during a run keeps watcher events from refreshing installed
        /// state while the installations manager is still working.
        /// </summary>
        private void StopListeningForPackageEvents()
        {
            // stop listening for package events
            packageWatcher.PackageInstalled -= PackageWatcher_PackageInstalled;
            packageWatcher.PackageUninstalled -= PackageWatcher_PackageUninstalled;

            foreach (var child in Children)
            {
                child.StopListeningForPackageEvents();
            }
        }

        /// <summary>
        /// Returns an empty list when there are no children or when the snapshot contains every
        /// child; otherwise returns just the children whose sources appear in the snapshot. A
        /// snapshot with no children also yields an empty list.
        /// </summary>
        private IReadOnlyList<InstallationSourceViewModelBase> GetChildModelsToRun(InstallationSourceSnapshot installationSourceSnapshot)
        {
            var childViewModelsToRun = new List<InstallationSourceViewModelBase>();
            // Membership is tested with Contains on the snapshot's child sources, so it relies on
            // how InstallationSource compares for equality.
            if (this.Children.Count > 0 && !this.Children.All(c => installationSourceSnapshot.Children.Contains(c.InstallationSource)))
            {
                childViewModelsToRun = this.Children.Where(c => installationSourceSnapshot.Children.Contains(c.InstallationSource)).ToList();
            }

            return childViewModelsToRun;
        }

        public bool CanCancel
        {
            get => canCancel;
            set
            {
                // SetProperty returns true only when the value actually changed, so the command is
                // re-evaluated only on a real transition.
                if (SetProperty(ref canCancel, value))
                {
                    CancelCommand?.RaiseCanExecuteChanged();
                }
            }
        }

        private bool CancelCommandCanExecute()
        {
            return CanCancel;
        }

        private void CancelCommandExecuted()
        {
            // Any exception from cancelling is logged instead of propagating out of the command.
            try
            {
                // cancel operation
                cancellationTokenSource?.Cancel();

                // update UI
                CanCancel = false;
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        }

        public bool CanInstall
        {
            get
            {
                // CanInstall is the inverse of IsInstalled; progress is checked separately in
                // InstallCommandCanExecute.
                if (IsInstalled) return false;

                return true;
            }
        }

        private bool InstallCommandCanExecute()
        {
            return CanInstall && !IsInstallInProgress;
        }

        private void InstallCommandExecuted()
        {
            InstallExecuted?.Invoke(this, EventArgs.Empty);
        }

        private void InstallOrOpenCommandExecuted(string productName)
        {
            // Install takes precedence: when not installed and idle it installs, when installed
            // and idle it opens, and during a run neither command can execute, so nothing happens.
            if (InstallCommand.CanExecute())
            {
                InstallCommand.Execute();
            }
            else
            {
                if (OpenCommand.CanExecute(productName))
                {
                    OpenCommand.Execute(productName);
                }
            }
        }

        /// <summary>
        /// Acts only after a Completed run for Bundle or Package sources; the launch itself happens
        /// only when this node is installed, but children are always visited afterward.
        /// </summary>
        private async Task StartServiceHostIfNeededAsync(InstallationResultStatus status)
        {
            //Start service host after install only if it's a package or a bundle
            if (status == InstallationResultStatus.Completed &&
                (InstallationSource.PackageInfo.PackageType == PackageType.Bundle ||
                 InstallationSource.PackageInfo.PackageType == PackageType.Package))
            {
                if (IsInstalled)
                {
                    try
                    {
                        // Without a wait handle name the host is launched and the method moves on
                        // without waiting for it to start.
                        if (!string.IsNullOrEmpty(InstallationSource.ServiceHostInitializedEventWaitHandleName))
                        {
                            // Opening the named manual-reset event before launching means a signal
                            // set by the launched process during startup stays set until WaitOne
                            // checks it.
                            using var eventWaitHandle = new EventWaitHandle(false,
                                EventResetMode.ManualReset,
                                InstallationSource.ServiceHostInitializedEventWaitHandleName);

                            await executableRunner.LaunchAsync(InstallationSource.ServiceHostProtocolName);

                            // Blocks the current thread for up to 1000 ms; the wait result is
                            // ignored, so a host that never signals only delays the method by one
                            // second.
                            eventWaitHandle.WaitOne(1000);
                        }
                        else
                        {
                            await executableRunner.LaunchAsync(InstallationSource.ServiceHostProtocolName);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures to start the host are logged and do not change the installation
                        // result.
                        logger.LogError(ex);
                    }
                }

                foreach (var childViewModel in Children)
                {
                    // Recurses with the same status, so every descendant of a Bundle or Package
                    // node is checked after a completed run.
                    await childViewModel.StartServiceHostIfNeededAsync(status);
                }
            }
        }

        public abstract void UpdateOnInstallationCompleted(InstallationSourceSnapshot installationSourceSnapshot, InstallationResultStatus status);

        public InstallationSource InstallationSource { get; }

        public bool IsInstalled
        {
            get => isInstalled;
            private set => SetProperty(ref isInstalled, value);
        }

        public ObservableCollection<InstallationSourceViewModelBase> Children { get; } = new ObservableCollection<InstallationSourceViewModelBase>();

        public bool HasInstalledChildren
        {
            // False for a node with no children; otherwise true when at least one direct child
            // reports IsInstalled.
            get => Children.Count > 0 ? Children.Any(x => x.IsInstalled) : false;
        }

        public bool IsPrioritized { get; }

        private bool isExpanded = true;
        public bool IsExpanded
        {
            get => isExpanded;
            set => SetProperty(ref isExpanded, value);
        }

        /// <summary>
        /// A node counts as main exactly when it has no parent; IsOptional is always its opposite.
        /// </summary>
        public bool IsMain => parent == null;

        public bool IsOptional => parent != null;

        /// <summary>
        /// Installed state comes from asking the installations manager for a version, and a null
        /// version means not installed; the notifications then refresh both buttons.
        /// </summary>
        private void UpdateInstallationSourceVersion()
        {
            // update installed state
            IsInstalled = installationsManager.GetInstalledPackageVersion(InstallationSource.PackageInfo) != null;

            // update install UI state
            RaisePropertyChanged(nameof(CanInstall));
            InstallCommand?.RaiseCanExecuteChanged();

            // update open UI state
            RaisePropertyChanged(nameof(CanOpen));
            OpenCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Completed, Cancelled and Error all re-query the installed state; a Completed status with
        /// an operation other than Install or Uninstall throws, and any other status is ignored.
        /// </summary>
        public void UpdateOnSourceOperationFinished(InstallationOperation operation, InstallationResultStatus status)
        {
            if (status == InstallationResultStatus.Completed)
            {
                if (operation == InstallationOperation.Install)
                {
                    UpdateInstallationSourceVersion();
                }
                else if (operation == InstallationOperation.Uninstall)
                {
                    UpdateInstallationSourceVersion();
                }
                else
                {
                    throw new NotImplementedException();
                }
            }
            else if (status == InstallationResultStatus.Cancelled)
            {
                UpdateInstallationSourceVersion();
            }
            else if (status == InstallationResultStatus.Error)
            {
                UpdateInstallationSourceVersion();
            }
        }

        public IInstallationSourceInfo ParentInfo => parent;

        public InstallationSourceViewModelBase ParentViewModel => parent;

        /// <summary>
        /// Builds a new list on every access, so callers get a copy that does not track later
        /// changes to Children.
        /// </summary>
        IReadOnlyList<IInstallationSourceInfo> IInstallationSourceInfo.Children => Children.Cast<IInstallationSourceInfo>().ToList();

        public bool ChildInstallInProgress => Children.Any(x => x.IsInstallInProgress);

        private void PackageWatcher_PackageUninstalled(object sender, InstallPackageStateEventArgs e)
        {
            // Events are matched to this node only by package family name.
            if (InstallationSource.PackageInfo.FamilyName == e.Package.Id.FamilyName)
            {
                // The refresh is run through the dispatcher and not awaited here, so exceptions
                // inside it are caught and logged within the delegate.
                dispatcher.InvokeAsync(() =>
                {
                    try
                    {
                        UpdateInstallationSourceVersion();
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(nameof(PackageWatcher_PackageUninstalled), ex);
                    }
                });
            }
        }

        private void PackageWatcher_PackageInstalled(object sender, InstallPackageStateEventArgs e)
        {
            // Same family-name match and dispatched refresh as the uninstall handler.
            if (InstallationSource.PackageInfo.FamilyName == e.Package.Id.FamilyName)
            {
                dispatcher.InvokeAsync(() =>
                {
                    try
                    {
                        UpdateInstallationSourceVersion();
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(nameof(PackageWatcher_PackageInstalled), ex);
                    }
                });
            }
        }

        public bool IsInstallInProgress
        {
            get => isInstallInProgress;
            set
            {
                // Notifications and command refreshes happen only when the value actually changes.
                if (SetProperty(ref isInstallInProgress, value))
                {
                    // notify parent
                    parent?.RaisePropertyChanged(nameof(ChildInstallInProgress));

                    // update Install button UI state
                    RaisePropertyChanged(nameof(CanInstall));
                    InstallCommand?.RaiseCanExecuteChanged();

                    // update Open button UI state
                    RaisePropertyChanged(nameof(CanOpen));
                    OpenCommand?.RaiseCanExecuteChanged();
                }
            }
        }

        private void Parent_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Only IsInstalled changes matter; they can flip HasInstalledChildren, so that
        /// notification and the install button state are refreshed.
        /// </summary>
        private void Child_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IsInstalled))
            {
                RaisePropertyChanged(nameof(HasInstalledChildren));

                // update Install button UI state
                RaisePropertyChanged(nameof(CanInstall));
                InstallCommand?.RaiseCanExecuteChanged();
            }
        }
    }
}
