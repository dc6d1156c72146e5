/*
 * Builds and caches the application's object graph for the Pure.DI-based Composition. Each private
 * Root property lazily creates one shared instance of a service, along with any of its
 * dependencies that are still missing, and stores every instance in fields on the root
 * composition. Creation uses double-checked locking on a lock object that scoped compositions
 * share with their root, so two callers racing on a getter do not both build its singleton.
 * Dependencies are filled either by inline null checks or by Ensure helper calls, and instances
 * that need disposal are appended to a shared disposables array in the order they are created. The
 * public Resolve overloads map a requested type, optionally with a tag, to a resolver: the generic
 * ones through a per-type static cache, the Type ones through a hashed bucket table.
 */
#pragma warning disable
using System;
using System.Runtime.CompilerServices;
using Pure.DI;

namespace QuareFen.AppCenter.DIConfig
{
    internal partial class Composition: IDisposable
    {
        /// <summary>
        /// Root constructor: the composition is its own root, so every getter below reads and
        /// writes singleton fields on this same instance.
        /// </summary>
        [Ordinal(256)]
        public Composition()
        {   
            // Pointing the root at itself lets the getters always go through _rootM05D04di,
            // whether they run on the root or on a scope created from it.
            _rootM05D04di = this;
            // Every scope reuses this lock object, so singleton creation anywhere in the tree is
            // serialized on it.
            _lockM05D04di = new object();
            // The disposables array holds 7 slots and is shared with every scope;
            // _disposeIndexM05D04di on the root marks the next free slot.
            _disposablesM05D04di = new object[7];
        }
    
        /// <summary>
        /// Scope constructor: a null parent throws ArgumentNullException before any field is set.
        /// Otherwise the scope takes over the parent's root, lock and disposables array.
        /// </summary>
        internal Composition(Composition parentScope)
        {
            // Taking the parent's root rather than the parent itself means a scope of a scope
            // still points at the outermost composition, so singletons are shared across the whole
            // tree.
            _rootM05D04di = (parentScope ?? throw new ArgumentNullException(nameof(parentScope)))._rootM05D04di;
            // The lock is read from the root and not from the parent, so every scope ends up on
            // the one lock the root created.
            _lockM05D04di = _rootM05D04di._lockM05D04di;
            // The parent's array is, by the same chain, the root's array, so instances created
            // through a scope are recorded where the root can dispose them.
            _disposablesM05D04di = parentScope._disposablesM05D04di;
        }
    
