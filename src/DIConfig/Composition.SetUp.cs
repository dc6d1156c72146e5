/*
 * Declares the AppCenter process's dependency graph for Pure.DI as one setup chain. Each service
 * contract is bound to an implementation, nearly always as a singleton, and types such as
 * Bootstrapper, ILogger, MainWindowViewModel and AnalyticsClient are marked as roots the
 * Composition exposes. Most bindings let the library call constructors. Factory lambdas are used
 * where a value must be computed, for example the logger built from the test configuration, the
 * analytics folder chosen by deployment type, and the stores tied to the install configuration
 * file. Several interfaces forward to one concrete singleton so that they share state, and Func
 * bindings let view models and installers be created or fetched on demand.
 */
using System;
using System.Collections.Generic;
using System.IO;

using QuareFen.AppCenter.Analytics;
using QuareFen.AppCenter.ProcessManagement;
using QuareFen.AppCenter.Configuration;
using QuareFen.AppCenter.Installations;
using QuareFen.AppCenter.IO;
using QuareFen.AppCenter.Payload;
using QuareFen.AppCenter.ViewModels;
using QuareFen.Configuration;
using QuareFen.Configuration.Installer;
using QuareFen.Constants;
using QuareFen.Constants.Analytics;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Data;
using QuareFen.Diagnostics;
using QuareFen.Logging;
using QuareFen.PackageUpdater.Service;
using QuareFen.Platform;
using QuareFen.Telemetry;
using QuareFen.Windows;
using QuareFen.Windows.ABTests;
using QuareFen.Windows.Diagnostics;
using QuareFen.Windows.Packages;
using QuareFen.Wpf;
using Quarefen.GA4Analytics;
using Quarefen.GA4AnalyticsLegacy;

using Pure.DI;

using UIApplicationActivation = Quarefen.GA4AnalyticsLegacy.UIApplicationActivation;

// ReSharper disable ArrangeNamespaceBody
// ReSharper disable NamespaceStyle.Valid

namespace QuareFen.AppCenter.DIConfig
{
    // Generator: https://github.com/DevTeam/Pure.DI
    // ReSharper disable once ArrangeTypeModifiers
    // ReSharper disable once ArrangeNamespaceBody
    partial class Composition
    {
        /// <summary>
        /// Each Bind/As/To group maps a contract to its producer. Lifetime.Singleton keeps one
        /// instance per binding, so every consumer of, say, IInstallationsManager gets the same
        /// object. IDispatcher and IProcessLauncher have no As call, so they take the default
        /// lifetime instead. Root entries mark what the composition exposes; every other binding is
        /// reached only as a dependency of those roots or of other bindings.
        /// </summary>
        private void Setup() =>
            // Singletons
            DI.Setup(nameof(Composition), CompositionKind.Internal)
                // Root helper
                .Bind<Bootstrapper>()
                    .As(Lifetime.Singleton)
                    .To<Bootstrapper>()
                .Root<Bootstrapper>("")

                // Process registry
                .Bind<IProcessRegistryFactory>()
                    .As(Lifetime.Singleton)
                    .To<ProcessRegistryFactory>()
                .Bind<IProcessRegistry>()
                    .As(Lifetime.Singleton)
                    .To<IProcessRegistry>(ctx =>
                    {
                        // The registry comes from the factory instead of being constructed by the
                        // container, so the process identity has to be supplied here in code.
                        ctx.Inject<IProcessRegistryFactory>(out var factory);
                        // Both the process type and the name passed here mark the registry as
                        // belonging to the AppCenter process.
                        var id = new ProcessIdentification(ProcessType.AppCenter, "AppCenter");
                        return factory.CreateProcessRegistry(id);
                    })

                // Logging

