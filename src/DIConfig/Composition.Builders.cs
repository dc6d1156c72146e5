/*
 * Lazily builds and caches the application's shared services on the _rootM05D04di object. Each
 * Ensure method checks its own field there, first makes sure the fields its constructor reads are
 * filled, either by calling other Ensure methods or by inline null checks, then constructs the
 * object and stores it, so a repeated call does no work. Objects registered for disposal go into
 * _disposablesM05D04di at _disposeIndexM05D04di in the order they are created. Some builders
 * re-check inside _lockM05D04di and others check without a lock. Several objects, such as the test
 * configuration and the logger adapter, can be built by more than one path writing the same field,
 * so whichever path runs first decides the instance and the others skip.
 */
using System.Runtime.CompilerServices;

#pragma warning disable IDE0078 // Use pattern matching

namespace QuareFen.AppCenter.DIConfig
{
    internal partial class Composition : global::System.IDisposable
    {
        /// <summary>
        /// Builds the AnalyticsClient in field 74 from six inputs: the GA4 implementation, the test
        /// configuration, the install configuration data provider, the nicknames-to-GA converter,
        /// the stream-to-nicknames converter and the app version provider.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private void EnsureAnalyticsClient()
        {
            // Once field 74 is set the whole body is skipped, so the client is constructed and
            // registered for disposal at most once through this method.
            if (_rootM05D04di._singletonAnalyticsClientM05D04di74 is null)
            {
                // These four calls must come before the constructor reads fields 73, 55, 77 and
                // 70; skipping any of them would hand the client a null field.
                EnsureGA4Analytics();
                EnsureTestConfiguration();
                EnsureInstallConfigurationDataProvider();
                EnsureNicknamesToGAConfigurationConverter();
                // The stream-to-nicknames converter wraps the same install configuration data
                // provider in field 77, so both the converter and the client share one provider
                // instance.
                if (_rootM05D04di._singletonAnalyticStreamToNicknamesConverterM05D04di71 is null)
                {
                    // Ensuring the provider again is a no-op when the earlier call already filled
                    // field 77, but keeps this block correct on its own.
                    EnsureInstallConfigurationDataProvider();
                    _rootM05D04di._singletonAnalyticStreamToNicknamesConverterM05D04di71 = new global::QuareFen.AppCenter.Analytics.AnalyticStreamToNicknamesConverter(_rootM05D04di._singletonInstallConfigurationDataProviderM05D04di77);
                }

                // The version provider takes no dependencies and is cached in field 93 for later
                // readers.
                if (_rootM05D04di._singletonAppVersionProviderM05D04di93 is null)
                {
                    _rootM05D04di._singletonAppVersionProviderM05D04di93 = new AppVersionProvider();
                }

                _rootM05D04di._singletonAnalyticsClientM05D04di74 = new global::QuareFen.AppCenter.Analytics.AnalyticsClient(_rootM05D04di._singletonGA4AnalyticsAsyncImplM05D04di73, _rootM05D04di._singletonITestConfigurationM05D04di55, _rootM05D04di._singletonInstallConfigurationDataProviderM05D04di77, _rootM05D04di._singletonNicknamesToGAConfigurationConverterM05D04di70, _rootM05D04di._singletonAnalyticStreamToNicknamesConverterM05D04di71, _rootM05D04di._singletonAppVersionProviderM05D04di93);
                // The index is post-incremented, so each registration takes the next free slot;
                // for example, with two disposables already stored at slots 0 and 1, the client
                // goes into slot 2 and the index becomes 3.
                _rootM05D04di._disposablesM05D04di[_rootM05D04di._disposeIndexM05D04di++] = _rootM05D04di._singletonAnalyticsClientM05D04di74;
            }
        }

        /// <summary>
        /// Fields 67 and 68 end up holding the same ConfigurationManager: field 67 is created if
        /// missing, then field 68 is pointed at it, so code reading either field sees one object.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private void EnsureConfigurationManager()
        {
            if (_rootM05D04di._singletonConfigurationManagerM05D04di68 is null)
            {
                // If another path already filled field 67, that instance is reused and no second
                // manager is created.
                if (_rootM05D04di._singletonConfigurationManagerM05D04di67 is null)
                {
                    _rootM05D04di._singletonConfigurationManagerM05D04di67 = new global::QuareFen.AppCenter.Configuration.ConfigurationManager();
                }

                // Copying through a local leaves field 67 untouched; only field 68 is assigned in
                // this step.
                global::QuareFen.AppCenter.Configuration.ConfigurationManager configurationManager = _rootM05D04di._singletonConfigurationManagerM05D04di67;
                _rootM05D04di._singletonConfigurationManagerM05D04di68 = configurationManager;
            }
        }

