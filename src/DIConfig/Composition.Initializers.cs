/*
 * Lazily builds and caches a graph of singleton services on the shared _rootM05D04di object,
 * covering install configuration, GA4 analytics, package installation, WebView2 handling and
 * WinGet installers. Each initializer returns at once when its target field is already set;
 * otherwise it first builds what it needs, by calling other initializers or Ensure helpers, and
 * then constructs and stores its own object. Most initializers also create the shared logger
 * adapter, and several store MsTelemetry.Instance, so these end up shared by whichever runs first.
 * Three initializers take _lockM05D04di with a second null test; the rest do not lock. The install
 * configuration manager is reached through a factory delegate given to the data provider, and the
 * analytics client is recorded in the root's disposables array.
 */
using System;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using CommonServiceLocator;
using Microsoft.Extensions.Logging;
using Quarefen.GA4Analytics;
using QuareFen.AppCenter.Analytics;
using QuareFen.AppCenter.Configuration;
using QuareFen.AppCenter.Installations;
using QuareFen.Configuration.Installer;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Logging;
using QuareFen.PackageUpdater.Service;
using QuareFen.Platform;
using QuareFen.Windows;
using QuareFen.Windows.ABTests;
using QuareFen.Windows.Packages;
using Windows.Storage;
using Quarefen.GA4AnalyticsLegacy;
using QuareFen.Telemetry;

namespace QuareFen.AppCenter.DIConfig
{
    internal partial class Composition : IDisposable
    {
        /// <summary>
        /// Initializes the instance of the <see cref="IInstallConfigurationManager"/>.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void _initializeInstallConfigurationManager()
        {
            // Fast path: once the manager exists, the method returns without taking the lock, so
            // later calls through the resolve delegate cost only a null test.
            if (_rootM05D04di._singletonInstallConfigurationManagerM05D04di64 is null)
            {
                // This is the same lock object that the two WinGet initializers take, so only one
                // of these three bodies runs at a time.
                lock (_lockM05D04di)
                {
                    // A thread that waited on the lock finds the field already set by the thread
                    // that held it, and skips building a second manager.
                    if (_rootM05D04di._singletonInstallConfigurationManagerM05D04di64 is null)
                    {

                        // The adapter wraps the logger that EnsureMicrosoftLogger stores.
                        // Every initializer in this file repeats this block, so whichever runs
                        // first creates the shared adapter and the others reuse it.
                        if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 is null)
                        {
                            // The adapter constructor receives the field ending in 39 directly, so
                            // EnsureMicrosoftLogger has to run first and leave that field set.
                            EnsureMicrosoftLogger();
                            _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
                        }
                        // The manager constructor below reads the fields ending in 61, 98 and 62,
                        // so these three Ensure calls run first to prepare them.
                        EnsureFileInstallConfigurationDataSource();
                        EnsurePayloadInstallConfigurationDataSource();
                        EnsureFileInstallConfigurationDataStore();

                        // The generator is built only once; its product/modules pair comes from
                        // the field ending in 65 when that field is already set, and otherwise
                        // from the AppCenter constant.
                        if (_rootM05D04di._singletonDefaultInstallConfigurationDataGeneratorM05D04di63 is null)
                        {
                            if (_rootM05D04di._singletonDefaultProductModulesPairM05D04di65 is null)
                            {
                                // This pair is the generator's only input. A pair stored earlier
                                // by other code takes precedence, because the constant is assigned
                                // only while the field is null.
                                _rootM05D04di._singletonDefaultProductModulesPairM05D04di65 = Constants.InstallConfigurationDataConstants.AppCenterDefaultProductModulesPair;
                            }

                            _rootM05D04di._singletonDefaultInstallConfigurationDataGeneratorM05D04di63 = new DefaultInstallConfigurationDataGenerator(_rootM05D04di._singletonDefaultProductModulesPairM05D04di65);
                        }

                        // The named arguments show how the sources are mapped: the file data
                        // source becomes the global source, the payload source the payload source,
                        // and the file data store the global store.
                        _rootM05D04di._singletonInstallConfigurationManagerM05D04di64 =
                            new InstallConfigurationManager(
                                logger: _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40,
                                globalInstallConfigurationDataSource: _rootM05D04di._singletonFileInstallConfigurationDataSourceM05D04di61,
                                payloadInstallConfigurationDataSource: _rootM05D04di._singletonPayloadInstallConfigurationDataSourceM05D04di98,
                                globalInstallConfigurationDataStore: _rootM05D04di._singletonFileInstallConfigurationDataStoreM05D04di62,
                                installConfigurationDataGenerator: _rootM05D04di._singletonDefaultInstallConfigurationDataGeneratorM05D04di63);

                    }
                }
            }
        }