                // AppCenter logging
                .Bind<IAppCenterLoggerFactory>()
                    .As(Lifetime.Singleton)
                    .To<AppCenterLoggerFactory>()
                .Bind<MicrosoftLoggerImpl>()
                    .As(Lifetime.Singleton)
                    .To<MicrosoftLoggerImpl>(ctx =>
                    {
                        // The logger depends on ITestConfiguration. That in turn needs
                        // IDeploymentContext and IXDocumentLoader, so resolving the first logger
                        // also resolves that whole chain.
                        ctx.Inject<ITestConfiguration>(out var configuration);
                        ctx.Inject<IAppCenterLoggerFactory>(out var factory);
                        // This MicrosoftLoggerImpl singleton is wrapped into ILogger below. Code
                        // that asks for ILogger and code that asks for MicrosoftLoggerImpl
                        // therefore end up on one underlying logger.
                        return factory.CreateLogger(configuration);
                    })
            .Bind<ILogger>()
                    .As(Lifetime.Singleton)
                    .To<QuareFenLoggerAdapter>(ctx =>
                    {
                        // Consumers of ILogger receive the adapter, not MicrosoftLoggerImpl
                        // itself. Because the ILogger binding is a singleton, only one adapter
                        // wraps the shared logger.
                        ctx.Inject<MicrosoftLoggerImpl>(out var microsoftLogger);
                        return new QuareFenLoggerAdapter(microsoftLogger);
                    })
                .Root<ILogger>("")


                // Telemetry
                .Bind<ITelemetry>()
                    .As(Lifetime.Singleton)
                    .To<ITelemetry>(ctx => MsTelemetry.Instance)
                .Root<ITelemetry>("")


                // Components
                .Bind<IInstallationsManager>()
                    .As(Lifetime.Singleton)
                    .To<InstallationsManager>()
                .Bind<IExecutableRunner>()
                    .As(Lifetime.Singleton)
                    .To<ExecutableRunner>()
                .Bind<IInstallationSourcesProvider>()
                    .As(Lifetime.Singleton)
                    .To<InstallationSourcesProvider>()
                .Bind<IActionQueue>()
                    .As(Lifetime.Singleton)
                    .To<ActionQueue>()
                .Bind<IPrioritizedInstallationsProvider>()
                    .As(Lifetime.Singleton)
                    .To<PrioritizedInstallationsProvider>()


                // View models
                .Bind<MainWindowViewModel>()
                    .As(Lifetime.Singleton)
                    .To<MainWindowViewModel>()
                .Root<MainWindowViewModel>("")

                .Bind<Func<InstallationSource, InstallationSourceViewModelBase, InstallationSourceViewModel>>()
                    .As(Lifetime.Singleton)
                    .To<Func<InstallationSource, InstallationSourceViewModelBase, InstallationSourceViewModel>>(ctx =>
                        (installationSource, parentInstallationSourceViewModel) =>
                        {
                            // The injections sit inside the returned lambda, so they run each time
                            // the delegate is called rather than once when it is built. The
                            // delegate itself is a singleton, but each call creates a new
                            // InstallationSourceViewModel that shares the singleton services.
                            ctx.Inject<ILogger>(out var logger);
                            // The view model receives the dispatching factory registered further
                            // down, not this leaf factory. This lets it create child view models
                            // of either kind.
                            ctx.Inject<Func<InstallationSource, InstallationSourceViewModelBase, InstallationSourceViewModelBase>>(out var subviewModelFactory);
                            ctx.Inject<IInstallationsManager>(out var installationsManager);
                            // IDispatcher has no singleton lifetime, so each view model built here
                            // may receive its own MainThreadDispatcher instance.
                            ctx.Inject<IDispatcher>(out var dispatcher);
                            ctx.Inject<IExecutableRunner>(out var executableRunner);
                            ctx.Inject<IPrioritizedInstallationsProvider>(out var prioritizedInstallationsProvider);
                            ctx.Inject<IAnalyticsService>(out var analyticsService);
                            
                            ctx.Inject<IPackageWatcher>(out var packageWatcher);
                            ctx.Inject<IProtocolNamesProvider>(out var protocolNamesProvider);
                            // The source and parent come from the delegate's arguments and every
                            // other argument comes from the composition. Their order must follow
                            // the InstallationSourceViewModel constructor.
                            return new InstallationSourceViewModel(
                                logger,
                                installationSource,
                                parentInstallationSourceViewModel,
                                subviewModelFactory,
                                installationsManager,
                                dispatcher,
                                executableRunner,
                                prioritizedInstallationsProvider,
                                analyticsService,
                                packageWatcher,
                                protocolNamesProvider
                            );
                        })

