/*
 * Lazily builds and caches the composition's singletons in fields on _rootM05D04di, each Ensure or
 * Get method creating an object only while its field still holds default, after first filling the
 * fields its constructor reads. Several of these methods check the field, take _lockM05D04di and
 * check again, so a thread that loses the race reuses the instance already stored. Shared
 * dependencies such as the logger adapter, environment context and telemetry come from those same
 * fields, so every consumer built after them gets the same instance. The static constructor
 * registers ten resolvers both in generic static slots and in a bucket table that ResolveM05D04di
 * scans by Type. Dispose clears every cached field under the lock, then disposes the tracked
 * objects outside it, so later calls rebuild fresh instances.
 */
namespace QuareFen.AppCenter.DIConfig
{
    using Pure.DI;
    using System;
    using System.Runtime.CompilerServices;
    using System.Threading;

    internal partial class Composition : IDisposable
    {
        /// <summary>
        /// Returns the shared QuareFen logger adapter, building it through EnsureLoggerAdapter on
        /// the first call and returning the cached field afterwards.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private QuareFen.Core.Contracts.Interfaces.ILogger GetLogger()
        {
            EnsureLoggerAdapter();
            return _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40;
        }

        /// <summary>
        /// Builds the GA4 analytics singleton once, after the deployment context, logger adapter
        /// and application activation it needs are in their fields. If the deployment type is
        /// neither SideLoading nor Desktop, the method throws before the analytics field is set, so
        /// a later call tries again. The three dependencies created before the throw stay cached.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void EnsureGA4Analytics()
        {
            if (_rootM05D04di._singletonGA4AnalyticsAsyncImplM05D04di73 == default)
            {
                if (_rootM05D04di._singletonDeploymentContextM05D04di53 == default)
                {
                    _rootM05D04di._singletonDeploymentContextM05D04di53 = new QuareFen.Windows.DeploymentContext();
                }

                EnsureLoggerAdapter();
                if (_rootM05D04di._singletonUIApplicationActivationM05D04di72 == default)
                {
                    _rootM05D04di._singletonUIApplicationActivationM05D04di72 = new Quarefen.GA4AnalyticsLegacy.UIApplicationActivation();
                }

                QuareFen.Windows.IDeploymentContext deploymentContext = _rootM05D04di._singletonDeploymentContextM05D04di53;
                QuareFen.Core.Contracts.Interfaces.ILogger logger = _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40;
                Quarefen.GA4Analytics.IApplicationActivation applicationActivation = _rootM05D04di._singletonUIApplicationActivationM05D04di72;
                // The folder name depends on the deployment type, so it can differ between a
                // sideloaded and a desktop install.
                var folderName = QuareFen.Windows.MsAppDataPathProvider.GetQuareFenFolderName(deploymentContext.DeploymentType);
                string baseFolder;
                // SideLoading uses a "Local" folder under the package's LocalCacheFolder, and
                // Desktop uses the user's LocalApplicationData folder. Any other deployment type
                // is rejected with NotSupportedException.
                if (deploymentContext.DeploymentType == QuareFen.Platform.DeploymentType.SideLoading)
                {
                    baseFolder = System.IO.Path.Combine(global::Windows.Storage.ApplicationData.Current.LocalCacheFolder.Path, "Local");
                }
                else if (deploymentContext.DeploymentType == QuareFen.Platform.DeploymentType.Desktop)
                {
                    baseFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                }
                else
                {
                    throw new NotSupportedException();
                }

                // With base folder B and folder name N, the analytics data goes to B\N\AppCenter.
                var analyticsFolder = System.IO.Path.Combine(baseFolder, folderName, "AppCenter");
                _rootM05D04di._singletonGA4AnalyticsAsyncImplM05D04di73 = new QuareFen.AppCenter.Analytics.GA4AnalyticsAsyncImpl(analyticsFolder, logger, applicationActivation);
            }
        }