        /// <summary>
        /// Initializes the instance of the <see cref="IInstallConfigurationDataProvider"/>.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void _initializeInstallConfigurationDataProvider()
        {
            // Two fields are used: the one ending in 76 holds the constructed provider, and the
            // one ending in 77 is the field consumers read. It is set from 76, so both refer to
            // the same object.
            if (_rootM05D04di._singletonInstallConfigurationDataProviderM05D04di77 is null)
            {
                // The install configuration manager is not built on this path; the provider gets
                // only a delegate, so building the manager and its file sources waits until that
                // delegate is invoked.
                if (_rootM05D04di._singletonInstallConfigurationDataProviderM05D04di76 is null)
                {

                    // The method group binds to this Composition instance, so invoking the
                    // delegate initializes and returns the manager from the same root fields.
                    _rootM05D04di._singletonInstallConfigurationDataProviderM05D04di76 =
                        new InstallConfigurationDataProvider(new Func<IInstallConfigurationManager>(_resolveInstallConfigurationManager));
                }

                // Copying into the exposed field last means the outer null test sees a non-null
                // value only after the provider exists.
                _rootM05D04di._singletonInstallConfigurationDataProviderM05D04di77 = _rootM05D04di._singletonInstallConfigurationDataProviderM05D04di76;
            }
        }

        /// <summary>
        /// Gets the instance of the <see cref="IInstallConfigurationManager"/> for the factory delegate.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private IInstallConfigurationManager _resolveInstallConfigurationManager()
        {
            // Calling the initializer on every invocation is cheap after the first build because
            // of its unlocked null test. If construction throws, the exception reaches the caller
            // of the delegate and the field stays null.
            _initializeInstallConfigurationManager();
            return _rootM05D04di._singletonInstallConfigurationManagerM05D04di64;
        }