                .Bind<Func<InstallationSource, InstallationSourceViewModelBase, GroupInstallationSourceViewModel>>()
                    .As(Lifetime.Singleton)
                    .To<Func<InstallationSource, InstallationSourceViewModelBase, GroupInstallationSourceViewModel>>(ctx =>
                        (installationSource, parentInstallationSourceViewModel) =>
                        {
                            // Apart from the type constructed, this takes exactly the same
                            // dependencies as the leaf factory above. Adding a dependency to
                            // either view model's constructor means editing each lambda
                            // separately.
                            ctx.Inject<ILogger>(out var logger);
                            // A group also gets the dispatching factory, so its children can be
                            // groups themselves and the tree can nest to any depth.
                            ctx.Inject<Func<InstallationSource, InstallationSourceViewModelBase, InstallationSourceViewModelBase>>(out var subviewModelFactory);
                            ctx.Inject<IInstallationsManager>(out var installationsManager);
                            ctx.Inject<IDispatcher>(out var dispatcher);
                            ctx.Inject<IExecutableRunner>(out var executableRunner);
                            ctx.Inject<IPrioritizedInstallationsProvider>(out var prioritizedInstallationsProvider);
                            ctx.Inject<IAnalyticsService>(out var analyticsService);

                            ctx.Inject<IPackageWatcher>(out var packageWatcher);
                            ctx.Inject<IProtocolNamesProvider>(out var protocolNamesProvider);
                            // Each call returns a new group view model; nothing here caches it per
                            // source.
                            return new GroupInstallationSourceViewModel(
                                logger,
                                installationSource,
                                parentInstallationSourceViewModel,
                                subviewModelFactory,
                                installationsManager,
                                dispatcher,
                                executableRunner,
                                prioritizedInstallationsProvider,
                                analyticsService,
                                packageWatcher,
                                protocolNamesProvider
                            );
                        })
                
                .Bind<Func<InstallationSource, InstallationSourceViewModelBase, InstallationSourceViewModelBase>>()
                    .As(Lifetime.Singleton)
                    .To<Func<InstallationSource, InstallationSourceViewModelBase, InstallationSourceViewModelBase>>(ctx =>
                        (installationSource, parentInstallationSourceViewModel) =>
                        {
                            // This factory picks the view model type from the child count. A
                            // source with 3 children becomes a GroupInstallationSourceViewModel,
                            // and one with 0 children becomes an InstallationSourceViewModel. Both
                            // concrete factories inject this dispatcher back, so building recurses
                            // down the source tree until it reaches leaves.
                            if (installationSource.Children.Count > 0)
                            {
                                // Only the factory for the chosen branch is resolved on this call.
                                ctx.Inject<Func<InstallationSource, InstallationSourceViewModelBase, GroupInstallationSourceViewModel>>(out var factory);
                                return factory(installationSource, parentInstallationSourceViewModel);
                            }
                            else
                            {
                                // A leaf gets the plain view model, which still receives the
                                // dispatching factory through its own construction.
                                ctx.Inject<Func<InstallationSource, InstallationSourceViewModelBase, InstallationSourceViewModel>>(out var factory);
                                return factory(installationSource, parentInstallationSourceViewModel);
                            }
                        })

                .Bind<IDispatcher>()
                   .To<MainThreadDispatcher>()

                .Bind<IProcessLauncher>()
                    .To<ProcessLauncher>()

                .Bind<IDeploymentContext>()
                    .As(Lifetime.Singleton)
                    .To<DeploymentContext>()