        /// <summary>
        /// Builds the nicknames-to-GA configuration converter once from the environment context,
        /// the logger adapter and the default analytics configuration, creating each of them first
        /// if its field is still empty. This method takes no lock.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void EnsureNicknamesToGAConfigurationConverter()
        {
            if (_rootM05D04di._singletonNicknamesToGAConfigurationConverterM05D04di70 == default)
            {
                if (_rootM05D04di._singletonEnvironmentContextM05D04di56 == default)
                {
                    // EnvironmentContext is constructed from the test configuration field, so
                    // EnsureTestConfiguration has to run first or the constructor would receive
                    // default.
                    EnsureTestConfiguration();
                    _rootM05D04di._singletonEnvironmentContextM05D04di56 = new EnvironmentContext(_rootM05D04di._singletonITestConfigurationM05D04di55);
                }

                EnsureLoggerAdapter();
                if (_rootM05D04di._singletonDefaultAnalyticsConfigurationM05D04di66 == default)
                {
                    // The default analytics configuration is the AppCenter entry of the shared
                    // constants, stored once and reused by later reads of this field.
                    _rootM05D04di._singletonDefaultAnalyticsConfigurationM05D04di66 = QuareFen.Constants.Analytics.DefaultAnalyticsConfigurations.AppCenter;
                }

                var environmentContext = _rootM05D04di._singletonEnvironmentContextM05D04di56;
                var logger = _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40;
                var analyticsConfiguration = _rootM05D04di._singletonDefaultAnalyticsConfigurationM05D04di66;
                _rootM05D04di._singletonNicknamesToGAConfigurationConverterM05D04di70 = new QuareFen.AppCenter.Analytics.NicknamesToGAConfigurationConverter(environmentContext, logger, analyticsConfiguration);
            }
        }