        /// <summary>
        /// Builds the AnalyticsService in field 79 from the logger adapter (40), the analytics
        /// client (75), the configuration manager (68) and the install configuration data provider
        /// (77). The service itself is not added to the disposal list here.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private void EnsureAnalyticsService()
        {
            if (_rootM05D04di._singletonAnalyticsServiceM05D04di79 is null)
            {
                EnsureLoggerAdapter();
                // Field 75 is filled from field 74 only while it is still null, so a value already
                // in field 75 is kept as is.
                if (_rootM05D04di._singletonAnalyticsClientM05D04di75 is null)
                {
                    EnsureAnalyticsClient();
                    // Field 75 ends up referencing the same AnalyticsClient instance as field 74,
                    // not a second client, and that client is already registered for disposal.
                    _rootM05D04di._singletonAnalyticsClientM05D04di75 = _rootM05D04di._singletonAnalyticsClientM05D04di74;
                }

                // The configuration manager and data provider must be in place before the
                // constructor reads fields 68 and 77.
                EnsureConfigurationManager();
                EnsureInstallConfigurationDataProvider();
                _rootM05D04di._singletonAnalyticsServiceM05D04di79 = new global::QuareFen.AppCenter.Analytics.AnalyticsService(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonAnalyticsClientM05D04di75, _rootM05D04di._singletonConfigurationManagerM05D04di68, _rootM05D04di._singletonInstallConfigurationDataProviderM05D04di77);
            }
        }