                .Bind<IXDocumentLoader>()
                    .As(Lifetime.Singleton)
                    .To<XDocumentLoader>(
                        ctx => new XDocumentLoader(new NullLogger()))

                .Bind<ITestConfiguration>()
                    .As(Lifetime.Singleton)
                    .To<ITestConfiguration>(ctx =>
                    {
                        // The configuration file's location depends on how the app was deployed.
                        // GetConfigurationPath maps the deployment type to that path before the
                        // providers are built.
                        ctx.Inject<IDeploymentContext>(out var deploymentContext);
                        // This loader is built with a NullLogger, not the composition's ILogger.
                        // ILogger depends on this configuration through MicrosoftLoggerImpl, so a
                        // loader that took ILogger would close a dependency cycle.
                        ctx.Inject<IXDocumentLoader>(out var xDocumentLoader);
                        var configurationPath = TestConfigurationPathProvider.GetConfigurationPath(deploymentContext.DeploymentType);
                        // IXDocumentProvider has no binding in this setup. The provider exists
                        // only inside this configuration and holds the loader and the computed
                        // path.
                        IXDocumentProvider xDocumentProvider = new ReloadingXDocumentProvider(xDocumentLoader, configurationPath);
                        // TestConfiguration reads through the provider. Because ITestConfiguration
                        // is a singleton, one configuration object serves the logger factory and
                        // every other consumer.
                        ITestConfiguration testConfiguration = new TestConfiguration(xDocumentProvider);
                        return testConfiguration;
                    })


                .Bind<IEnvironmentContext>()
                    .As(Lifetime.Singleton)
                    .To<EnvironmentContext>()
                .Bind<IUpdateUriProvider>()
                    .As(Lifetime.Singleton)
                    .To<UpdateUriProvider>()
                .Bind<IClientVersionProvider>()
                    .As(Lifetime.Singleton)
                    .To<ClientVersionProvider>()
                .Bind<IAppInstallerDownloader>()
                    .As(Lifetime.Singleton)
                    .To<AppInstallerDownloader>(ctx => new AppInstallerDownloader("QuareFen-Installer/1.0"))

                .Bind<IUpdateChannelTypeProvider>()
                    .As(Lifetime.Singleton)
                    .To<UpdateChannelTypeProvider>(ctx => new UpdateChannelTypeProvider("AppCenter"))

                .Bind<IInstallConfigurationDataSource>()
                    .As(Lifetime.Singleton)
                    .To<FileInstallConfigurationDataSource>(
                        ctx =>
                        {
                            // The data source here, the data store below and LockedFileManager all
                            // receive FilePathConstants.InstallConfigurationDataFilePath, so they
                            // work on the same install configuration file.
                            ctx.Inject<ILogger>(out var logger);
                            // The numeric arguments are passed as literals, and they differ from
                            // the store's second value. Keep each pair tied to its own class when
                            // editing.
                            return new FileInstallConfigurationDataSource(logger, FilePathConstants.InstallConfigurationDataFilePath, 100, 100);
                        })
                .Bind<IFileInstallConfigurationDataStore>()
                    .As(Lifetime.Singleton)
                    .To<FileInstallConfigurationDataStore>(
                        ctx =>
                        {
                            // Unlike the source, the store also takes
                            // IInstallConfigurationDataGenerator, which is bound below to
                            // DefaultInstallConfigurationDataGenerator.
                            ctx.Inject<ILogger>(out var logger);
                            ctx.Inject<IInstallConfigurationDataGenerator>(out var defaultGenerator);
                            // Same file path as the data source, so both sides of the read and
                            // write path address one file.
                            return new FileInstallConfigurationDataStore(logger, defaultGenerator, FilePathConstants.InstallConfigurationDataFilePath, 100, 10);
                        })
                .Bind<IInstallConfigurationDataGenerator>()
                    .As(Lifetime.Singleton)
                    .To<DefaultInstallConfigurationDataGenerator>()
                .Bind<IInstallConfigurationManager>()
                    .As(Lifetime.Singleton)
                    .To<InstallConfigurationManager>()