        /// <summary>
        /// Initializes the instance of the <see cref="IGA4AnalyticsAsync"/>.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void _initializeGA4AnalyticsAsync()
        {
            // Builds the GA4 analytics implementation without a lock. The deployment context comes
            // first because the analytics folder depends on it.
            if (_rootM05D04di._singletonGA4AnalyticsAsyncImplM05D04di73 is null)
            {
                // The deployment context is cached in the field ending in 53 and reused when
                // another part of the composition already created it.
                if (_rootM05D04di._singletonDeploymentContextM05D04di53 is null)
                {
                    _rootM05D04di._singletonDeploymentContextM05D04di53 = new DeploymentContext();
                }

                var deploymentContext = _rootM05D04di._singletonDeploymentContextM05D04di53;
                if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 is null)
                {
                    EnsureMicrosoftLogger();
                    _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
                }

                // The UI application activation object is created only if absent and passed to the
                // analytics implementation.
                if (_rootM05D04di._singletonUIApplicationActivationM05D04di72 is null)
                {
                    _rootM05D04di._singletonUIApplicationActivationM05D04di72 = new UIApplicationActivation();
                }

                // The folder name is derived from the deployment type. It is later combined with
                // the base path and "AppCenter"; for example, a Desktop deployment gives
                // LocalApplicationData, then this folder name, then AppCenter.
                var obnoVelFolderName = MsAppDataPathProvider.GetQuareFenFolderName(_rootM05D04di._singletonDeploymentContextM05D04di53.DeploymentType);
                string localObnoVelAppData;
                // Only SideLoading and Desktop are handled. Any other type throws
                // NotSupportedException before the field ending in 73 is set, so a later call
                // repeats the work while keeping the deployment context, logger adapter and
                // activation already stored.
                if (deploymentContext.DeploymentType == DeploymentType.SideLoading)
                {
                    // For SideLoading, the base is a "Local" folder under the package's
                    // LocalCacheFolder, taken from the WinRT ApplicationData API.
                    localObnoVelAppData = System.IO.Path.Combine(ApplicationData.Current.LocalCacheFolder.Path, "Local");
                }
                else if (deploymentContext.DeploymentType == DeploymentType.Desktop)
                {
                    // For Desktop, the base is the current user's local application data folder.
                    localObnoVelAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                }
                else throw new NotSupportedException();

                // The analytics folder path is only combined here, with no check that it exists.
                // It is the only location argument the implementation receives.
                _rootM05D04di._singletonGA4AnalyticsAsyncImplM05D04di73 =
                    new GA4AnalyticsAsyncImpl(
                        analyticsFolder: System.IO.Path.Combine(localObnoVelAppData, obnoVelFolderName, "AppCenter"),
                        logger: _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40,
                        applicationActivation: _rootM05D04di._singletonUIApplicationActivationM05D04di72);
            }
        }

        /// <summary>
        /// Initializes the instance of the <see cref="NicknamesToGAConfigurationConverter"/>.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void _initializeNicknamesToGAConfigurationConverter()
        {
            // Builds the converter without a lock. It needs an environment context, the logger
            // adapter and a default analytics configuration.
            if (_rootM05D04di._singletonNicknamesToGAConfigurationConverterM05D04di70 is null)
            {
                // EnvironmentContext is built from the test configuration, so
                // EnsureTestConfiguration must run before its constructor. It is called here
                // only when the context is still null.
                if (_rootM05D04di._singletonEnvironmentContextM05D04di56 is null)
                {
                    EnsureTestConfiguration();

                    // The environment context is cached in the field ending in 56. Other
                    // initializers that need it later reuse this instance, and it keeps the test
                    // configuration read at this moment.
                    _rootM05D04di._singletonEnvironmentContextM05D04di56 = new EnvironmentContext(_rootM05D04di._singletonITestConfigurationM05D04di55);
                }

                if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 is null)
                {
                    EnsureMicrosoftLogger();
                    _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
                }

                // The default analytics configuration falls back to the AppCenter constant only
                // when nothing has stored the field ending in 66 before.
                if (_rootM05D04di._singletonDefaultAnalyticsConfigurationM05D04di66 is null)
                {
                    _rootM05D04di._singletonDefaultAnalyticsConfigurationM05D04di66 = Constants.Analytics.DefaultAnalyticsConfigurations.AppCenter;
                }

                // The converter is stored last, so a failure in any step above leaves its field
                // null and the next call retries.
                _rootM05D04di._singletonNicknamesToGAConfigurationConverterM05D04di70 =
                    new NicknamesToGAConfigurationConverter(
                        environmentContext: _rootM05D04di._singletonEnvironmentContextM05D04di56,
                        logger: _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40,
                        defaultAnalyticsConfiguration: _rootM05D04di._singletonDefaultAnalyticsConfigurationM05D04di66);
            }
        }

        /// <summary>
        /// Initializes the instance of the <see cref="IAnalyticsClient"/>.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void _initializeAnalyticsClient()
        {
            // Builds the analytics client without a lock, after its five collaborators. Each
            // collaborator initializer returns at once if its object already exists.
            if (_rootM05D04di._singletonAnalyticsClientM05D04di74 is null)
            {
                { _initializeGA4AnalyticsAsync(); }
                // EnsureTestConfiguration is called here as well because the client reads the
                // field ending in 55 directly. The nicknames initializer calls it only when the
                // environment context is still null, and skips the call entirely if the converter
                // already exists.
                EnsureTestConfiguration();
                // This builds only the data provider; the install configuration manager stays
                // deferred behind its delegate.
                _initializeInstallConfigurationDataProvider();
                _initializeNicknamesToGAConfigurationConverter();

                // The stream-to-nicknames converter wraps the exposed provider field ending in 77.
                // The provider initializer call inside returns immediately here because that field
                // was set just above.
                if (_rootM05D04di._singletonAnalyticStreamToNicknamesConverterM05D04di71 is null)
                {
                    _initializeInstallConfigurationDataProvider();

                    _rootM05D04di._singletonAnalyticStreamToNicknamesConverterM05D04di71 = new AnalyticStreamToNicknamesConverter(_rootM05D04di._singletonInstallConfigurationDataProviderM05D04di77);
                }

                // The app version provider is cached in the field ending in 93 and reused if
                // present.
                if (_rootM05D04di._singletonAppVersionProviderM05D04di93 is null)
                {
                    _rootM05D04di._singletonAppVersionProviderM05D04di93 = new AppVersionProvider();
                }

                // The client takes the GA4 implementation as its analytics sink, together with the
                // test configuration, the provider and both converters.
                _rootM05D04di._singletonAnalyticsClientM05D04di74 =
                        new AnalyticsClient(
                            analytics: _rootM05D04di._singletonGA4AnalyticsAsyncImplM05D04di73,
                            testConfiguration: _rootM05D04di._singletonITestConfigurationM05D04di55,
                            installConfigurationDataProvider: _rootM05D04di._singletonInstallConfigurationDataProviderM05D04di77,
                            nicknamesToGAConverter: _rootM05D04di._singletonNicknamesToGAConfigurationConverterM05D04di70,
                            streamToNicknamesConverter: _rootM05D04di._singletonAnalyticStreamToNicknamesConverterM05D04di71,
                            appVersionProvider: _rootM05D04di._singletonAppVersionProviderM05D04di93);

                // The client is the only object this file records for disposal. The post-increment
                // stores it at the current _disposeIndexM05D04di and then advances the index; for
                // example, index 2 stores at slot 2 and leaves 3. Field 74 is set before this
                // step, so later calls skip the block and the client is not recorded twice.
                _rootM05D04di._disposablesM05D04di[_rootM05D04di._disposeIndexM05D04di++] = _rootM05D04di._singletonAnalyticsClientM05D04di74;
            }
        }

        /// <summary>
        /// Initializes the instance of the <see cref="ConfigurationManager"/>.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void _initializeConfigurationManager()
        {
            // Uses the same two-field pattern as the data provider. The field ending in 67 holds
            // the instance and the field ending in 68 is the one read by consumers.
            if (_rootM05D04di._singletonConfigurationManagerM05D04di68 is null)
            {
                if (_rootM05D04di._singletonConfigurationManagerM05D04di67 is null)
                {
                    _rootM05D04di._singletonConfigurationManagerM05D04di67 = new ConfigurationManager();
                }

                _rootM05D04di._singletonConfigurationManagerM05D04di68 = _rootM05D04di._singletonConfigurationManagerM05D04di67;
            }
        }

        /// <summary>
        /// Initializes the instance of the <see cref="QuareFen.AppCenter.Analytics.AnalyticsService"/>.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void _initializeAnalyticsService()
        {
            // Builds the analytics service without a lock. It combines the logger adapter, the
            // shared analytics client, the configuration manager and the install configuration
            // data provider.
            if (_rootM05D04di._singletonAnalyticsServiceM05D04di79 is null)
            {
                if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 is null)
                {
                    EnsureMicrosoftLogger();
                    _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
                }

                // Field 75 is set to the same client reference as 74, which is already registered
                // for disposal when it is built.
                if (_rootM05D04di._singletonAnalyticsClientM05D04di75 is null)
                {
                    // The client initializer is called only while the field ending in 75 is empty.
                    // If the field ending in 74 already exists, the initializer returns at once
                    // and the reference is simply copied.
                    _initializeAnalyticsClient();
                    _rootM05D04di._singletonAnalyticsClientM05D04di75 = _rootM05D04di._singletonAnalyticsClientM05D04di74;
                }

                // The configuration manager is passed to the service as its configuration
                // provider, and the install configuration data provider goes in through the
                // exposed field.
                _initializeConfigurationManager();
                _initializeInstallConfigurationDataProvider();

                _rootM05D04di._singletonAnalyticsServiceM05D04di79 = new AnalyticsService(
                        logger: _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40,
                        analyticsClient: _rootM05D04di._singletonAnalyticsClientM05D04di75,
                        configurationProvider: _rootM05D04di._singletonConfigurationManagerM05D04di68,
                        installConfigurationDataProvider: _rootM05D04di._singletonInstallConfigurationDataProviderM05D04di77);
            }
        }

        /// <summary>
        /// Initializes the instance of the <see cref="IAppxPackageReaderFactory"/>.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void _initializeAppxPackageReaderFactory()
        {

            // The package reader factory needs only the shared logger adapter and is built once
            // into the field ending in 86.
            if (_rootM05D04di._singletonAppxPackageReaderFactoryM05D04di86 is null)
            {
                if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 is null)
                {
                    EnsureMicrosoftLogger();
                    _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
                }

                _rootM05D04di._singletonAppxPackageReaderFactoryM05D04di86 = new AppxPackageReaderFactory(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40);
            }
        }
        /// <summary>
        /// Initializes the instance of the <see cref="IAppInstallerDependenciesProvider"/>.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void _initializeAppInstallerDependenciesProvider()
        {
            if (_rootM05D04di._singletonAppInstallerDependenciesProviderM05D04di85 is null)
            {
                if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 is null)
                {
                    EnsureMicrosoftLogger();
                    _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
                }

                // The reader factory must exist before construction, because the field ending in
                // 86 is passed straight to the provider.
                _initializeAppxPackageReaderFactory();

                // The manifest reader wraps an AsyncXDocumentLoader. Both are cached, in the
                // fields ending in 87 and 88, and reused if already set.
                if (_rootM05D04di._singletonAppxManifestReaderM05D04di87 is null)
                {
                    if (_rootM05D04di._singletonAsyncXDocumentLoaderM05D04di88 is null)
                    {
                        _rootM05D04di._singletonAsyncXDocumentLoaderM05D04di88 = new AsyncXDocumentLoader();
                    }

                    _rootM05D04di._singletonAppxManifestReaderM05D04di87 = new AppxManifestReader(_rootM05D04di._singletonAsyncXDocumentLoaderM05D04di88);
                }

                // The dependencies provider receives the logger adapter, the package reader
                // factory and the manifest reader, in that order.
                _rootM05D04di._singletonAppInstallerDependenciesProviderM05D04di85 =
                    new AppInstallerDependenciesProvider(
                        logger: _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40,
                        appxPackageReaderFactory: _rootM05D04di._singletonAppxPackageReaderFactoryM05D04di86,
                        appxManifestReader: _rootM05D04di._singletonAppxManifestReaderM05D04di87);
            }
        }

        /// <summary>
        /// Initializes the instance of the <see cref="IPackageDependenciesProvider"/>.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void _initializePackageDependenciesProvider()
        {
            // Builds the package dependencies provider without a lock, from the logger adapter,
            // telemetry and the app installer dependencies provider.
            if (_rootM05D04di._singletonPackageDependenciesProviderM05D04di84 is null)
            {
                if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 is null)
                {
                    EnsureMicrosoftLogger();
                    _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
                }
                if (_rootM05D04di._singletonITelemetryM05D04di41 is null)
                {
                    // The field ending in 41 keeps the MsTelemetry.Instance reference. The same
                    // conditional assignment appears in every initializer here that needs
                    // telemetry, so whichever runs first stores it.
                    _rootM05D04di._singletonITelemetryM05D04di41 = MsTelemetry.Instance;
                }

                // This call in turn builds the package reader factory, manifest reader and XML
                // loader if they are missing.
                _initializeAppInstallerDependenciesProvider();

                _rootM05D04di._singletonPackageDependenciesProviderM05D04di84 =
                    new PackageDependenciesProvider(
                        logger: _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40,
                        telemetry: _rootM05D04di._singletonITelemetryM05D04di41,
                        appInstallerDependenciesProvider: _rootM05D04di._singletonAppInstallerDependenciesProviderM05D04di85);
            }
        }

        /// <summary>
        /// Initializes the instance of the <see cref="IUpdateUriProvider"/>.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void _initializeUpdateUriProvider()
        {
            // The update URI provider reads the test configuration directly, so
            // EnsureTestConfiguration runs first regardless of which other objects exist.
            if (_rootM05D04di._singletonUpdateUriProviderM05D04di57 is null)
            {
                EnsureTestConfiguration();

                if (_rootM05D04di._singletonUpdateChannelTypeProviderM05D04di60 is null)
                {
                    // The channel type provider is created with the fixed "AppCenter" string and
                    // cached in the field ending in 60.
                    _rootM05D04di._singletonUpdateChannelTypeProviderM05D04di60 = new UpdateChannelTypeProvider("AppCenter");
                }
                if (_rootM05D04di._singletonClientVersionProviderM05D04di58 is null)
                {
                    _rootM05D04di._singletonClientVersionProviderM05D04di58 = new ClientVersionProvider();
                }
                // A NullPermileProvider is supplied as the permile provider and cached in the
                // field ending in 124.
                if (_rootM05D04di._singletonNullPermileProviderM05D04di124 is null)
                {
                    _rootM05D04di._singletonNullPermileProviderM05D04di124 = new NullPermileProvider();
                }

                _rootM05D04di._singletonUpdateUriProviderM05D04di57 =
                    new UpdateUriProvider(
                        configuration: _rootM05D04di._singletonITestConfigurationM05D04di55,
                        updateChannelTypeProvider: _rootM05D04di._singletonUpdateChannelTypeProviderM05D04di60,
                        clientVersionProvider: _rootM05D04di._singletonClientVersionProviderM05D04di58,
                        permileProvider: _rootM05D04di._singletonNullPermileProviderM05D04di124);
            }
        }

        /// <summary>
        /// Initializes the instance of the <see cref="IWebView2InstallationDetector"/>.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void _initializeWebView2InstallationDetector()
        {
            // The WebView2 installation detector needs only the logger adapter and telemetry, and
            // is built once into the field ending in 100.
            if (_rootM05D04di._singletonWebView2InstallationDetectorM05D04di100 is null)
            {
                if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 is null)
                {
                    EnsureMicrosoftLogger();
                    _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
                }
                if (_rootM05D04di._singletonITelemetryM05D04di41 is null)
                {
                    _rootM05D04di._singletonITelemetryM05D04di41 = MsTelemetry.Instance;
                }
                _rootM05D04di._singletonWebView2InstallationDetectorM05D04di100 = new WebView2InstallationDetector(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonITelemetryM05D04di41);
            }
        }

        /// <summary>
        /// Initializes the instance of the <see cref="IComInstanceProvider"/>.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void _initializeComInstanceProvider()
        {
            // The COM instance provider is shared: both the external package installer and the
            // WinGet installer read the field ending in 104, so it is built once for both.
            if (_rootM05D04di._singletonComInstanceProviderM05D04di104 is null)
            {
                if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 is null)
                {
                    EnsureMicrosoftLogger();
                    _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
                }

                _rootM05D04di._singletonComInstanceProviderM05D04di104 = new ComInstanceProvider(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40);
            }
        }

        /// <summary>
        /// Initializes the instance of the <see cref="IWebView2Installer"/>.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void _initializeWebView2Installer()
        {
            // The WebView2 installer depends only on the logger adapter.
            if (_rootM05D04di._singletonWebView2InstallerM05D04di105 is null)
            {
                if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 is null)
                {
                    EnsureMicrosoftLogger();
                    _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
                }

                _rootM05D04di._singletonWebView2InstallerM05D04di105 = new WebView2Installer(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40);
            }
        }

        /// <summary>
        /// Initializes the instance of the <see cref="IExternalPackageInstaller"/>.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void _initializeExternalPackageInstaller()
        {
            if (_rootM05D04di._singletonExternalPackageInstallerM05D04di103 is null)
            {
                // The COM provider and the WebView2 installer are initialized first because the
                // fields ending in 104 and 105 are passed directly to the constructor.
                _initializeComInstanceProvider();
                { _initializeWebView2Installer(); }

                if (_rootM05D04di._singletonITelemetryM05D04di41 is null)
                {
                    _rootM05D04di._singletonITelemetryM05D04di41 = MsTelemetry.Instance;
                }
                if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 is null)
                {
                    EnsureMicrosoftLogger();
                    _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
                }

                _rootM05D04di._singletonExternalPackageInstallerM05D04di103 =
                    new ExternalPackageInstaller(
                        comInstanceProvider: _rootM05D04di._singletonComInstanceProviderM05D04di104,
                        webView2Installer: _rootM05D04di._singletonWebView2InstallerM05D04di105,
                        telemetry: _rootM05D04di._singletonITelemetryM05D04di41,
                        logger: _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40);
            }
        }

        /// <summary>
        /// Initializes the instance of the <see cref="IExternalPackageInstallationManager"/>.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void _initializeExternalPackageInstallationManager()
        {
            if (_rootM05D04di._singletonExternalPackageInstallationManagerM05D04di102 is null)
            {
                // The installation detector wraps the WebView2 installation detector. That
                // initializer runs only when the field ending in 101 is still empty.
                if (_rootM05D04di._singletonExternalPackageInstallationDetectorM05D04di101 is null)
                {
                    { _initializeWebView2InstallationDetector(); }

                    _rootM05D04di._singletonExternalPackageInstallationDetectorM05D04di101 = new ExternalPackageInstallationDetector(_rootM05D04di._singletonWebView2InstallationDetectorM05D04di100);
                }

                // This call builds the COM provider and WebView2 installer too, if they are
                // missing.
                _initializeExternalPackageInstaller();

                if (_rootM05D04di._singletonITelemetryM05D04di41 is null)
                {
                    _rootM05D04di._singletonITelemetryM05D04di41 = MsTelemetry.Instance;
                }
                if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 is null)
                {
                    EnsureMicrosoftLogger();
                    _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
                }

                // The manager combines the detector and the installer, so it can both check for
                // and install external packages, with shared telemetry and logging.
                _rootM05D04di._singletonExternalPackageInstallationManagerM05D04di102 =
                    new ExternalPackageInstallationManager(
                        installationDetector: _rootM05D04di._singletonExternalPackageInstallationDetectorM05D04di101,
                        installer: _rootM05D04di._singletonExternalPackageInstallerM05D04di103,
                        telemetry: _rootM05D04di._singletonITelemetryM05D04di41,
                        logger: _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40);
            }
        }

        /// <summary>
        /// Initializes the instance of the <see cref="IPackageInstaller"/>.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void _initializePackageInstaller()
        {
            // Building the package installer pulls in most of the packaging graph: dependency
            // providers, appx readers, the update URI provider, the COM provider, and the WebView2
            // installer and detector.
            if (_rootM05D04di._singletonPackageInstallerM05D04di90 is null)
            {
                _initializePackageDependenciesProvider();

                if (_rootM05D04di._singletonAppInstallerDownloaderM05D04di59 is null)
                {
                    // The downloader is created once with a fixed identifying string and cached in
                    // the field ending in 59.
                    _rootM05D04di._singletonAppInstallerDownloaderM05D04di59 = new AppInstallerDownloader("QuareFen-Installer/1.0");
                }

                // Both initializers below return early if their objects exist, so calling them
                // after the dependencies provider builds only what is still missing.
                _initializeUpdateUriProvider();
                _initializeExternalPackageInstallationManager();

                if (_rootM05D04di._singletonITelemetryM05D04di41 is null)
                {
                    _rootM05D04di._singletonITelemetryM05D04di41 = MsTelemetry.Instance;
                }
                if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 is null)
                {
                    EnsureMicrosoftLogger();
                    _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
                }

                // Every dependency is read from its root field, which the calls above have filled,
                // unless one of them threw.
                _rootM05D04di._singletonPackageInstallerM05D04di90 =
                    new PackageInstaller(
                        packageDependenciesProvider: _rootM05D04di._singletonPackageDependenciesProviderM05D04di84,
                        appInstallerDownloader: _rootM05D04di._singletonAppInstallerDownloaderM05D04di59,
                        updateUriProvider: _rootM05D04di._singletonUpdateUriProviderM05D04di57,
                        externalPackageInstallationManager: _rootM05D04di._singletonExternalPackageInstallationManagerM05D04di102,
                        telemetry: _rootM05D04di._singletonITelemetryM05D04di41,
                        logger: _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40);
            }
        }

        /// <summary>
        /// Initializes the instance of the <see cref="IWinGetInstaller"/>.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void _initializeWinGetInstaller()
        {
            // Locked with the same pattern as the install configuration manager: an unlocked null
            // test, the shared lock, then a second null test.
            if (_rootM05D04di._singletonWinGetInstallerM05D04di106 is null)
            {
                lock (_lockM05D04di)
                {
                    if (_rootM05D04di._singletonWinGetInstallerM05D04di106 is null)
                    {
                        // The COM provider initializer does not lock, but here it runs under
                        // _lockM05D04di. A thread building the WinGet installer therefore cannot
                        // race a WinGet CLI build or the install configuration manager for the
                        // shared fields.
                        _initializeComInstanceProvider();

                        if (_rootM05D04di._singletonITelemetryM05D04di41 is null)
                        {
                            _rootM05D04di._singletonITelemetryM05D04di41 = MsTelemetry.Instance;
                        }
                        if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 is null)
                        {
                            EnsureMicrosoftLogger();
                            _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
                        }

                        // The WinGet installer shares the COM instance provider with the external
                        // package installer, rather than getting its own.
                        _rootM05D04di._singletonWinGetInstallerM05D04di106 =
                          new WinGetInstaller(
                              comInstanceProvider: _rootM05D04di._singletonComInstanceProviderM05D04di104,
                              telemetry: _rootM05D04di._singletonITelemetryM05D04di41,
                              logger: _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40);
                    }
                }
            }
        }

        /// <summary>
        /// Initializes the instance of the <see cref="WinGetCliInstaller"/>.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void _initializeWinGetCliInstaller()
        {
            // The CLI installer needs only telemetry and the logger adapter and has no COM
            // provider, yet it uses the same lock and double null test as the WinGet installer.
            if (_rootM05D04di._singletonWinGetCliInstallerM05D04di108 is null)
            {
                lock (_lockM05D04di)
                {
                    if (_rootM05D04di._singletonWinGetCliInstallerM05D04di108 is null)
                    {
                        if (_rootM05D04di._singletonITelemetryM05D04di41 is null)
                        {
                            _rootM05D04di._singletonITelemetryM05D04di41 = MsTelemetry.Instance;
                        }
                        if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 is null)
                        {
                            EnsureMicrosoftLogger();
                            _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
                        }

                        _rootM05D04di._singletonWinGetCliInstallerM05D04di108 =
                          new WinGetCliInstaller(
                              telemetry: _rootM05D04di._singletonITelemetryM05D04di41,
                              logger: _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40);
                    }
                }
            }
        }

    }

}