        /// <summary>
        /// Creates the LockedFileManager in field 82 with a double-checked lock and registers it
        /// for disposal.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private void EnsureLockedFileManager()
        {
            // The unlocked check lets every call after the first return without taking
            // _lockM05D04di.
            if (_rootM05D04di._singletonLockedFileManagerM05D04di82 is null)
            {
                lock (_lockM05D04di)
                {
                    // The check is repeated inside the lock so that a thread which waited on the
                    // lock while another thread built the manager does not build and register a
                    // second one.
                    if (_rootM05D04di._singletonLockedFileManagerM05D04di82 is null)
                    {
                        // The write-lock factory is created inside the same lock, and only when
                        // the file manager itself is being built.
                        if (_rootM05D04di._singletonFileWriteLockFactoryM05D04di81 is null)
                        {
                            EnsureLoggerAdapter();
                            // Telemetry comes from the static MsTelemetry.Instance and is stored
                            // in field 41, where the payload builders in this file read the same
                            // object.
                            if (_rootM05D04di._singletonITelemetryM05D04di41 is null)
                            {
                                _rootM05D04di._singletonITelemetryM05D04di41 = global::QuareFen.Telemetry.MsTelemetry.Instance;
                            }

                            _rootM05D04di._singletonFileWriteLockFactoryM05D04di81 = new global::QuareFen.AppCenter.IO.FileWriteLockFactory(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonITelemetryM05D04di41);
                        }

                        global::QuareFen.AppCenter.IO.IFileWriteLockFactory lockFactory = _rootM05D04di._singletonFileWriteLockFactoryM05D04di81;
                        // The manager is bound to the install configuration data file path, which
                        // is also the path given to the file data source and the file data store
                        // below.
                        string filePath = global::QuareFen.Constants.FilePathConstants.InstallConfigurationDataFilePath;
                        _rootM05D04di._singletonLockedFileManagerM05D04di82 = new global::QuareFen.AppCenter.IO.LockedFileManager(lockFactory, filePath);
                        // Registration happens inside the lock, so _disposeIndexM05D04di is
                        // advanced once for this manager.
                        _rootM05D04di._disposablesM05D04di[_rootM05D04di._disposeIndexM05D04di++] = _rootM05D04di._singletonLockedFileManagerM05D04di82;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the test configuration in field 55. The chain is: deployment context, document
        /// loader, a path chosen from the deployment type, a reloading document provider over that
        /// path, and finally a TestConfiguration over the provider.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private void EnsureTestConfiguration()
        {
            if (_rootM05D04di._singletonITestConfigurationM05D04di55 is null)
            {
                if (_rootM05D04di._singletonDeploymentContextM05D04di53 is null)
                {
                    _rootM05D04di._singletonDeploymentContextM05D04di53 = new global::QuareFen.Windows.DeploymentContext();
                }

                if (_rootM05D04di._singletonXDocumentLoaderM05D04di54 is null)
                {
                    // The loader is given a NullLogger rather than the logger adapter. The adapter
                    // wraps the Microsoft logger, and that logger is created from this test
                    // configuration, so the adapter cannot exist before this point.
                    _rootM05D04di._singletonXDocumentLoaderM05D04di54 = new global::QuareFen.Configuration.XDocumentLoader(new global::QuareFen.Logging.NullLogger());
                }

                global::QuareFen.Windows.IDeploymentContext deploymentContext = _rootM05D04di._singletonDeploymentContextM05D04di53;
                global::QuareFen.Configuration.IXDocumentLoader documentLoader = _rootM05D04di._singletonXDocumentLoaderM05D04di54;
                // The configuration path depends only on the deployment context's DeploymentType,
                // so one process always reads one file.
                string configurationPath = global::QuareFen.Windows.TestConfigurationPathProvider.GetConfigurationPath(deploymentContext.DeploymentType);
                // default(Nullable<TimeSpan>) passes null as the third argument.
                global::QuareFen.Configuration.IXDocumentProvider documentProvider = new global::QuareFen.Configuration.ReloadingXDocumentProvider(documentLoader, configurationPath, default(global::System.Nullable<global::System.TimeSpan>));
                // Neither the document provider nor the test configuration is added to the
                // disposal list.
                global::QuareFen.Configuration.ITestConfiguration testConfiguration = new global::QuareFen.Configuration.TestConfiguration(documentProvider);
                _rootM05D04di._singletonITestConfigurationM05D04di55 = testConfiguration;
            }
        }

        /// <summary>
        /// Creates the Microsoft logger in field 39 through the logger factory, passing it the test
        /// configuration, and registers the logger for disposal.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private void EnsureMicrosoftLogger()
        {
            if (_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39 is null)
            {
                // The test configuration must exist first, because it is handed to CreateLogger.
                EnsureTestConfiguration();
                if (_rootM05D04di._singletonAppCenterLoggerFactoryM05D04di38 is null)
                {
                    // The factory is cached in field 38, which the ForLoggerAdapter variant reads
                    // as well, so both paths use one factory.
                    _rootM05D04di._singletonAppCenterLoggerFactoryM05D04di38 = new AppCenterLoggerFactory();
                }

                global::QuareFen.Configuration.ITestConfiguration testConfiguration = _rootM05D04di._singletonITestConfigurationM05D04di55;
                IAppCenterLoggerFactory loggerFactory = _rootM05D04di._singletonAppCenterLoggerFactoryM05D04di38;
                _rootM05D04di._singletonMicrosoftLoggerImplM05D04di39 = loggerFactory.CreateLogger(testConfiguration);
                // Each call that creates the logger also takes a disposal slot; the null check on
                // field 39 keeps this to one logger whichever Ensure variant runs first.
                _rootM05D04di._disposablesM05D04di[_rootM05D04di._disposeIndexM05D04di++] = _rootM05D04di._singletonMicrosoftLoggerImplM05D04di39;
            }
        }

        /// <summary>
        /// Returns a new view model for each call, choosing the type by whether the source has
        /// children. For example, a source with 3 children is passed to the group factory in field
        /// 49 and yields a GroupInstallationSourceViewModel, while a source with 0 children goes to
        /// the factory in field 48 and yields an InstallationSourceViewModel. Both are returned as
        /// InstallationSourceViewModelBase.
        /// </summary>
        private global::QuareFen.AppCenter.ViewModels.InstallationSourceViewModelBase CreateInstallationSourceViewModel(global::QuareFen.AppCenter.Installations.InstallationSource installationSource, global::QuareFen.AppCenter.ViewModels.InstallationSourceViewModelBase parentInstallationSourceViewModel)
        {
            global::System.Func<global::QuareFen.AppCenter.Installations.InstallationSource, global::QuareFen.AppCenter.ViewModels.InstallationSourceViewModelBase, global::QuareFen.AppCenter.ViewModels.GroupInstallationSourceViewModel> groupFactory;
            global::QuareFen.AppCenter.ViewModels.InstallationSourceViewModelBase result;
            // Only a non-zero Children.Count selects the group type; the Children collection
            // itself must not be null here.
            if (installationSource.Children.Count > 0)
            {
                // The factory delegate is created once, under _lockM05D04di with a re-check, and
                // is then reused for every group source.
                if (_rootM05D04di._singletonFuncM05D04di49 is null)
                {
                    lock (_lockM05D04di)
                    {
                        if (_rootM05D04di._singletonFuncM05D04di49 is null)
                        {
                            _rootM05D04di._singletonFuncM05D04di49 = new global::System.Func<global::QuareFen.AppCenter.Installations.InstallationSource, global::QuareFen.AppCenter.ViewModels.InstallationSourceViewModelBase, global::QuareFen.AppCenter.ViewModels.GroupInstallationSourceViewModel>((global::QuareFen.AppCenter.Installations.InstallationSource source, global::QuareFen.AppCenter.ViewModels.InstallationSourceViewModelBase parent) =>
                                {
                                    // Services are resolved each time the delegate runs, not when
                                    // it is created, so caching the delegate does not build the
                                    // installations manager, runner, provider or analytics service
                                    // up front.
                                    EnsureLoggerAdapterForInstallations();
                                    global::QuareFen.Core.Contracts.Interfaces.ILogger logger = _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40;
                                    // Field 50 is read without an Ensure call, so each view model
                                    // gets whatever delegate that field holds at the moment this
                                    // factory runs.
                                    global::System.Func<global::QuareFen.AppCenter.Installations.InstallationSource, global::QuareFen.AppCenter.ViewModels.InstallationSourceViewModelBase, global::QuareFen.AppCenter.ViewModels.InstallationSourceViewModelBase> childFactory = _rootM05D04di._singletonFuncM05D04di50;
                                    EnsureInstallationsManager();
                                    global::QuareFen.AppCenter.Installations.IInstallationsManager installationsManager = _rootM05D04di._singletonInstallationsManagerM05D04di42;
                                    // A new MainThreadDispatcher is created for each view model
                                    // and is not cached.
                                    global::QuareFen.Core.Contracts.Interfaces.IDispatcher dispatcher = new MainThreadDispatcher();
                                    EnsureExecutableRunner();
                                    global::QuareFen.AppCenter.ProcessManagement.IExecutableRunner executableRunner = _rootM05D04di._singletonExecutableRunnerM05D04di43;
                                    EnsurePrioritizedInstallationsProvider();
                                    global::QuareFen.AppCenter.Installations.IPrioritizedInstallationsProvider prioritizedInstallationsProvider = _rootM05D04di._singletonPrioritizedInstallationsProviderM05D04di46;
                                    // Ensuring the analytics service can pull in the analytics
                                    // client, configuration manager and data provider on the first
                                    // view model built.
                                    EnsureAnalyticsService();
                                    global::QuareFen.AppCenter.Analytics.IAnalyticsService analyticsService = _rootM05D04di._singletonAnalyticsServiceM05D04di79;
                                    // The package watcher is created once under the lock and
                                    // shared through field 80 by both view model factories.
                                    if (_rootM05D04di._singletonPackageWatcherM05D04di80 is null)
                                    {
                                        lock (_lockM05D04di)
                                        {
                                            if (_rootM05D04di._singletonPackageWatcherM05D04di80 is null)
                                            {
                                                _rootM05D04di._singletonPackageWatcherM05D04di80 = new global::QuareFen.Windows.Packages.PackageWatcher();
                                            }
                                        }
                                    }

                                    global::QuareFen.Windows.Packages.IPackageWatcher packageWatcher = _rootM05D04di._singletonPackageWatcherM05D04di80;
                                    // The protocol names provider follows the same double-checked
                                    // pattern and is shared through field 121.
                                    if (_rootM05D04di._singletonProtocolNamesProviderM05D04di121 is null)
                                    {
                                        lock (_lockM05D04di)
                                        {
                                            if (_rootM05D04di._singletonProtocolNamesProviderM05D04di121 is null)
                                            {
                                                _rootM05D04di._singletonProtocolNamesProviderM05D04di121 = new global::QuareFen.AppCenter.Installations.ProtocolNamesProvider();
                                            }
                                        }
                                    }

                                    global::QuareFen.AppCenter.Installations.IProtocolNamesProvider protocolNamesProvider = _rootM05D04di._singletonProtocolNamesProviderM05D04di121;
                                    // Eleven arguments are passed in a fixed order, and the leaf
                                    // factory below passes the same order, so a constructor change
                                    // in either view model type has to be matched in both
                                    // factories.
                                    return new global::QuareFen.AppCenter.ViewModels.GroupInstallationSourceViewModel(logger, source, parent, childFactory, installationsManager, dispatcher, executableRunner, prioritizedInstallationsProvider, analyticsService, packageWatcher, protocolNamesProvider);
                                });
                        }
                    }
                }

                // By this point field 49 has been filled, either by this call or by an earlier
                // one.
                groupFactory = _rootM05D04di._singletonFuncM05D04di49;
                result = groupFactory.Invoke(installationSource, parentInstallationSourceViewModel);
            }
            else
            {
                // The leaf factory mirrors the group factory step for step; it differs only in the
                // view model type it constructs.
                if (_rootM05D04di._singletonFuncM05D04di48 is null)
                {
                    lock (_lockM05D04di)
                    {
                        if (_rootM05D04di._singletonFuncM05D04di48 is null)
                        {
                            _rootM05D04di._singletonFuncM05D04di48 = new global::System.Func<global::QuareFen.AppCenter.Installations.InstallationSource, global::QuareFen.AppCenter.ViewModels.InstallationSourceViewModelBase, global::QuareFen.AppCenter.ViewModels.InstallationSourceViewModel>((global::QuareFen.AppCenter.Installations.InstallationSource source, global::QuareFen.AppCenter.ViewModels.InstallationSourceViewModelBase parent) =>
                                {
                                    EnsureLoggerAdapterForInstallations();
                                    global::QuareFen.Core.Contracts.Interfaces.ILogger logger = _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40;
                                    global::System.Func<global::QuareFen.AppCenter.Installations.InstallationSource, global::QuareFen.AppCenter.ViewModels.InstallationSourceViewModelBase, global::QuareFen.AppCenter.ViewModels.InstallationSourceViewModelBase> childFactory = _rootM05D04di._singletonFuncM05D04di50;
                                    EnsureInstallationsManager();
                                    global::QuareFen.AppCenter.Installations.IInstallationsManager installationsManager = _rootM05D04di._singletonInstallationsManagerM05D04di42;
                                    // As in the group factory, each leaf view model gets its own
                                    // dispatcher.
                                    global::QuareFen.Core.Contracts.Interfaces.IDispatcher dispatcher = new MainThreadDispatcher();
                                    EnsureExecutableRunner();
                                    global::QuareFen.AppCenter.ProcessManagement.IExecutableRunner executableRunner = _rootM05D04di._singletonExecutableRunnerM05D04di43;
                                    EnsurePrioritizedInstallationsProvider();
                                    global::QuareFen.AppCenter.Installations.IPrioritizedInstallationsProvider prioritizedInstallationsProvider = _rootM05D04di._singletonPrioritizedInstallationsProviderM05D04di46;
                                    EnsureAnalyticsService();
                                    global::QuareFen.AppCenter.Analytics.IAnalyticsService analyticsService = _rootM05D04di._singletonAnalyticsServiceM05D04di79;
                                    if (_rootM05D04di._singletonPackageWatcherM05D04di80 is null)
                                    {
                                        lock (_lockM05D04di)
                                        {
                                            if (_rootM05D04di._singletonPackageWatcherM05D04di80 is null)
                                            {
                                                _rootM05D04di._singletonPackageWatcherM05D04di80 = new global::QuareFen.Windows.Packages.PackageWatcher();
                                            }
                                        }
                                    }

                                    global::QuareFen.Windows.Packages.IPackageWatcher packageWatcher = _rootM05D04di._singletonPackageWatcherM05D04di80;
                                    if (_rootM05D04di._singletonProtocolNamesProviderM05D04di121 is null)
                                    {
                                        lock (_lockM05D04di)
                                        {
                                            if (_rootM05D04di._singletonProtocolNamesProviderM05D04di121 is null)
                                            {
                                                _rootM05D04di._singletonProtocolNamesProviderM05D04di121 = new global::QuareFen.AppCenter.Installations.ProtocolNamesProvider();
                                            }
                                        }
                                    }

                                    global::QuareFen.AppCenter.Installations.IProtocolNamesProvider protocolNamesProvider = _rootM05D04di._singletonProtocolNamesProviderM05D04di121;
                                    // Same argument list as the group view model, in the same
                                    // order.
                                    return new global::QuareFen.AppCenter.ViewModels.InstallationSourceViewModel(logger, source, parent, childFactory, installationsManager, dispatcher, executableRunner, prioritizedInstallationsProvider, analyticsService, packageWatcher, protocolNamesProvider);
                                });
                        }
                    }
                }

                global::System.Func<global::QuareFen.AppCenter.Installations.InstallationSource, global::QuareFen.AppCenter.ViewModels.InstallationSourceViewModelBase, global::QuareFen.AppCenter.ViewModels.InstallationSourceViewModel> sourceFactory = _rootM05D04di._singletonFuncM05D04di48;
                // The leaf result is assigned to the base-typed local, so both branches return
                // through one variable.
                result = sourceFactory.Invoke(installationSource, parentInstallationSourceViewModel);
            }

            return result;
        }

        /// <summary>
        /// Wraps the given view model in a new AdditionalInstallationSourceViewModel on each call.
        /// The UI descriptor provider is created once, under the lock with a re-check, and shared
        /// by every wrapper through field 111.
        /// </summary>
        private global::QuareFen.AppCenter.ViewModels.AdditionalInstallationSourceViewModel CreateAdditionalInstallationSourceViewModel(global::QuareFen.AppCenter.ViewModels.InstallationSourceViewModelBase installationSourceViewModelBase)
        {
            if (_rootM05D04di._singletonInstallationSourceUiDescriptorProviderM05D04di111 is null)
            {
                lock (_lockM05D04di)
                {
                    if (_rootM05D04di._singletonInstallationSourceUiDescriptorProviderM05D04di111 is null)
                    {
                        _rootM05D04di._singletonInstallationSourceUiDescriptorProviderM05D04di111 = new InstallationSourceUiDescriptorProvider();
                    }
                }
            }

            IInstallationSourceUiDescriptorProvider descriptorProvider = _rootM05D04di._singletonInstallationSourceUiDescriptorProviderM05D04di111;
            return new global::QuareFen.AppCenter.ViewModels.AdditionalInstallationSourceViewModel(installationSourceViewModelBase, descriptorProvider);
        }

        /// <summary>
        /// Builds a new progress accumulator over the given sources on every call, as the
        /// installations manager's factory does.
        /// </summary>
        private global::QuareFen.AppCenter.Installations.IInstallationProgressAccumulator CreateInstallationProgressAccumulator(global::System.Collections.Generic.IReadOnlyList<global::QuareFen.AppCenter.Installations.InstallationSource> installationSources)
        {
            // The accumulator is neither cached nor added to the disposal list.
            return new global::QuareFen.AppCenter.Installations.InstallationProgressAccumulator(installationSources);
        }

        /// <summary>
        /// Runs EnsureInstallConfigurationManager before reading field 64, so callers that use this
        /// accessor see the field filled rather than null.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private global::QuareFen.Configuration.Installer.IInstallConfigurationManager GetInstallConfigurationManager()
        {
            EnsureInstallConfigurationManager();
            global::QuareFen.Configuration.Installer.IInstallConfigurationManager installConfigurationManager = _rootM05D04di._singletonInstallConfigurationManagerM05D04di64;
            return installConfigurationManager;
        }

        /// <summary>
        /// Repeats the steps of EnsureTestConfiguration and writes the same fields 53, 54 and 55,
        /// so whichever of the two runs first creates the configuration and the other finds field
        /// 55 set and skips.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private void EnsureTestConfigurationForLoggerAdapter()
        {
            if (_rootM05D04di._singletonITestConfigurationM05D04di55 is null)
            {
                if (_rootM05D04di._singletonDeploymentContextM05D04di53 is null)
                {
                    _rootM05D04di._singletonDeploymentContextM05D04di53 = new global::QuareFen.Windows.DeploymentContext();
                }

                if (_rootM05D04di._singletonXDocumentLoaderM05D04di54 is null)
                {
                    // As in the other variant, the loader gets a NullLogger because the logger
                    // adapter is itself built from this configuration.
                    _rootM05D04di._singletonXDocumentLoaderM05D04di54 = new global::QuareFen.Configuration.XDocumentLoader(new global::QuareFen.Logging.NullLogger());
                }

                global::QuareFen.Windows.IDeploymentContext deploymentContext = _rootM05D04di._singletonDeploymentContextM05D04di53;
                global::QuareFen.Configuration.IXDocumentLoader documentLoader = _rootM05D04di._singletonXDocumentLoaderM05D04di54;
                string configurationPath = global::QuareFen.Windows.TestConfigurationPathProvider.GetConfigurationPath(deploymentContext.DeploymentType);
                global::QuareFen.Configuration.IXDocumentProvider documentProvider = new global::QuareFen.Configuration.ReloadingXDocumentProvider(documentLoader, configurationPath, default(global::System.Nullable<global::System.TimeSpan>));
                global::QuareFen.Configuration.ITestConfiguration testConfiguration = new global::QuareFen.Configuration.TestConfiguration(documentProvider);
                _rootM05D04di._singletonITestConfigurationM05D04di55 = testConfiguration;
            }
        }

        /// <summary>
        /// Same logic as EnsureMicrosoftLogger but reaches the test configuration through the
        /// ForLoggerAdapter variant. Both methods guard on field 39, so the logger is created and
        /// registered once by whichever runs first.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private void EnsureMicrosoftLoggerForLoggerAdapter()
        {
            if (_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39 is null)
            {
                EnsureTestConfigurationForLoggerAdapter();
                if (_rootM05D04di._singletonAppCenterLoggerFactoryM05D04di38 is null)
                {
                    _rootM05D04di._singletonAppCenterLoggerFactoryM05D04di38 = new AppCenterLoggerFactory();
                }

                global::QuareFen.Configuration.ITestConfiguration testConfiguration = _rootM05D04di._singletonITestConfigurationM05D04di55;
                IAppCenterLoggerFactory loggerFactory = _rootM05D04di._singletonAppCenterLoggerFactoryM05D04di38;
                _rootM05D04di._singletonMicrosoftLoggerImplM05D04di39 = loggerFactory.CreateLogger(testConfiguration);
                // The logger takes a disposal slot here only when this variant is the one that
                // creates it.
                _rootM05D04di._disposablesM05D04di[_rootM05D04di._disposeIndexM05D04di++] = _rootM05D04di._singletonMicrosoftLoggerImplM05D04di39;
            }
        }

        /// <summary>
        /// Creates the file-based install configuration data source in field 61 from the logger
        /// adapter and the install configuration data file path, with the two numeric arguments 100
        /// and 100.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private void EnsureFileInstallConfigurationDataSource()
        {
            if (_rootM05D04di._singletonFileInstallConfigurationDataSourceM05D04di61 is null)
            {
                global::QuareFen.Core.Contracts.Interfaces.ILogger logger;
                // The logger adapter is built inline if no earlier builder made it. Creating it
                // pulls in the Microsoft logger and, through that, the test configuration. The
                // payload builders below repeat the same block on field 40, so the first one to
                // run creates the adapter.
                if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 is null)
                {
                    EnsureMicrosoftLoggerForLoggerAdapter();
                    _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new global::QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
                }

                logger = _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40;
                // The data store below passes 100 and 10 for its last two arguments, so these
                // values are not shared between the two.
                _rootM05D04di._singletonFileInstallConfigurationDataSourceM05D04di61 = new global::QuareFen.Configuration.Installer.FileInstallConfigurationDataSource(logger, global::QuareFen.Constants.FilePathConstants.InstallConfigurationDataFilePath, 100, 100);
            }
        }

        /// <summary>
        /// Creates the JSON payload parser in field 99 from the logger adapter and telemetry,
        /// filling either field first if it is empty.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private void EnsureJsonPayloadParser()
        {
            if (_rootM05D04di._singletonJsonPayloadParserM05D04di99 is null)
            {
                if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 is null)
                {
                    EnsureMicrosoftLoggerForLoggerAdapter();
                    _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new global::QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
                }

                // Telemetry is the static MsTelemetry.Instance, cached in field 41 for every
                // builder that reads it.
                if (_rootM05D04di._singletonITelemetryM05D04di41 is null)
                {
                    _rootM05D04di._singletonITelemetryM05D04di41 = global::QuareFen.Telemetry.MsTelemetry.Instance;
                }

                _rootM05D04di._singletonJsonPayloadParserM05D04di99 = new global::QuareFen.AppCenter.Payload.JsonPayloadParser(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonITelemetryM05D04di41);
            }
        }

        /// <summary>
        /// Creates the signature payload reader in field 95 from the same logger adapter and
        /// telemetry pair.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private void EnsureSignaturePayloadReader()
        {
            if (_rootM05D04di._singletonSignaturePayloadReaderM05D04di95 is null)
            {
                if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 is null)
                {
                    EnsureMicrosoftLoggerForLoggerAdapter();
                    _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new global::QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
                }

                if (_rootM05D04di._singletonITelemetryM05D04di41 is null)
                {
                    _rootM05D04di._singletonITelemetryM05D04di41 = global::QuareFen.Telemetry.MsTelemetry.Instance;
                }

                _rootM05D04di._singletonSignaturePayloadReaderM05D04di95 = new global::QuareFen.AppCenter.Payload.SignaturePayloadReader(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonITelemetryM05D04di41);
            }
        }

        /// <summary>
        /// Creates the exe payload reader in field 96 from the same logger adapter and telemetry
        /// pair.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private void EnsureExePayloadReader()
        {
            if (_rootM05D04di._singletonExePayloadReaderM05D04di96 is null)
            {
                if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 is null)
                {
                    EnsureMicrosoftLoggerForLoggerAdapter();
                    _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new global::QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
                }

                if (_rootM05D04di._singletonITelemetryM05D04di41 is null)
                {
                    _rootM05D04di._singletonITelemetryM05D04di41 = global::QuareFen.Telemetry.MsTelemetry.Instance;
                }

                _rootM05D04di._singletonExePayloadReaderM05D04di96 = new global::QuareFen.AppCenter.Payload.ExePayloadReader(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonITelemetryM05D04di41);
            }
        }