                .Bind<DefaultProductModulesPair>()
                    .As(Lifetime.Singleton)
                    .To<DefaultProductModulesPair>(ctx => InstallConfigurationDataConstants.AppCenterDefaultProductModulesPair)
                .Bind<DefaultAnalyticsConfiguration>()
                    .As(Lifetime.Singleton)
                    .To<DefaultAnalyticsConfiguration>(
                        ctx =>
                            DefaultAnalyticsConfigurations.AppCenter)



                .Bind<ConfigurationManager>()
                    .As(Lifetime.Singleton)
                    .To<ConfigurationManager>()
                .Bind<IConfigurationProvider>()
                    .As(Lifetime.Singleton)
                    .To<ConfigurationManager>(
                        ctx =>
                        {
                            // This returns the ConfigurationManager singleton instead of
                            // constructing a new one. Singletons are per binding, so binding the
                            // interface straight To<ConfigurationManager>() would create a second,
                            // separate instance.
                            ctx.Inject<ConfigurationManager>(out var instance);
                            return instance;
                        })
                .Bind<IConfigurationStorage>()
                    .As(Lifetime.Singleton)
                    .To<ConfigurationManager>(
                        ctx =>
                        {
                            // The same forwarding applies here. Writes through
                            // IConfigurationStorage and reads through IConfigurationProvider or
                            // ConfigurationManager all reach one object.
                            ctx.Inject<ConfigurationManager>(out var instance);
                            return instance;
                        })


                .Bind<NicknamesToGAConfigurationConverter>()
                    .As(Lifetime.Singleton)
                    .To<NicknamesToGAConfigurationConverter>()
                .Bind<AnalyticStreamToNicknamesConverter>()
                    .As(Lifetime.Singleton)
                    .To<AnalyticStreamToNicknamesConverter>()
                .Bind<Quarefen.GA4Analytics.IApplicationActivation>()
                    .As(Lifetime.Singleton)
                    .To<UIApplicationActivation>()
                .Bind<Quarefen.GA4Analytics.IAnalytics>()
                    .As(Lifetime.Singleton)
                    .To<GA4AnalyticsAsyncImpl>(
                        ctx =>
                        {
                            // The analytics implementation needs a local data folder. That folder
                            // is computed from the deployment type before construction.
                            ctx.Inject<IDeploymentContext>(out var deploymentContext);
                            ctx.Inject<ILogger>(out var logger);
                            ctx.Inject<Quarefen.GA4Analytics.IApplicationActivation>(out var applicationActivation);
                            
                            // The folder name itself also varies with the deployment type,
                            // independently of the base directory chosen below.
                            var quareFenFolderName = MsAppDataPathProvider.GetQuareFenFolderName(deploymentContext.DeploymentType);
                            string appDataPathSegment;
                            // Side-loaded deployments use the packaged app's local cache folder
                            // with a Local segment appended. Desktop deployments use the user's
                            // LocalApplicationData folder.
                            if (deploymentContext.DeploymentType == DeploymentType.SideLoading)
                            {
                                var localCacheFolderPath = global::Windows.Storage.ApplicationData.Current.LocalCacheFolder.Path;
                                appDataPathSegment = Path.Combine(localCacheFolderPath, @"Local");
                            }
                            else if (deploymentContext.DeploymentType == DeploymentType.Desktop)
                            {
                                var folderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                                // Path.Combine with a single argument returns that argument, so
                                // this is just the LocalApplicationData path.
                                appDataPathSegment = Path.Combine(folderPath);
                            }
                            else
                            {
                                // Any other deployment type throws when IAnalytics is first
                                // resolved, and the exception reaches whatever was being built
                                // that needed it. A new DeploymentType value needs its own branch
                                // here before analytics can be created.
                                throw new NotSupportedException();
                            }
                            // For a desktop deployment with LocalApplicationData D and folder name
                            // F, the path is D\F\AppCenter. For a side-loaded one with cache
                            // folder C, it is C\Local\F\AppCenter.
                            var appDataPath = Path.Combine(appDataPathSegment, quareFenFolderName, "AppCenter");
                            
                            // The activation source is the UIApplicationActivation singleton
                            // aliased from the legacy namespace at the top of the file.
                            return new GA4AnalyticsAsyncImpl(appDataPath, logger, applicationActivation);
                        })