        /// <summary>
        /// Lazily builds the single Bootstrapper. It is first read without the lock, and checked
        /// again under the lock, so that a thread arriving while another is building the instance
        /// does not build a second one.
        /// </summary>
        private Bootstrapper RootM05D04di10
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                if (_rootM05D04di._singletonBootstrapperM05D04di35 == null)
                {
                    lock (_lockM05D04di)
                    {
                        if (_rootM05D04di._singletonBootstrapperM05D04di35 == null)
                        {
                            // These delegates are bound to this composition's Get methods rather
                            // than to finished instances, so the logger and telemetry are only
                            // resolved when the Bootstrapper invokes them.
                            Func<QuareFen.Core.Contracts.Interfaces.ILogger> loggerFactory = GetLogger;
                            Func<QuareFen.Telemetry.ITelemetry> telemetryFactory = GetTelemetry;
                            // The ActionQueue is built here only if no other getter has built it
                            // yet. Registering it in the disposables array right after creation
                            // keeps the array in creation order.
                            if (_rootM05D04di._singletonActionQueueM05D04di45 == null)
                            {
                                _rootM05D04di._singletonActionQueueM05D04di45 = new QuareFen.AppCenter.Installations.ActionQueue();
                                // The post-increment writes into the current free slot and then
                                // advances the index. For example, with the index at 2 the queue
                                // goes into slot 2 and the index becomes 3.
                                _rootM05D04di._disposablesM05D04di[_rootM05D04di._disposeIndexM05D04di++] = _rootM05D04di._singletonActionQueueM05D04di45;
                            }
                            // Field 69 is an alias of field 67. Whichever getter creates the
                            // ConfigurationManager first, field 67 holds the single instance that
                            // both 69 and 68 point to.
                            if (_rootM05D04di._singletonConfigurationManagerM05D04di69 == null)
                            {
                                if (_rootM05D04di._singletonConfigurationManagerM05D04di67 == null)
                                {
                                    _rootM05D04di._singletonConfigurationManagerM05D04di67 = new QuareFen.AppCenter.Configuration.ConfigurationManager();
                                }
                                _rootM05D04di._singletonConfigurationManagerM05D04di69 = _rootM05D04di._singletonConfigurationManagerM05D04di67;
                            }
                            EnsureAnalyticsService();
                            // The analytics service field is read here right after
                            // EnsureAnalyticsService(), so that call has to stay before
                            // this constructor.
                            Func<QuareFen.AppCenter.IO.ILockedFileManager> lockedFileManagerFactory = GetLockedFileManager;
                            // Like the logger and telemetry delegates, the locked file manager and
                            // app resources provider are handed over as factories, so creating the
                            // Bootstrapper does not create them.
                            Func<QuareFen.Wpf.IAppResourcesProvider> appResourcesProviderFactory = GetAppResourcesProvider;
                            // The queue, configuration manager and analytics service are passed as
                            // ready instances, so all three must be non-null by this point, which
                            // the steps above guarantee within this lock.
                            _rootM05D04di._singletonBootstrapperM05D04di35 = new Bootstrapper(loggerFactory, telemetryFactory, _rootM05D04di._singletonActionQueueM05D04di45, _rootM05D04di._singletonConfigurationManagerM05D04di69, _rootM05D04di._singletonAnalyticsServiceM05D04di79, lockedFileManagerFactory, appResourcesProviderFactory);
                        }
                    }
                }
                return _rootM05D04di._singletonBootstrapperM05D04di35;
            }
        }
    
        /// <summary>
        /// Lazily builds the logger adapter that most services below receive as their ILogger.
        /// </summary>
        private QuareFen.Core.Contracts.Interfaces.ILogger RootM05D04di9
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
                {
                    lock (_lockM05D04di)
                    {
                        if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
                        {
                            // The adapter wraps the Microsoft logger field, so that field has to
                            // be filled before the constructor on the next line reads it.
                            EnsureMicrosoftLogger();
                            _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
                        }
                    }
                }
                return _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40;
            }
        }
    
        /// <summary>
        /// Telemetry is not constructed here. The field only caches the static
        /// MsTelemetry.Instance, and the same inline assignment is repeated in other getters so
        /// that whichever runs first fills it.
        /// </summary>
        private QuareFen.Telemetry.ITelemetry RootM05D04di8
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                if (_rootM05D04di._singletonITelemetryM05D04di41 == null)
                {
                    lock (_lockM05D04di)
                    {
                        if (_rootM05D04di._singletonITelemetryM05D04di41 == null)
                        {
                            _rootM05D04di._singletonITelemetryM05D04di41 = QuareFen.Telemetry.MsTelemetry.Instance;
                        }
                    }
                }
                return _rootM05D04di._singletonITelemetryM05D04di41;
            }
        }
    
        /// <summary>
        /// Lazily builds the main window view model, which has the largest dependency graph in this
        /// composition. Every dependency is created under the same lock in the order its
        /// constructor arguments require, so a nested dependency always exists before the object
        /// that takes it.
        /// </summary>
        private QuareFen.AppCenter.ViewModels.MainWindowViewModel RootM05D04di7
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                if (_rootM05D04di._singletonMainWindowViewModelM05D04di47 == null)
                {
                    lock (_lockM05D04di)
                    {
                        if (_rootM05D04di._singletonMainWindowViewModelM05D04di47 == null)
                        {
                            // This is the same logger adapter creation as in RootM05D04di9,
                            // inlined here so it runs inside the lock this getter already holds.
                            if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
                            {
                                EnsureMicrosoftLogger();
                                _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
                            }
                            EnsureInstallationsManager();
                            if (_rootM05D04di._singletonFuncM05D04di50 == null)
                            {
                                // The lambda captures this composition, so each installation
                                // source view model it produces is created by
                                // CreateInstallationSourceViewModel on the same object graph.
                                _rootM05D04di._singletonFuncM05D04di50 = (installationSource, parentInstallationSourceViewModel) => CreateInstallationSourceViewModel(installationSource, parentInstallationSourceViewModel);
                            }
                            EnsureAnalyticsService();
                            if (_rootM05D04di._singletonActionQueueM05D04di45 == null)
                            {
                                _rootM05D04di._singletonActionQueueM05D04di45 = new QuareFen.AppCenter.Installations.ActionQueue();
                                _rootM05D04di._disposablesM05D04di[_rootM05D04di._disposeIndexM05D04di++] = _rootM05D04di._singletonActionQueueM05D04di45;
                            }
                            if (_rootM05D04di._singletonPackageWatcherM05D04di80 == null)
                            {
                                _rootM05D04di._singletonPackageWatcherM05D04di80 = new QuareFen.Windows.Packages.PackageWatcher();
                            }
                            if (_rootM05D04di._singletonITelemetryM05D04di41 == null)
                            {
                                _rootM05D04di._singletonITelemetryM05D04di41 = QuareFen.Telemetry.MsTelemetry.Instance;
                            }
                            EnsureConfigurationManager();
                            // The auto installations provider takes configuration manager field 68
                            // and install configuration data provider field 77, so both are
                            // ensured just before its constructor.
                            if (_rootM05D04di._singletonAutoInstallationsProviderM05D04di83 == null)
                            {
                                EnsureConfigurationManager();
                                EnsureInstallConfigurationDataProvider();
                                _rootM05D04di._singletonAutoInstallationsProviderM05D04di83 = new QuareFen.AppCenter.Installations.AutoInstallationsProvider(_rootM05D04di._singletonConfigurationManagerM05D04di68, _rootM05D04di._singletonInstallConfigurationDataProviderM05D04di77);
                            }
                            // The error type provider depends on the side-loading policy checker,
                            // which in turn needs the logger adapter and telemetry. The nested
                            // checks build that chain from the innermost dependency outward.
                            if (_rootM05D04di._singletonInstallationErrorTypeProviderM05D04di94 == null)
                            {
                                if (_rootM05D04di._singletonSideLoadingPolicyCheckerM05D04di112 == null)
                                {
                                    EnsureLoggerAdapter();
                                    if (_rootM05D04di._singletonITelemetryM05D04di41 == null)
                                    {
                                        _rootM05D04di._singletonITelemetryM05D04di41 = QuareFen.Telemetry.MsTelemetry.Instance;
                                    }
                                    _rootM05D04di._singletonSideLoadingPolicyCheckerM05D04di112 = new QuareFen.AppCenter.Installations.SideLoadingPolicyChecker(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonITelemetryM05D04di41);
                                }
                                _rootM05D04di._singletonInstallationErrorTypeProviderM05D04di94 = new QuareFen.AppCenter.Installations.InstallationErrorTypeProvider(_rootM05D04di._singletonSideLoadingPolicyCheckerM05D04di112);
                            }
                            // ImageProvider needs the image downloader and the image URI provider.
                            // The URI provider in turn needs the environment context, which is
                            // built from the test configuration field that EnsureTestConfiguration
                            // fills.
                            if (_rootM05D04di._singletonImageProviderM05D04di115 == null)
                            {
                                EnsureLoggerAdapter();
                                if (_rootM05D04di._singletonImageDownloaderM05D04di114 == null)
                                {
                                    _rootM05D04di._singletonImageDownloaderM05D04di114 = new ImageDownloader();
                                    // The downloader is registered for disposal before the
                                    // ImageProvider that wraps it, so it occupies an earlier slot
                                    // in the disposables array.
                                    _rootM05D04di._disposablesM05D04di[_rootM05D04di._disposeIndexM05D04di++] = _rootM05D04di._singletonImageDownloaderM05D04di114;
                                }
                                if (_rootM05D04di._singletonImageUrisProviderM05D04di113 == null)
                                {
                                    EnsureLoggerAdapter();
                                    if (_rootM05D04di._singletonITelemetryM05D04di41 == null)
                                    {
                                        _rootM05D04di._singletonITelemetryM05D04di41 = QuareFen.Telemetry.MsTelemetry.Instance;
                                    }
                                    if (_rootM05D04di._singletonEnvironmentContextM05D04di56 == null)
                                    {
                                        EnsureTestConfiguration();
                                        _rootM05D04di._singletonEnvironmentContextM05D04di56 = new EnvironmentContext(_rootM05D04di._singletonITestConfigurationM05D04di55);
                                    }
                                    EnsureInstallConfigurationDataProvider();
                                    _rootM05D04di._singletonImageUrisProviderM05D04di113 = new ImageUrisProvider(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonITelemetryM05D04di41, _rootM05D04di._singletonEnvironmentContextM05D04di56, _rootM05D04di._singletonInstallConfigurationDataProviderM05D04di77);
                                }
                                _rootM05D04di._singletonImageProviderM05D04di115 = new ImageProvider(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonImageDownloaderM05D04di114, _rootM05D04di._singletonImageUrisProviderM05D04di113);
                                // ImageProvider is registered after its downloader. Any code that
                                // walks the array in slot order therefore meets the downloader
                                // first.
                                _rootM05D04di._disposablesM05D04di[_rootM05D04di._disposeIndexM05D04di++] = _rootM05D04di._singletonImageProviderM05D04di115;
                            }
                            if (_rootM05D04di._singletonUserFlowProviderM05D04di117 == null)
                            {
                                EnsureInstallConfigurationDataProvider();
                                _rootM05D04di._singletonUserFlowProviderM05D04di117 = new UserFlowProvider(_rootM05D04di._singletonInstallConfigurationDataProviderM05D04di77);
                            }
                            if (_rootM05D04di._singletonFuncM05D04di118 == null)
                            {
                                // This is a method group and not a lambda, but it still binds to
                                // this composition, so every accumulator it produces comes from
                                // CreateInstallationProgressAccumulator on this instance.
                                _rootM05D04di._singletonFuncM05D04di118 = CreateInstallationProgressAccumulator;
                            }
                            if (_rootM05D04di._singletonFuncM05D04di120 == null)
                            {
                                _rootM05D04di._singletonFuncM05D04di120 = (installationSourceViewModelBase) => CreateAdditionalInstallationSourceViewModel(installationSourceViewModelBase);
                            }
                            // The data updater needs three things: the data provider from field
                            // 77, a LockedFileManager bound to the install configuration data file
                            // path, and the data provider alias in field 78.
                            if (_rootM05D04di._singletonInstallConfigurationDataUpdaterM05D04di123 == null)
                            {
                                EnsureInstallConfigurationDataProvider();
                                if (_rootM05D04di._singletonLockedFileManagerM05D04di82 == null)
                                {
                                    // The file write lock factory needs the logger adapter and
                                    // telemetry, so both are ensured first. The LockedFileManager
                                    // cannot be built until the factory exists.
                                    if (_rootM05D04di._singletonFileWriteLockFactoryM05D04di81 == null)
                                    {
                                        EnsureLoggerAdapter();
                                        if (_rootM05D04di._singletonITelemetryM05D04di41 == null)
                                        {
                                            _rootM05D04di._singletonITelemetryM05D04di41 = QuareFen.Telemetry.MsTelemetry.Instance;
                                        }
                                        _rootM05D04di._singletonFileWriteLockFactoryM05D04di81 = new QuareFen.AppCenter.IO.FileWriteLockFactory(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonITelemetryM05D04di41);
                                    }
                                    // The path passed here is a constant, so the single
                                    // LockedFileManager always guards that one install
                                    // configuration data file.
                                    _rootM05D04di._singletonLockedFileManagerM05D04di82 = new QuareFen.AppCenter.IO.LockedFileManager(_rootM05D04di._singletonFileWriteLockFactoryM05D04di81, QuareFen.Constants.FilePathConstants.InstallConfigurationDataFilePath);
                                    _rootM05D04di._disposablesM05D04di[_rootM05D04di._disposeIndexM05D04di++] = _rootM05D04di._singletonLockedFileManagerM05D04di82;
                                }
                                // Field 78 aliases field 76, in the same way that field 77 is set
                                // from field 76 in RootM05D04di1. When this code path runs, both
                                // fields name that same provider instance.
                                if (_rootM05D04di._singletonInstallConfigurationDataProviderM05D04di78 == null)
                                {
                                    if (_rootM05D04di._singletonInstallConfigurationDataProviderM05D04di76 == null)
                                    {
                                        _rootM05D04di._singletonInstallConfigurationDataProviderM05D04di76 = new QuareFen.AppCenter.Configuration.InstallConfigurationDataProvider(GetInstallConfigurationManager);
                                    }
                                    _rootM05D04di._singletonInstallConfigurationDataProviderM05D04di78 = _rootM05D04di._singletonInstallConfigurationDataProviderM05D04di76;
                                }
                                _rootM05D04di._singletonInstallConfigurationDataUpdaterM05D04di123 = new QuareFen.AppCenter.Configuration.InstallConfigurationDataUpdater(_rootM05D04di._singletonInstallConfigurationDataProviderM05D04di77, _rootM05D04di._singletonLockedFileManagerM05D04di82, _rootM05D04di._singletonInstallConfigurationDataProviderM05D04di78);
                            }
                            // The dialog service needs a full-trust process launcher and the
                            // logger adapter, so the launcher is created first if it does not
                            // exist yet.
                            if (_rootM05D04di._singletonDefaultAppExtensionDialogServiceM05D04di128 == null)
                            {
                                if (_rootM05D04di._singletonFullTrustProcessLauncherM05D04di127 == null)
                                {
                                    _rootM05D04di._singletonFullTrustProcessLauncherM05D04di127 = new QuareFen.Windows.FullTrustProcessLauncher();
                                }
                                EnsureLoggerAdapter();
                                _rootM05D04di._singletonDefaultAppExtensionDialogServiceM05D04di128 = new QuareFen.Windows.DefaultAppExtensionDialogService(_rootM05D04di._singletonFullTrustProcessLauncherM05D04di127, _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40);
                            }
                            if (_rootM05D04di._singletonAppLauncherM05D04di129 == null)
                            {
                                // AppLauncher reads the executable runner field, so
                                // EnsureExecutableRunner() has to run before the
                                // constructor below.
                                EnsureAnalyticsService();
                                EnsureExecutableRunner();
                                if (_rootM05D04di._singletonProtocolNamesProviderM05D04di121 == null)
                                {
                                    _rootM05D04di._singletonProtocolNamesProviderM05D04di121 = new QuareFen.AppCenter.Installations.ProtocolNamesProvider();
                                }
                                if (_rootM05D04di._singletonProductNameProviderM05D04di122 == null)
                                {
                                    _rootM05D04di._singletonProductNameProviderM05D04di122 = new QuareFen.AppCenter.Installations.ProductNameProvider();
                                }
                                EnsureLoggerAdapter();
                                if (_rootM05D04di._singletonITelemetryM05D04di41 == null)
                                {
                                    _rootM05D04di._singletonITelemetryM05D04di41 = QuareFen.Telemetry.MsTelemetry.Instance;
                                }
                                _rootM05D04di._singletonAppLauncherM05D04di129 = new QuareFen.AppCenter.Installations.AppLauncher(_rootM05D04di._singletonAnalyticsServiceM05D04di79, _rootM05D04di._singletonExecutableRunnerM05D04di43, _rootM05D04di._singletonProtocolNamesProviderM05D04di121, _rootM05D04di._singletonProductNameProviderM05D04di122, _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonITelemetryM05D04di41);
                            }
                            // This runs even when the AppLauncher block above was skipped because
                            // the launcher already existed. It makes sure field 43 is filled
                            // before the constructor on the next line reads it.
                            EnsureExecutableRunner();
                            // MainThreadDispatcher is created inline and not stored in any field.
                            // Because this constructor runs only once, the view model still
                            // receives a single dispatcher.
                            _rootM05D04di._singletonMainWindowViewModelM05D04di47 = new QuareFen.AppCenter.ViewModels.MainWindowViewModel(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonInstallationsManagerM05D04di42, _rootM05D04di._singletonFuncM05D04di50, new MainThreadDispatcher(), _rootM05D04di._singletonAnalyticsServiceM05D04di79, _rootM05D04di._singletonActionQueueM05D04di45, _rootM05D04di._singletonPackageWatcherM05D04di80, _rootM05D04di._singletonITelemetryM05D04di41, _rootM05D04di._singletonConfigurationManagerM05D04di68, _rootM05D04di._singletonAutoInstallationsProviderM05D04di83, _rootM05D04di._singletonInstallationErrorTypeProviderM05D04di94, _rootM05D04di._singletonImageProviderM05D04di115, _rootM05D04di._singletonUserFlowProviderM05D04di117, _rootM05D04di._singletonFuncM05D04di118, _rootM05D04di._singletonFuncM05D04di120, _rootM05D04di._singletonInstallConfigurationDataUpdaterM05D04di123, _rootM05D04di._singletonDefaultAppExtensionDialogServiceM05D04di128, _rootM05D04di._singletonAppLauncherM05D04di129, _rootM05D04di._singletonExecutableRunnerM05D04di43);
                        }
                    }
                }
                return _rootM05D04di._singletonMainWindowViewModelM05D04di47;
            }
        }
    
        /// <summary>
        /// Lazily builds the AnalyticsClient from the GA4 implementation, the test configuration,
        /// the install configuration data, two converters and the app version provider. The client
        /// is then registered for disposal.
        /// </summary>
        private QuareFen.AppCenter.Analytics.AnalyticsClient RootM05D04di6
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                if (_rootM05D04di._singletonAnalyticsClientM05D04di74 == null)
                {
                    lock (_lockM05D04di)
                    {
                        if (_rootM05D04di._singletonAnalyticsClientM05D04di74 == null)
                        {
                            if (_rootM05D04di._singletonGA4AnalyticsAsyncImplM05D04di73 == null)
                            {
                                if (_rootM05D04di._singletonDeploymentContextM05D04di53 == null)
                                {
                                    _rootM05D04di._singletonDeploymentContextM05D04di53 = new QuareFen.Windows.DeploymentContext();
                                }
                                // These locals are declared up front because they are only
                                // assigned after the logger adapter and application activation
                                // singletons have been ensured below.
                                QuareFen.Windows.IDeploymentContext deploymentContext;
                                QuareFen.Core.Contracts.Interfaces.ILogger quareFenLoggerAdapter;
                                Quarefen.GA4Analytics.IApplicationActivation applicationActivation;
                                string quareFenFolderName;
                                string localApplicationDataPath;
                                string configDirPath;
                                if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
                                {
                                    EnsureMicrosoftLogger();
                                    _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
                                }
                                if (_rootM05D04di._singletonUIApplicationActivationM05D04di72 == null)
                                {
                                    _rootM05D04di._singletonUIApplicationActivationM05D04di72 = new Quarefen.GA4AnalyticsLegacy.UIApplicationActivation();
                                }
                                deploymentContext = _rootM05D04di._singletonDeploymentContextM05D04di53;
                                quareFenLoggerAdapter = _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40;
                                applicationActivation = _rootM05D04di._singletonUIApplicationActivationM05D04di72;
                                // The folder name is chosen from the deployment type by
                                // MsAppDataPathProvider. The branch below picks the base directory
                                // from that same deployment type.
                                quareFenFolderName = QuareFen.Windows.MsAppDataPathProvider.GetQuareFenFolderName(deploymentContext.DeploymentType);
                                // Side-loaded packages use the package's local cache folder with a
                                // "Local" subfolder, while Desktop uses the user's
                                // LocalApplicationData. Any other deployment type throws
                                // NotSupportedException, which leaves the GA4 field null so that
                                // the next call tries again.
                                if (deploymentContext.DeploymentType == QuareFen.Platform.DeploymentType.SideLoading)
                                {
                                    localApplicationDataPath = System.IO.Path.Combine(global::Windows.Storage.ApplicationData.Current.LocalCacheFolder.Path, "Local");
                                }
                                else if (deploymentContext.DeploymentType == QuareFen.Platform.DeploymentType.Desktop)
                                {
                                    localApplicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                                }
                                else
                                {
                                    throw new NotSupportedException();
                                }
                                // The configuration directory is made of three parts: the base
                                // path, then the folder name, then "AppCenter". For Desktop this
                                // gives <LocalApplicationData>\<folder name>\AppCenter.
                                configDirPath = System.IO.Path.Combine(localApplicationDataPath, quareFenFolderName, "AppCenter");
                                _rootM05D04di._singletonGA4AnalyticsAsyncImplM05D04di73 = new QuareFen.AppCenter.Analytics.GA4AnalyticsAsyncImpl(configDirPath, quareFenLoggerAdapter, applicationActivation);
                            }
                            // The client constructor reads the test configuration field 55 and the
                            // data provider field 77 directly, so both are ensured here even if
                            // the converters below already exist.
                            EnsureTestConfiguration();
                            EnsureInstallConfigurationDataProvider();
                            if (_rootM05D04di._singletonNicknamesToGAConfigurationConverterM05D04di70 == null)
                            {
                                if (_rootM05D04di._singletonEnvironmentContextM05D04di56 == null)
                                {
                                    EnsureTestConfiguration();
                                    _rootM05D04di._singletonEnvironmentContextM05D04di56 = new EnvironmentContext(_rootM05D04di._singletonITestConfigurationM05D04di55);
                                }
                                if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
                                {
                                    EnsureMicrosoftLogger();
                                    _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
                                }
                                if (_rootM05D04di._singletonDefaultAnalyticsConfigurationM05D04di66 == null)
                                {
                                    // The default analytics configuration is taken from a constant
                                    // and not constructed, so it is shared by every reader of
                                    // field 66.
                                    _rootM05D04di._singletonDefaultAnalyticsConfigurationM05D04di66 = QuareFen.Constants.Analytics.DefaultAnalyticsConfigurations.AppCenter;
                                }
                                _rootM05D04di._singletonNicknamesToGAConfigurationConverterM05D04di70 = new QuareFen.AppCenter.Analytics.NicknamesToGAConfigurationConverter(_rootM05D04di._singletonEnvironmentContextM05D04di56, _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonDefaultAnalyticsConfigurationM05D04di66);
                            }
                            if (_rootM05D04di._singletonAnalyticStreamToNicknamesConverterM05D04di71 == null)
                            {
                                EnsureInstallConfigurationDataProvider();
                                _rootM05D04di._singletonAnalyticStreamToNicknamesConverterM05D04di71 = new QuareFen.AppCenter.Analytics.AnalyticStreamToNicknamesConverter(_rootM05D04di._singletonInstallConfigurationDataProviderM05D04di77);
                            }
                            if (_rootM05D04di._singletonAppVersionProviderM05D04di93 == null)
                            {
                                _rootM05D04di._singletonAppVersionProviderM05D04di93 = new AppVersionProvider();
                            }
                            _rootM05D04di._singletonAnalyticsClientM05D04di74 = new QuareFen.AppCenter.Analytics.AnalyticsClient(_rootM05D04di._singletonGA4AnalyticsAsyncImplM05D04di73, _rootM05D04di._singletonITestConfigurationM05D04di55, _rootM05D04di._singletonInstallConfigurationDataProviderM05D04di77, _rootM05D04di._singletonNicknamesToGAConfigurationConverterM05D04di70, _rootM05D04di._singletonAnalyticStreamToNicknamesConverterM05D04di71, _rootM05D04di._singletonAppVersionProviderM05D04di93);
                            // The client is registered only after it has been constructed
                            // successfully. If any step above throws, nothing is added to the
                            // disposables array and the disposal index does not move.
                            _rootM05D04di._disposablesM05D04di[_rootM05D04di._disposeIndexM05D04di++] = _rootM05D04di._singletonAnalyticsClientM05D04di74;
                        }
                    }
                }
                return _rootM05D04di._singletonAnalyticsClientM05D04di74;
            }
        }
    
        /// <summary>
        /// Lazily builds the auto installations provider from configuration manager field 68 and
        /// data provider field 77. This is the same construction that RootM05D04di7 performs
        /// inline, so whichever runs first creates the one instance.
        /// </summary>
        private QuareFen.AppCenter.Installations.IAutoInstallationsProvider RootM05D04di5
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                if (_rootM05D04di._singletonAutoInstallationsProviderM05D04di83 == null)
                {
                    lock (_lockM05D04di)
                    {
                        if (_rootM05D04di._singletonAutoInstallationsProviderM05D04di83 == null)
                        {
                            // Field 68 aliases field 67, which matches how RootM05D04di10 fills
                            // field 69. That way a single ConfigurationManager sits behind both
                            // fields.
                            if (_rootM05D04di._singletonConfigurationManagerM05D04di68 == null)
                            {
                                if (_rootM05D04di._singletonConfigurationManagerM05D04di67 == null)
                                {
                                    _rootM05D04di._singletonConfigurationManagerM05D04di67 = new QuareFen.AppCenter.Configuration.ConfigurationManager();
                                }
                                _rootM05D04di._singletonConfigurationManagerM05D04di68 = _rootM05D04di._singletonConfigurationManagerM05D04di67;
                            }
                            EnsureInstallConfigurationDataProvider();
                            _rootM05D04di._singletonAutoInstallationsProviderM05D04di83 = new QuareFen.AppCenter.Installations.AutoInstallationsProvider(_rootM05D04di._singletonConfigurationManagerM05D04di68, _rootM05D04di._singletonInstallConfigurationDataProviderM05D04di77);
                        }
                    }
                }
                return _rootM05D04di._singletonAutoInstallationsProviderM05D04di83;
            }
        }
    
        /// <summary>
        /// Lazily creates the app version provider. RootM05D04di6 fills the same field, so the
        /// client and this root share one instance.
        /// </summary>
        private IAppVersionProvider RootM05D04di4
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                if (_rootM05D04di._singletonAppVersionProviderM05D04di93 == null)
                {
                    lock (_lockM05D04di)
                    {
                        if (_rootM05D04di._singletonAppVersionProviderM05D04di93 == null)
                        {
                            _rootM05D04di._singletonAppVersionProviderM05D04di93 = new AppVersionProvider();
                        }
                    }
                }
                return _rootM05D04di._singletonAppVersionProviderM05D04di93;
            }
        }
    
        /// <summary>
        /// The UI descriptor provider has no dependencies, so this getter only has to create it
        /// once under the lock.
        /// </summary>
        private IInstallationSourceUiDescriptorProvider RootM05D04di3
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                if (_rootM05D04di._singletonInstallationSourceUiDescriptorProviderM05D04di111 == null)
                {
                    lock (_lockM05D04di)
                    {
                        if (_rootM05D04di._singletonInstallationSourceUiDescriptorProviderM05D04di111 == null)
                        {
                            _rootM05D04di._singletonInstallationSourceUiDescriptorProviderM05D04di111 = new InstallationSourceUiDescriptorProvider();
                        }
                    }
                }
                return _rootM05D04di._singletonInstallationSourceUiDescriptorProviderM05D04di111;
            }
        }
    
        /// <summary>
        /// The error info provider is built on top of the user flow provider. If the user flow
        /// provider is missing, it is created first with the same steps that RootM05D04di1 uses.
        /// </summary>
        private IInstallationErrorInfoProvider RootM05D04di2
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                if (_rootM05D04di._singletonInstallationErrorInfoProviderM05D04di116 == null)
                {
                    lock (_lockM05D04di)
                    {
                        if (_rootM05D04di._singletonInstallationErrorInfoProviderM05D04di116 == null)
                        {
                            if (_rootM05D04di._singletonUserFlowProviderM05D04di117 == null)
                            {
                                EnsureInstallConfigurationDataProvider();
                                _rootM05D04di._singletonUserFlowProviderM05D04di117 = new UserFlowProvider(_rootM05D04di._singletonInstallConfigurationDataProviderM05D04di77);
                            }
                            _rootM05D04di._singletonInstallationErrorInfoProviderM05D04di116 = new InstallationErrorInfoProvider(_rootM05D04di._singletonUserFlowProviderM05D04di117);
                        }
                    }
                }
                return _rootM05D04di._singletonInstallationErrorInfoProviderM05D04di116;
            }
        }
    
        /// <summary>
        /// Lazily builds the user flow provider. Before doing so it fills data provider field 77
        /// from field 76, creating field 76 if needed.
        /// </summary>
        private IUserFlowProvider RootM05D04di1
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                if (_rootM05D04di._singletonUserFlowProviderM05D04di117 == null)
                {
                    lock (_lockM05D04di)
                    {
                        if (_rootM05D04di._singletonUserFlowProviderM05D04di117 == null)
                        {
                            if (_rootM05D04di._singletonInstallConfigurationDataProviderM05D04di77 == null)
                            {
                                if (_rootM05D04di._singletonInstallConfigurationDataProviderM05D04di76 == null)
                                {
                                    // The data provider receives GetInstallConfigurationManager as
                                    // a delegate, so the installation configuration manager is
                                    // only obtained when the provider calls it.
                                    _rootM05D04di._singletonInstallConfigurationDataProviderM05D04di76 = new QuareFen.AppCenter.Configuration.InstallConfigurationDataProvider(GetInstallConfigurationManager);
                                }
                                _rootM05D04di._singletonInstallConfigurationDataProviderM05D04di77 = _rootM05D04di._singletonInstallConfigurationDataProviderM05D04di76;
                            }
                            _rootM05D04di._singletonUserFlowProviderM05D04di117 = new UserFlowProvider(_rootM05D04di._singletonInstallConfigurationDataProviderM05D04di77);
                        }
                    }
                }
                return _rootM05D04di._singletonUserFlowProviderM05D04di117;
            }
        }
    
        /// <summary>
        /// Generic lookup: ResolverM05D04di&lt;T&gt; is a generic class, so each closed type T has
        /// its own static Value holding the resolver for that type. This avoids any hashing on this
        /// path.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public T Resolve<T>()
        {    
            return ResolverM05D04di<T>.Value.Resolve(this);
        }
    
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public T Resolve<T>(object tag)
        {    
            // The tagged form passes the tag to the resolver, which chooses among bindings of the
            // same type by that tag.
            return ResolverM05D04di<T>.Value.ResolveByTag(this, tag);
        }
    
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public object Resolve(Type type)
        {
            // RuntimeHelpers.GetHashCode gives the identity hash of the Type object and ignores
            // any GetHashCode override. That identity hash is stable for the life of the process.
            // The uint cast makes the remainder non-negative even for a negative hash. For
            // example, hash 47 falls into bucket 7, so the index is 7 × _bucketSizeM05D04di, the
            // first slot of that bucket.
            int indexM05D04di = (int) (_bucketSizeM05D04di * ((uint)System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(type) % 20));
            // The slot is taken by reference so the Pair struct is read in place rather than
            // copied. The first slot of the bucket is checked before falling back to the scan.
            ref Pair<IResolver<Composition, object>> resolverM05D04di = ref _bucketsM05D04di[indexM05D04di];
            return resolverM05D04di.Key == type ? resolverM05D04di.Value.Resolve(this) : ResolveM05D04di(type, indexM05D04di);
        }
        
        /// <summary>
        /// Slow path for a type that is not in its bucket's first slot. It is kept out of line so
        /// the fast path in Resolve stays small enough to inline.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object ResolveM05D04di(Type type, int index)
        {
            // The scan covers only the rest of this bucket. The pre-increment skips the first
            // slot, which the caller has already checked. For example, with index 14 and a bucket
            // size of 3, the scan checks slots 15 and 16.
            int lastIndexM05D04di = index + _bucketSizeM05D04di;
            while (++index < lastIndexM05D04di)
            {
                ref Pair<IResolver<Composition, object>> resolverRefM05D04di = ref _bucketsM05D04di[index];
                if (resolverRefM05D04di.Key == type)
                {
                    return resolverRefM05D04di.Value.Resolve(this);
                }
            }
    
            // If no slot in the bucket has the key, the lookup stops here. The type is never
            // looked for in other buckets.
            throw new InvalidOperationException($"{CannotResolveMessageM05D04di} {OfTypeMessageM05D04di} {type}.");
        }
    
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public object Resolve(Type type, object tag)
        {
            // This uses the same bucket computation as the untagged Resolve(Type), so a type lands
            // in the same bucket whether or not a tag is given.
            int indexM05D04di = (int) (_bucketSizeM05D04di * ((uint)System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(type) % 20));
            ref Pair<IResolver<Composition, object>> resolverM05D04di = ref _bucketsM05D04di[indexM05D04di];
            // A hit in the first slot resolves by tag right away. Otherwise the tagged slow path
            // scans the rest of the bucket starting from this index.
            return resolverM05D04di.Key == type ? resolverM05D04di.Value.ResolveByTag(this, tag) : ResolveM05D04di(type, tag, indexM05D04di);
        }
    }
}