        /// <summary>
        /// Creates the fallback payload reader in field 97 from the signature reader, the exe
        /// reader and the logger adapter, passed to the constructor in that order.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private void EnsureFallbackPayloadReader()
        {
            if (_rootM05D04di._singletonFallbackPayloadReaderM05D04di97 is null)
            {
                // Both readers must be ensured before the constructor reads fields 95 and 96.
                EnsureSignaturePayloadReader();
                EnsureExePayloadReader();
                // By now the reader builders have already filled field 40, so this check normally
                // finds the adapter present; it stays so that the method still works if those
                // reader fields were set by another path.
                if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 is null)
                {
                    EnsureMicrosoftLoggerForLoggerAdapter();
                    _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new global::QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
                }

                _rootM05D04di._singletonFallbackPayloadReaderM05D04di97 = new global::QuareFen.AppCenter.Payload.FallbackPayloadReader(_rootM05D04di._singletonSignaturePayloadReaderM05D04di95, _rootM05D04di._singletonExePayloadReaderM05D04di96, _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40);
            }
        }

        /// <summary>
        /// Creates the payload install configuration data source in field 98 from the logger
        /// adapter, telemetry, the JSON parser and the fallback reader. On a first call this fills
        /// fields 40, 41, 99, 95, 96 and 97, and fields 39 and 55 as well if the logger adapter did
        /// not exist yet.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private void EnsurePayloadInstallConfigurationDataSource()
        {
            if (_rootM05D04di._singletonPayloadInstallConfigurationDataSourceM05D04di98 is null)
            {
                if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 is null)
                {
                    EnsureMicrosoftLoggerForLoggerAdapter();
                    _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new global::QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
                }

                if (_rootM05D04di._singletonITelemetryM05D04di41 is null)
                {
                    _rootM05D04di._singletonITelemetryM05D04di41 = global::QuareFen.Telemetry.MsTelemetry.Instance;
                }

                // The logger adapter and telemetry are set before these calls, so the parser and
                // reader builders find fields 40 and 41 filled and skip their own inline creation.
                EnsureJsonPayloadParser();
                EnsureFallbackPayloadReader();
                _rootM05D04di._singletonPayloadInstallConfigurationDataSourceM05D04di98 = new global::QuareFen.AppCenter.Configuration.PayloadInstallConfigurationDataSource(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonITelemetryM05D04di41, _rootM05D04di._singletonJsonPayloadParserM05D04di99, _rootM05D04di._singletonFallbackPayloadReaderM05D04di97);
            }
        }

        /// <summary>
        /// Creates the file-based install configuration data store in field 62 from the logger
        /// adapter, a default data generator, the install configuration data file path and the
        /// numeric arguments 100 and 10.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private void EnsureFileInstallConfigurationDataStore()
        {
            if (_rootM05D04di._singletonFileInstallConfigurationDataStoreM05D04di62 is null)
            {
                global::QuareFen.Core.Contracts.Interfaces.ILogger logger;
                global::QuareFen.Data.IInstallConfigurationDataGenerator dataGenerator;
                if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 is null)
                {
                    EnsureMicrosoftLoggerForLoggerAdapter();
                    _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new global::QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
                }

                // The generator is built only when missing, and the product modules pair in field
                // 65 is filled from its constant just before, so the generator always receives a
                // set pair.
                if (_rootM05D04di._singletonDefaultInstallConfigurationDataGeneratorM05D04di63 is null)
                {
                    if (_rootM05D04di._singletonDefaultProductModulesPairM05D04di65 is null)
                    {
                        _rootM05D04di._singletonDefaultProductModulesPairM05D04di65 = global::QuareFen.Constants.InstallConfigurationDataConstants.AppCenterDefaultProductModulesPair;
                    }

                    _rootM05D04di._singletonDefaultInstallConfigurationDataGeneratorM05D04di63 = new global::QuareFen.Configuration.Installer.DefaultInstallConfigurationDataGenerator(_rootM05D04di._singletonDefaultProductModulesPairM05D04di65);
                }

                logger = _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40;
                dataGenerator = _rootM05D04di._singletonDefaultInstallConfigurationDataGeneratorM05D04di63;
                // The store uses the same file path as the file data source and the locked file
                // manager, so all three refer to one file.
                _rootM05D04di._singletonFileInstallConfigurationDataStoreM05D04di62 = new global::QuareFen.Configuration.Installer.FileInstallConfigurationDataStore(logger, dataGenerator, global::QuareFen.Constants.FilePathConstants.InstallConfigurationDataFilePath, 100, 10);
            }
        }
    }
}