                .Bind<AnalyticsClient>()
                    .As(Lifetime.Singleton)
                    .To<AnalyticsClient>()
                .Root<AnalyticsClient>("")
                .Bind<IAnalyticsClient>()
                    .As(Lifetime.Singleton)
                    .To<AnalyticsClient>(ctx =>
                    {
                        // AnalyticsClient is a root and is also bound as a concrete singleton.
                        // Forwarding that instance makes IAnalyticsClient consumers and the root
                        // share one client.
                        ctx.Inject<AnalyticsClient>(out var instance);
                        return instance;
                    })


                .Bind<InstallConfigurationDataProvider>()
                    .As(Lifetime.Singleton)
                    .To<InstallConfigurationDataProvider>()
                .Bind<IInstallConfigurationDataProvider>()
                    .As(Lifetime.Singleton)
                    .To<InstallConfigurationDataProvider>(
                        ctx =>
                        {
                            // The interface forwards to the concrete singleton, so
                            // IInstallConfigurationDataProvider, IInstallConfigurationDataCache
                            // and InstallConfigurationDataProvider are one object.
                            ctx.Inject<InstallConfigurationDataProvider>(out var instance);
                            return instance;
                        })
                .Bind<IInstallConfigurationDataCache>()
                    .As(Lifetime.Singleton)
                    .To<InstallConfigurationDataProvider>(
                        ctx =>
                        {
                            // This is the cache-side view of that same instance. Whatever state
                            // the provider holds is visible through this interface as well.
                            ctx.Inject<InstallConfigurationDataProvider>(out var instance);
                            return instance;
                        })

                .Bind<IAnalyticsService>()
                    .As(Lifetime.Singleton)
                    .To<AnalyticsService>()
                .Bind<IPackageWatcher>()
                    .As(Lifetime.Singleton)
                    .To<PackageWatcher>()

                .Bind<IFileWriteLockFactory>()
                    .As(Lifetime.Singleton)
                    .To<FileWriteLockFactory>()
                .Bind<ILockedFileManager>()
                    .As(Lifetime.Singleton)
                    .To<LockedFileManager>(ctx =>
                    {
                        // The file path is fixed here rather than injected. It is the same install
                        // configuration file used by the data source and store above.
                        ctx.Inject<IFileWriteLockFactory>(out var fileWriteLockFactory);
                        var filePath = FilePathConstants.InstallConfigurationDataFilePath;
                        // The write lock factory is the shared singleton, so every locked file
                        // manager built by this setup draws its locks from one factory.
                        return new LockedFileManager(fileWriteLockFactory, filePath);
                    })

                .Bind<IAutoInstallationsProvider>()
                    .As(Lifetime.Singleton)
                    .To<AutoInstallationsProvider>()
                .Root<IAutoInstallationsProvider>("")
                .Bind<IPackageDependenciesProvider>()
                    .As(Lifetime.Singleton)
                    .To<PackageDependenciesProvider>()
                .Bind<IAppInstallerDependenciesProvider>()
                    .As(Lifetime.Singleton)
                    .To<AppInstallerDependenciesProvider>()
                .Bind<IAppxPackageReaderFactory>()
                    .As(Lifetime.Singleton)
                    .To<AppxPackageReaderFactory>()
                .Bind<IAppxManifestReader>()
                    .As(Lifetime.Singleton)
                    .To<AppxManifestReader>()
                .Bind<IAsyncXDocumentLoader>()
                    .As(Lifetime.Singleton)
                    .To<AsyncXDocumentLoader>()
                .Bind<IApplicationRecoveryAndRestart>()
                    .As(Lifetime.Singleton)
                    .To<ApplicationRecoveryAndRestart>()
                .Bind<IPackageInstaller>()
                    .As(Lifetime.Singleton)
                    .To<PackageInstaller>()
                .Bind<IPackageUpdater>()
                    .As(Lifetime.Singleton)
                    .To<global::QuareFen.PackageUpdater.Service.PackageUpdater>()
                .Bind<IPackageInfoProvider>()
                    .As(Lifetime.Singleton)
                    .To<ProductionPackageInfoProvider>()
                .Bind<IAppVersionProvider>()
                    .As(Lifetime.Singleton)
                    .To<AppVersionProvider>()
                .Root<IAppVersionProvider>("")
                .Bind<IInstallationErrorTypeProvider>()
                    .As(Lifetime.Singleton)
                    .To<InstallationErrorTypeProvider>()