        /// <summary>
        /// Builds the install configuration manager once, inside the double check on _lockM05D04di.
        /// It needs the logger, a file data source, a payload data source, a file data store and a
        /// default data generator. Calls such as EnsureLoggerAdapter take the same lock again, and
        /// C# Monitor locks are reentrant, so the nested calls do not block the thread that already
        /// holds it.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void EnsureInstallConfigurationManager()
        {
            if (_rootM05D04di._singletonInstallConfigurationManagerM05D04di64 == default)
            {
                lock (_lockM05D04di)
                {
                    if (_rootM05D04di._singletonInstallConfigurationManagerM05D04di64 == default)
                    {
                        EnsureLoggerAdapter();
                        if (_rootM05D04di._singletonFileInstallConfigurationDataSourceM05D04di61 == default)
                        {
                            EnsureLoggerAdapter();
                            var sourceLogger = _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40;
                            // The file data source reads from the install configuration path
                            // constant and takes its own reference to the logger adapter.
                            _rootM05D04di._singletonFileInstallConfigurationDataSourceM05D04di61 = new QuareFen.Configuration.Installer.FileInstallConfigurationDataSource(sourceLogger, QuareFen.Constants.FilePathConstants.InstallConfigurationDataFilePath, 100, 100);
                        }

                        // These two calls fill the payload source and store fields that are read
                        // further down. Without them, the manager would be constructed with
                        // default values.
                        EnsurePayloadInstallConfigurationDataSource();
                        EnsureFileInstallConfigurationDataStore();
                        if (_rootM05D04di._singletonDefaultInstallConfigurationDataGeneratorM05D04di63 == default)
                        {
                            // The generator is built from the AppCenter default product-modules
                            // pair, which is cached in its own field first.
                            if (_rootM05D04di._singletonDefaultProductModulesPairM05D04di65 == default)
                            {
                                _rootM05D04di._singletonDefaultProductModulesPairM05D04di65 = QuareFen.Constants.InstallConfigurationDataConstants.AppCenterDefaultProductModulesPair;
                            }

                            _rootM05D04di._singletonDefaultInstallConfigurationDataGeneratorM05D04di63 = new QuareFen.Configuration.Installer.DefaultInstallConfigurationDataGenerator(_rootM05D04di._singletonDefaultProductModulesPairM05D04di65);
                        }

                        var logger = _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40;
                        var fileSource = _rootM05D04di._singletonFileInstallConfigurationDataSourceM05D04di61;
                        var payloadSource = _rootM05D04di._singletonPayloadInstallConfigurationDataSourceM05D04di98;
                        var store = _rootM05D04di._singletonFileInstallConfigurationDataStoreM05D04di62;
                        var generator = _rootM05D04di._singletonDefaultInstallConfigurationDataGeneratorM05D04di63;
                        _rootM05D04di._singletonInstallConfigurationManagerM05D04di64 = new QuareFen.AppCenter.Configuration.InstallConfigurationManager(logger, fileSource, payloadSource, store, generator);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the install configuration data provider once and stores the same instance in two
        /// fields, so code reading either field sees one object. This method takes no lock.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void EnsureInstallConfigurationDataProvider()
        {
            if (_rootM05D04di._singletonInstallConfigurationDataProviderM05D04di77 == default)
            {
                if (_rootM05D04di._singletonInstallConfigurationDataProviderM05D04di76 == default)
                {
                    // The provider gets a delegate bound to GetInstallConfigurationManager instead
                    // of a manager instance, so this method does not itself build the manager or
                    // its data sources.
                    System.Func<QuareFen.Configuration.Installer.IInstallConfigurationManager> managerFactory = GetInstallConfigurationManager;
                    _rootM05D04di._singletonInstallConfigurationDataProviderM05D04di76 = new QuareFen.AppCenter.Configuration.InstallConfigurationDataProvider(managerFactory);
                }

                // This copies a reference, not a new object, so both fields point at the provider
                // created above.
                _rootM05D04di._singletonInstallConfigurationDataProviderM05D04di77 = _rootM05D04di._singletonInstallConfigurationDataProviderM05D04di76;
            }
        }

        /// <summary>
        /// Returns the shared telemetry object, which is MsTelemetry.Instance. The first caller
        /// stores it in the field inside the double check on _lockM05D04di, and later calls skip
        /// the lock.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private QuareFen.Telemetry.ITelemetry GetTelemetry()
        {
            if (_rootM05D04di._singletonITelemetryM05D04di41 == default)
            {
                lock (_lockM05D04di)
                {
                    if (_rootM05D04di._singletonITelemetryM05D04di41 == default)
                    {
                        _rootM05D04di._singletonITelemetryM05D04di41 = QuareFen.Telemetry.MsTelemetry.Instance;
                    }
                }
            }

            return _rootM05D04di._singletonITelemetryM05D04di41;
        }

        /// <summary>
        /// Returns the cached locked-file manager after EnsureLockedFileManager has filled its
        /// field.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private QuareFen.AppCenter.IO.ILockedFileManager GetLockedFileManager()
        {
            EnsureLockedFileManager();
            return _rootM05D04di._singletonLockedFileManagerM05D04di82;
        }

        /// <summary>
        /// Builds the app resources provider once, inside the double check on _lockM05D04di. It
        /// wraps the single AppCenter resource manager in a read-only list and passes it along with
        /// the environment context and telemetry.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private QuareFen.Wpf.IAppResourcesProvider GetAppResourcesProvider()
        {
            if (_rootM05D04di._singletonAppResourcesProviderM05D04di126 == default)
            {
                lock (_lockM05D04di)
                {
                    if (_rootM05D04di._singletonAppResourcesProviderM05D04di126 == default)
                    {
                        if (_rootM05D04di._singletonAppCenterResourceManagerM05D04di125 == default)
                        {
                            _rootM05D04di._singletonAppCenterResourceManagerM05D04di125 = new AppCenterResourceManager();
                        }

                        // The list always has exactly one entry, the AppCenter resource manager
                        // cached just above.
                        var resourceManagers = new QuareFen.Core.Contracts.Interfaces.IResourceManager[] { _rootM05D04di._singletonAppCenterResourceManagerM05D04di125 };
                        var resourceManagerList = new System.Collections.ObjectModel.ReadOnlyCollection<QuareFen.Core.Contracts.Interfaces.IResourceManager>(resourceManagers);
                        // The environment context field is shared with the nicknames converter
                        // path. Whichever path runs first creates it, and the other reuses it.
                        if (_rootM05D04di._singletonEnvironmentContextM05D04di56 == default)
                        {
                            EnsureTestConfiguration();
                            _rootM05D04di._singletonEnvironmentContextM05D04di56 = new EnvironmentContext(_rootM05D04di._singletonITestConfigurationM05D04di55);
                        }

                        // Telemetry is assigned directly here rather than through GetTelemetry.
                        // The result is the same MsTelemetry.Instance, stored in the same field
                        // while the lock is already held.
                        if (_rootM05D04di._singletonITelemetryM05D04di41 == default)
                        {
                            _rootM05D04di._singletonITelemetryM05D04di41 = QuareFen.Telemetry.MsTelemetry.Instance;
                        }

                        IEnvironmentContext environmentContext = _rootM05D04di._singletonEnvironmentContextM05D04di56;
                        _rootM05D04di._singletonAppResourcesProviderM05D04di126 = new QuareFen.Wpf.AppResourcesProvider(resourceManagerList, environmentContext, _rootM05D04di._singletonITelemetryM05D04di41);
                    }
                }
            }

            return _rootM05D04di._singletonAppResourcesProviderM05D04di126;
        }

        /// <summary>
        /// Creates the QuareFen logger adapter once, inside the double check on _lockM05D04di. Most
        /// Ensure methods in this class call it before reading the adapter field.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void EnsureLoggerAdapter()
        {
            if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == default)
            {
                lock (_lockM05D04di)
                {
                    if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == default)
                    {
                        // The adapter wraps the Microsoft logger field, so EnsureMicrosoftLogger
                        // must fill that field before it is read on the next line.
                        EnsureMicrosoftLogger();
                        Microsoft.Extensions.Logging.ILogger microsoftLogger = _rootM05D04di._singletonMicrosoftLoggerImplM05D04di39;
                        // Every QuareFen ILogger handed out wraps this single
                        // Microsoft.Extensions.Logging logger.
                        _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFen.Logging.QuareFenLoggerAdapter(microsoftLogger);
                    }
                }
            }
        }

        /// <summary>
        /// Looks up a resolver by Type in the bucket table, starting just after the given index and
        /// scanning up to, but not including, index plus _bucketSizeM05D04di. For example, with
        /// index 4 and bucket size 3, finishIndex is 7 and only slots 5 and 6 are compared. Keys
        /// are matched by Type equality, and the first match resolves with the tag. If no key
        /// matches, an InvalidOperationException is thrown that names the tag and the type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object ResolveM05D04di(Type type, object tag, int index)
        {
            var finishIndex = index + _bucketSizeM05D04di;
            while (++index < finishIndex)
            {
                ref var pair = ref _bucketsM05D04di[index];
                if (pair.Key == type)
                {
                    return pair.Value.ResolveByTag(this, tag);
                }
            }

            throw new InvalidOperationException($"{CannotResolveMessageM05D04di} \"{tag}\" {OfTypeMessageM05D04di} {type}.");
        }

        /// <summary>
        /// Runs once per process before the first use of Composition. Each resolver is stored in
        /// the generic static slot for its type, for lookups where the type is known at compile
        /// time, and is also added to the bucket table for lookups by Type at run time.
        /// </summary>
        static Composition()
        {
            var resolver0 = new ResolverM05D04di_0000();
            ResolverM05D04di<Bootstrapper>.Value = resolver0;
            var resolver1 = new ResolverM05D04di_0001();
            ResolverM05D04di<QuareFen.Core.Contracts.Interfaces.ILogger>.Value = resolver1;
            var resolver2 = new ResolverM05D04di_0002();
            ResolverM05D04di<QuareFen.Telemetry.ITelemetry>.Value = resolver2;
            var resolver3 = new ResolverM05D04di_0003();
            ResolverM05D04di<QuareFen.AppCenter.ViewModels.MainWindowViewModel>.Value = resolver3;
            var resolver4 = new ResolverM05D04di_0004();
            ResolverM05D04di<QuareFen.AppCenter.Analytics.AnalyticsClient>.Value = resolver4;
            var resolver5 = new ResolverM05D04di_0005();
            ResolverM05D04di<QuareFen.AppCenter.Installations.IAutoInstallationsProvider>.Value = resolver5;
            var resolver6 = new ResolverM05D04di_0006();
            ResolverM05D04di<IAppVersionProvider>.Value = resolver6;
            var resolver7 = new ResolverM05D04di_0007();
            ResolverM05D04di<IInstallationSourceUiDescriptorProvider>.Value = resolver7;
            var resolver8 = new ResolverM05D04di_0008();
            ResolverM05D04di<IInstallationErrorInfoProvider>.Value = resolver8;
            var resolver9 = new ResolverM05D04di_0009();
            ResolverM05D04di<IUserFlowProvider>.Value = resolver9;
            // The table is built from the ten type-resolver pairs shown. Create also reports the
            // bucket size, which ResolveM05D04di uses as its scan width.
            _bucketsM05D04di = Buckets<IResolver<Composition, object>>.Create(20u, out uint bucketSizeM05D04di, new Pair<IResolver<Composition, object>>[] { new Pair<IResolver<Composition, object>>(typeof(Bootstrapper), resolver0), new Pair<IResolver<Composition, object>>(typeof(QuareFen.Core.Contracts.Interfaces.ILogger), resolver1), new Pair<IResolver<Composition, object>>(typeof(QuareFen.Telemetry.ITelemetry), resolver2), new Pair<IResolver<Composition, object>>(typeof(QuareFen.AppCenter.ViewModels.MainWindowViewModel), resolver3), new Pair<IResolver<Composition, object>>(typeof(QuareFen.AppCenter.Analytics.AnalyticsClient), resolver4), new Pair<IResolver<Composition, object>>(typeof(QuareFen.AppCenter.Installations.IAutoInstallationsProvider), resolver5), new Pair<IResolver<Composition, object>>(typeof(IAppVersionProvider), resolver6), new Pair<IResolver<Composition, object>>(typeof(IInstallationSourceUiDescriptorProvider), resolver7), new Pair<IResolver<Composition, object>>(typeof(IInstallationErrorInfoProvider), resolver8), new Pair<IResolver<Composition, object>>(typeof(IUserFlowProvider), resolver9) });
            _bucketSizeM05D04di = (int)bucketSizeM05D04di;
        }

        /// <summary>
        /// Under _lockM05D04di, takes the tracked disposables and their count, installs an empty
        /// array of 7 slots, and sets every cached singleton field to null. Any Ensure or Get call
        /// after this builds new instances.
        /// </summary>
        public void Dispose()
        {
            int j;
            object[] disposables;
            // Monitor.Enter paired with Exit in the finally block releases the lock even if a step
            // inside throws.
            Monitor.Enter(_lockM05D04di);
            try
            {
                // Reading the count and the array, then resetting both, inside the lock means each
                // tracked object is handed to exactly one Dispose call.
                j = _disposeIndexM05D04di;
                _disposeIndexM05D04di = 0;
                disposables = _disposablesM05D04di;
                _disposablesM05D04di = new object[7];
                _singletonUserFlowProviderM05D04di117 = null;
                _singletonInstallConfigurationDataProviderM05D04di77 = null;
                _singletonInstallConfigurationDataProviderM05D04di76 = null;
                _singletonInstallConfigurationManagerM05D04di64 = null;
                _singletonQuareFenLoggerAdapterM05D04di40 = null;
                _singletonFileInstallConfigurationDataSourceM05D04di61 = null;
                _singletonPayloadInstallConfigurationDataSourceM05D04di98 = null;
                _singletonFileInstallConfigurationDataStoreM05D04di62 = null;
                _singletonDefaultInstallConfigurationDataGeneratorM05D04di63 = null;
                _singletonDefaultProductModulesPairM05D04di65 = null;
                _singletonMicrosoftLoggerImplM05D04di39 = null;
                _singletonITestConfigurationM05D04di55 = null;
                _singletonAppCenterLoggerFactoryM05D04di38 = null;
                _singletonDeploymentContextM05D04di53 = null;
                _singletonXDocumentLoaderM05D04di54 = null;
                _singletonITelemetryM05D04di41 = null;
                _singletonJsonPayloadParserM05D04di99 = null;
                _singletonFallbackPayloadReaderM05D04di97 = null;
                _singletonSignaturePayloadReaderM05D04di95 = null;
                _singletonExePayloadReaderM05D04di96 = null;
                _singletonInstallationErrorInfoProviderM05D04di116 = null;
                _singletonInstallationSourceUiDescriptorProviderM05D04di111 = null;
                _singletonAppVersionProviderM05D04di93 = null;
                _singletonAutoInstallationsProviderM05D04di83 = null;
                _singletonConfigurationManagerM05D04di68 = null;
                _singletonConfigurationManagerM05D04di67 = null;
                _singletonAnalyticsClientM05D04di74 = null;
                _singletonGA4AnalyticsAsyncImplM05D04di73 = null;
                _singletonNicknamesToGAConfigurationConverterM05D04di70 = null;
                _singletonAnalyticStreamToNicknamesConverterM05D04di71 = null;
                _singletonEnvironmentContextM05D04di56 = null;
                _singletonDefaultAnalyticsConfigurationM05D04di66 = null;
                _singletonUIApplicationActivationM05D04di72 = null;
                _singletonMainWindowViewModelM05D04di47 = null;
                _singletonInstallationsManagerM05D04di42 = null;
                _singletonFuncM05D04di50 = null;
                _singletonAnalyticsServiceM05D04di79 = null;
                _singletonActionQueueM05D04di45 = null;
                _singletonPackageWatcherM05D04di80 = null;
                _singletonInstallationErrorTypeProviderM05D04di94 = null;
                _singletonImageProviderM05D04di115 = null;
                _singletonFuncM05D04di118 = null;
                _singletonFuncM05D04di120 = null;
                _singletonInstallConfigurationDataUpdaterM05D04di123 = null;
                _singletonDefaultAppExtensionDialogServiceM05D04di128 = null;
                _singletonAppLauncherM05D04di129 = null;
                _singletonExecutableRunnerM05D04di43 = null;
                _singletonProtocolNamesProviderM05D04di121 = null;
                _singletonProductNameProviderM05D04di122 = null;
                _singletonAnalyticsClientM05D04di75 = null;
                _singletonFullTrustProcessLauncherM05D04di127 = null;
                _singletonLockedFileManagerM05D04di82 = null;
                _singletonInstallConfigurationDataProviderM05D04di78 = null;
                _singletonFileWriteLockFactoryM05D04di81 = null;
                _singletonImageDownloaderM05D04di114 = null;
                _singletonImageUrisProviderM05D04di113 = null;
                _singletonSideLoadingPolicyCheckerM05D04di112 = null;
                _singletonFuncM05D04di49 = null;
                _singletonFuncM05D04di48 = null;
                _singletonPrioritizedInstallationsProviderM05D04di46 = null;
                _singletonInstallationSourcesProviderM05D04di44 = null;
                _singletonPackageInstallerM05D04di90 = null;
                _singletonInstallationSourcesBuilderM05D04di119 = null;
                _singletonABTestWinGetInstallerM05D04di110 = null;
                _singletonFuncM05D04di107 = null;
                _singletonFuncM05D04di109 = null;
                _singletonWinGetCliInstallerM05D04di108 = null;
                _singletonWinGetInstallerM05D04di106 = null;
                _singletonComInstanceProviderM05D04di104 = null;
                _singletonPackageDependenciesProviderM05D04di84 = null;
                _singletonAppInstallerDownloaderM05D04di59 = null;
                _singletonUpdateUriProviderM05D04di57 = null;
                _singletonExternalPackageInstallationManagerM05D04di102 = null;
                _singletonExternalPackageInstallationDetectorM05D04di101 = null;
                _singletonExternalPackageInstallerM05D04di103 = null;
                _singletonWebView2InstallerM05D04di105 = null;
                _singletonWebView2InstallationDetectorM05D04di100 = null;
                _singletonUpdateChannelTypeProviderM05D04di60 = null;
                _singletonClientVersionProviderM05D04di58 = null;
                _singletonNullPermileProviderM05D04di124 = null;
                _singletonAppInstallerDependenciesProviderM05D04di85 = null;
                _singletonAppxPackageReaderFactoryM05D04di86 = null;
                _singletonAppxManifestReaderM05D04di87 = null;
                _singletonAsyncXDocumentLoaderM05D04di88 = null;
                _singletonProductionPackageInfoProviderM05D04di92 = null;
                _singletonBootstrapperM05D04di35 = null;
                _singletonConfigurationManagerM05D04di69 = null;
                _singletonAppResourcesProviderM05D04di126 = null;
                _singletonAppCenterResourceManagerM05D04di125 = null;
            }
            finally
            {
                Monitor.Exit(_lockM05D04di);
            }

            // Disposes outside the lock, from the last tracked entry back to the first, so no
            // Dispose call runs while _lockM05D04di is held. Only the first j slots of the old
            // array are visited. Entries that are not IDisposable are skipped, and exceptions are
            // caught and ignored so one failing object does not stop the rest from being disposed.
            while (j-- > 0)
            {
                if (!(disposables[j] is IDisposable disposable)) continue;
                try
                {
                    disposable.Dispose();
                }
                catch (Exception)
                {
                    // ignored
                }
            }
        }
    }
}