                .Bind<ISignaturePayloadReader>()
                    .As(Lifetime.Singleton)
                    .To<SignaturePayloadReader>()
                .Bind<IExePayloadReader>()
                    .As(Lifetime.Singleton)
                    .To<ExePayloadReader>()
                .Bind<IPayloadReader>()
                    .As(Lifetime.Singleton)
                    .To<FallbackPayloadReader>()

                .Bind<IPayloadInstallConfigurationDataSource>()
                    .As(Lifetime.Singleton)
                    .To<PayloadInstallConfigurationDataSource>()
                .Bind<IPayloadParser>()
                    .As(Lifetime.Singleton)
                    .To<JsonPayloadParser>()
                .Bind<IWebView2InstallationDetector>()
                    .As(Lifetime.Singleton)
                    .To<WebView2InstallationDetector>()

                .Bind<IExternalPackageInstallationDetector>()
                    .As(Lifetime.Singleton)
                    .To<ExternalPackageInstallationDetector>()
                .Bind<IExternalPackageInstallationManager>()
                    .As(Lifetime.Singleton)
                    .To<ExternalPackageInstallationManager>()
                .Bind<IExternalPackageInstaller>()
                    .As(Lifetime.Singleton)
                    .To<ExternalPackageInstaller>()
                .Bind<IComInstanceProvider>()
                    .As(Lifetime.Singleton)
                    .To<ComInstanceProvider>()
                .Bind<IWebView2Installer>()
                    .As(Lifetime.Singleton)
                    .To<WebView2Installer>()


                .Bind<WinGetInstaller>()
                    .As(Lifetime.Singleton)
                    .To<WinGetInstaller>()
                .Bind<Func<WinGetInstaller>>()
                    .As(Lifetime.Singleton)
                    .To<Func<WinGetInstaller>>(
                        ctx =>
                        {
                            // Resolution is deferred to each call of the returned delegate, not
                            // done when the delegate is built. WinGetInstaller is a singleton, so
                            // every call yields the same instance.
                            return () =>
                            {
                                // The injection is evaluated at call time, after the rest of the
                                // composition has been built.
                                ctx.Inject<WinGetInstaller>(out var instance);
                                return instance;
                            };
                        })
                .Bind<WinGetCliInstaller>()
                    .As(Lifetime.Singleton)
                    .To<WinGetCliInstaller>()

                .Bind<Func<WinGetCliInstaller>>()
                    .As(Lifetime.Singleton)
                    .To<Func<WinGetCliInstaller>>(
                        ctx =>
                        {
                            // This works like the WinGetInstaller delegate. It hands out the
                            // single WinGetCliInstaller on demand instead of forcing it into a
                            // consumer's constructor.
                            return () =>
                            {
                                // Every call returns the same WinGetCliInstaller singleton.
                                ctx.Inject<WinGetCliInstaller>(out var instance);
                                return instance;
                            };
                        })

                .Bind<IWinGetInstaller>()
                    .As(Lifetime.Singleton)
                    .To<ABTestWinGetInstaller>()
                .Bind<IInstallationSourceUiDescriptorProvider>()
                    .As(Lifetime.Singleton)
                    .To<InstallationSourceUiDescriptorProvider>()
                .Root<IInstallationSourceUiDescriptorProvider>("")

                .Bind<ISideLoadingPolicyChecker>()
                    .As(Lifetime.Singleton)
                    .To<SideLoadingPolicyChecker>()

                .Bind<IImageUrisProvider>()
                    .As(Lifetime.Singleton)
                    .To<ImageUrisProvider>()
                .Bind<IImageDownloader>()
                    .As(Lifetime.Singleton)
                    .To<ImageDownloader>()
                .Bind<IImageProvider>()
                    .As(Lifetime.Singleton)
                    .To<ImageProvider>()

                .Bind<IInstallationErrorInfoProvider>()
                    .As(Lifetime.Singleton)
                    .To<InstallationErrorInfoProvider>()
                .Root<IInstallationErrorInfoProvider>("")
                
                .Bind<IUserFlowProvider>()
                    .As(Lifetime.Singleton)
                    .To<UserFlowProvider>()
                .Root<IUserFlowProvider>("")

                .Bind<Func<IReadOnlyList<InstallationSource>, IInstallationProgressAccumulator>>()
                    .As(Lifetime.Singleton)
                    .To<Func<IReadOnlyList<InstallationSource>, IInstallationProgressAccumulator>>(ctx =>
                    {
                        // Each call builds a new accumulator over the list it is given, without
                        // going through the container. Callers never share an accumulator even
                        // though the delegate is a singleton.
                        return installationSources =>
                        {
                            // The accumulator gets only the source list; it receives no services
                            // from the composition.
                            return new InstallationProgressAccumulator(installationSources);
                        };
                    })

                .Bind<IInstallationSourcesBuilder>()
                    .As(Lifetime.Singleton)
                    .To<InstallationSourcesBuilder>()

                .Bind<Func<InstallationSourceViewModelBase, AdditionalInstallationSourceViewModel>>()
                    .As(Lifetime.Singleton)
                    .To<Func<InstallationSourceViewModelBase, AdditionalInstallationSourceViewModel>>(ctx =>
                        (installationSourceViewModelBase) =>
                        {
                            // Each call wraps the given view model in a new
                            // AdditionalInstallationSourceViewModel. The injected UI descriptor
                            // provider is the singleton that is also exposed as a root.
                            ctx.Inject<IInstallationSourceUiDescriptorProvider>(out var installationSourceUiDescriptorProvider);
                            // The wrapped view model comes from the caller, so whatever the caller
                            // passes, a group or a leaf, is used as given.
                            return new AdditionalInstallationSourceViewModel(installationSourceViewModelBase, installationSourceUiDescriptorProvider);
                        })

                .Bind<IProtocolNamesProvider>()
                    .As(Lifetime.Singleton)
                    .To<ProtocolNamesProvider>()

                .Bind<IProductNameProvider>()
                    .As(Lifetime.Singleton)
                    .To<ProductNameProvider>()

                .Bind<IInstallConfigurationDataUpdater>()
                    .As(Lifetime.Singleton)
                    .To<InstallConfigurationDataUpdater>()

                .Bind<IPermileProvider>()
                    .As(Lifetime.Singleton)
                    .To<NullPermileProvider>()

                .Bind<IResourceManager>()
                    .As(Lifetime.Singleton)
                    .To<AppCenterResourceManager>()
                .Bind<IAppResourcesProvider>()
                    .As(Lifetime.Singleton)
                    .To<AppResourcesProvider>()

                .Bind<IPackageExecutableLauncher>()
                    .As(Lifetime.Singleton)
                    .To<FullTrustProcessLauncher>()

                .Bind<IDefaultAppExtensionDialogService>()
                    .As(Lifetime.Singleton)
                    .To<DefaultAppExtensionDialogService>()

                .Bind<IAppLauncher>()
                    .As(Lifetime.Singleton)
                    .To<AppLauncher>()
                ;
    }
}
