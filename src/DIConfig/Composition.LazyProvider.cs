/*
 * Builds the objects behind the install configuration data provider only when they are first
 * needed, and keeps each one in a field of _rootM05D04di so that later calls reuse it instead of
 * building it again. Every Ensure method checks its field for null, first ensures the fields its
 * constructor reads, then assigns its own field, so dependencies are always built before the
 * objects that use them. The chain runs from test configuration to Microsoft logger, logger
 * adapter and telemetry, then payload readers and parser, file source and store, payload source,
 * manager and finally the provider. Several builders come as a ForLazyProvider variant and a Copy
 * variant that write the same fields and differ only in which sibling builders they call. Only the
 * two manager builders take _lockM05D04di.
 */
using System;

namespace QuareFen.AppCenter.DIConfig;

/// <summary>
/// DI configuration root.
/// </summary>
internal partial class Composition
{
    /// <summary>
    /// Builds the fallback payload reader from the signature reader, the exe reader and the logger
    /// adapter. Unlike its ForLazyProvider twin, it gets the exe reader through the Copy builder.
    /// Both twins fill field 97, so the first one to run decides which instance is used.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsureFallbackPayloadReaderForLazyProviderCopy()
    {
        // This builder takes no lock of its own. When a manager builder reaches it, it runs under
        // the _lockM05D04di held there.
        if (_rootM05D04di._singletonFallbackPayloadReaderM05D04di97 == null)
        {
            // Both readers are ensured first because the constructor below reads fields 95 and 96
            // and would otherwise receive null.
            this.EnsureSignaturePayloadReaderForLazyProvider();
            this.EnsureExePayloadReaderForLazyProviderCopy();
            // This step appears in every builder here. It ensures the Microsoft logger in field 39
            // and then wraps it, so every consumer shares the one adapter kept in field 40.
            if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
            {
                this.EnsureMicrosoftLoggerForLazyProvider();
                _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
            }
            _rootM05D04di._singletonFallbackPayloadReaderM05D04di97 = new QuareFen.AppCenter.Payload.FallbackPayloadReader(_rootM05D04di._singletonSignaturePayloadReaderM05D04di95, _rootM05D04di._singletonExePayloadReaderM05D04di96, _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40);
        }
    }

    /// <summary>
    /// Builds the payload-based configuration source from the adapter, telemetry, the JSON parser
    /// and the fallback reader. It gets the fallback reader through the Copy builder.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsurePayloadInstallConfigurationDataSourceForLazyProviderCopy()
    {
        if (_rootM05D04di._singletonPayloadInstallConfigurationDataSourceM05D04di98 == null)
        {
            if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
            {
                this.EnsureMicrosoftLoggerForLazyProvider();
                _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
            }
            if (_rootM05D04di._singletonITelemetryM05D04di41 == null)
            {
                // Telemetry is not constructed here. It is taken from the static
                // MsTelemetry.Instance, so field 41 holds that one shared object for every
                // consumer.
                _rootM05D04di._singletonITelemetryM05D04di41 = QuareFen.Telemetry.MsTelemetry.Instance;
            }
            // The parser and the fallback reader must already be in fields 99 and 97 before the
            // constructor below reads them. If either builder were skipped, the source would get
            // null for that argument.
            this.EnsureJsonPayloadParserForLazyProvider();
            this.EnsureFallbackPayloadReaderForLazyProviderCopy();
            _rootM05D04di._singletonPayloadInstallConfigurationDataSourceM05D04di98 = new QuareFen.AppCenter.Configuration.PayloadInstallConfigurationDataSource(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonITelemetryM05D04di41, _rootM05D04di._singletonJsonPayloadParserM05D04di99, _rootM05D04di._singletonFallbackPayloadReaderM05D04di97);
        }
    }

    /// <summary>
    /// Builds the file store that the manager receives. It needs the default data generator, and
    /// creates it here if no other builder has done so yet.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsureFileInstallConfigurationDataStoreForLazyProviderCopy()
    {
        if (_rootM05D04di._singletonFileInstallConfigurationDataStoreM05D04di62 == null)
        {
            if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
            {
                this.EnsureMicrosoftLoggerForLazyProvider();
                _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
            }
            // The generator is shared. The manager builder later passes this same field 63
            // instance to the manager, so the store and the manager produce defaults from one
            // object.
            if (_rootM05D04di._singletonDefaultInstallConfigurationDataGeneratorM05D04di63 == null)
            {
                if (_rootM05D04di._singletonDefaultProductModulesPairM05D04di65 == null)
                {
                    // The product/modules pair comes from InstallConfigurationDataConstants and is
                    // kept in field 65, where the other generator steps find it already set.
                    _rootM05D04di._singletonDefaultProductModulesPairM05D04di65 = QuareFen.Constants.InstallConfigurationDataConstants.AppCenterDefaultProductModulesPair;
                }
                _rootM05D04di._singletonDefaultInstallConfigurationDataGeneratorM05D04di63 = new QuareFen.Configuration.Installer.DefaultInstallConfigurationDataGenerator(_rootM05D04di._singletonDefaultProductModulesPairM05D04di65);
            }
            // The trailing 100 and 10 differ from the file source's 100 and 100. The ForLazyProvider store
            // passes the same literals, so change both together.
            _rootM05D04di._singletonFileInstallConfigurationDataStoreM05D04di62 = new QuareFen.Configuration.Installer.FileInstallConfigurationDataStore(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonDefaultInstallConfigurationDataGeneratorM05D04di63, QuareFen.Constants.FilePathConstants.InstallConfigurationDataFilePath, 100, 10);
        }
    }

    /// <summary>
    /// Builds the install configuration manager using double-checked locking. The outer null check
    /// skips the lock once the manager exists. The inner check stops a thread that waited on the
    /// lock from building a second manager after the first thread has finished.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsureInstallConfigurationManagerForLazyProviderCopy()
    {
        if (_rootM05D04di._singletonInstallConfigurationManagerM05D04di64 == null)
        {
            // Every dependency built below is created while _lockM05D04di is held, so on this path
            // the unlocked builders it calls also run under the lock.
            lock (_lockM05D04di)
            {
                // This re-check is needed because another thread may have assigned field 64
                // between the outer check and acquiring the lock.
                if (_rootM05D04di._singletonInstallConfigurationManagerM05D04di64 == null)
                {
                    if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
                    {
                        this.EnsureMicrosoftLoggerForLazyProvider();
                        _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
                    }
                    // Dependencies are ensured in this order: file source, payload source, file
                    // store. The constructor below reads fields 61, 98, 62 and 63, so each must be
                    // filled before it runs. Here the payload source and the store are reached
                    // through their Copy builders.
                    this.EnsureFileInstallConfigurationDataSourceForLazyProvider();
                    this.EnsurePayloadInstallConfigurationDataSourceForLazyProviderCopy();
                    this.EnsureFileInstallConfigurationDataStoreForLazyProviderCopy();
                    // If the generator is still null, it is built here, so the manager and the
                    // store end up holding the same field 63 instance.
                    if (_rootM05D04di._singletonDefaultInstallConfigurationDataGeneratorM05D04di63 == null)
                    {
                        if (_rootM05D04di._singletonDefaultProductModulesPairM05D04di65 == null)
                        {
                            _rootM05D04di._singletonDefaultProductModulesPairM05D04di65 = QuareFen.Constants.InstallConfigurationDataConstants.AppCenterDefaultProductModulesPair;
                        }
                        _rootM05D04di._singletonDefaultInstallConfigurationDataGeneratorM05D04di63 = new QuareFen.Configuration.Installer.DefaultInstallConfigurationDataGenerator(_rootM05D04di._singletonDefaultProductModulesPairM05D04di65);
                    }
                    // Field 64 is assigned as the final step, after every dependency exists. From
                    // then on the outer null check lets callers skip the lock and the whole build.
                    _rootM05D04di._singletonInstallConfigurationManagerM05D04di64 = new QuareFen.AppCenter.Configuration.InstallConfigurationManager(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonFileInstallConfigurationDataSourceM05D04di61, _rootM05D04di._singletonPayloadInstallConfigurationDataSourceM05D04di98, _rootM05D04di._singletonFileInstallConfigurationDataStoreM05D04di62, _rootM05D04di._singletonDefaultInstallConfigurationDataGeneratorM05D04di63);
                }
            }
        }
    }

    /// <summary>
    /// Builds the configuration data provider without building the manager. The provider receives a
    /// func that, when invoked, ensures the manager through the Copy builders and returns field 64.
    /// Nothing in this method invokes the func.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsureInstallConfigurationDataProviderForLazyProviderCopy()
    {
        if (_rootM05D04di._singletonInstallConfigurationDataProviderM05D04di77 == null)
        {
            // If the ForLazyProvider builder has already filled field 76, that provider instance
            // is reused here rather than replaced.
            if (_rootM05D04di._singletonInstallConfigurationDataProviderM05D04di76 == null)
            {
                // The lambda captures this, so each call reads the current root fields. After the
                // first call has built the manager, later calls pass the outer null check without
                // locking and return the manager kept in field 64.
                System.Func<QuareFen.Configuration.Installer.IInstallConfigurationManager> innerFunc = () =>
                {
                    this.EnsureInstallConfigurationManagerForLazyProviderCopy();
                    QuareFen.Configuration.Installer.IInstallConfigurationManager result = _rootM05D04di._singletonInstallConfigurationManagerM05D04di64;
                    return result;
                };
                _rootM05D04di._singletonInstallConfigurationDataProviderM05D04di76 =
                    new QuareFen.AppCenter.Configuration.InstallConfigurationDataProvider(
                        innerFunc
                    );
            }
            // Field 77 is set to the same reference as field 76, so both fields refer to one
            // provider. Because this is the last step, the outer null check on field 77 turns
            // false only after the provider exists.
            _rootM05D04di._singletonInstallConfigurationDataProviderM05D04di77 = _rootM05D04di._singletonInstallConfigurationDataProviderM05D04di76;
        }
    }

    /// <summary>
    /// Builds the test configuration that the logger factory consumes. It sits at the bottom of the
    /// chain: it reads only the deployment context and an XDocument loader, and neither of these
    /// depends on the real logger.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsureTestConfigurationForLazyProvider()
    {
        if (_rootM05D04di._singletonITestConfigurationM05D04di55 == null)
        {
            // The deployment context is created once and kept in field 53. Its DeploymentType
            // selects the test configuration path below.
            if (_rootM05D04di._singletonDeploymentContextM05D04di53 == null)
            {
                _rootM05D04di._singletonDeploymentContextM05D04di53 = new global::QuareFen.Windows.DeploymentContext();
            }
            if (_rootM05D04di._singletonXDocumentLoaderM05D04di54 == null)
            {
                // NullLogger is used because the real logger is built from this test
                // configuration: EnsureMicrosoftLoggerForLazyProvider calls this method before it sets
                // field 39, so asking for that logger here would recurse back into this method.
                _rootM05D04di._singletonXDocumentLoaderM05D04di54 = new QuareFen.Configuration.XDocumentLoader(new QuareFen.Logging.NullLogger());
            }
            QuareFen.Windows.IDeploymentContext deploymentContext = _rootM05D04di._singletonDeploymentContextM05D04di53;
            // The path is fixed at the moment the test configuration is built. Later changes to
            // the deployment type do not change which path this configuration reads.
            var testConfigurationPath = QuareFen.Windows.TestConfigurationPathProvider.GetConfigurationPath(deploymentContext.DeploymentType);
            // This ReloadingXDocumentProvider is not stored in any root field. It is reachable
            // only through the TestConfiguration built next.
            var xDocumentProvider = new QuareFen.Configuration.ReloadingXDocumentProvider(_rootM05D04di._singletonXDocumentLoaderM05D04di54, testConfigurationPath, null);
            _rootM05D04di._singletonITestConfigurationM05D04di55 = new QuareFen.Configuration.TestConfiguration(xDocumentProvider);
        }
    }

    /// <summary>
    /// Has the same body as EnsureExePayloadReaderForLazyProvider and writes the same field 96. The
    /// Copy fallback builder is the one that calls this method.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsureExePayloadReaderForLazyProviderCopy()
    {
        if (_rootM05D04di._singletonExePayloadReaderM05D04di96 == null)
        {
            if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
            {
                this.EnsureMicrosoftLoggerForLazyProvider();
                _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
            }
            if (_rootM05D04di._singletonITelemetryM05D04di41 == null)
            {
                _rootM05D04di._singletonITelemetryM05D04di41 = QuareFen.Telemetry.MsTelemetry.Instance;
            }
            _rootM05D04di._singletonExePayloadReaderM05D04di96 = new QuareFen.AppCenter.Payload.ExePayloadReader(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonITelemetryM05D04di41);
        }
    }

    /// <summary>
    /// Creates the Microsoft logger through the AppCenter logger factory, passing it the test
    /// configuration, and registers the logger for disposal. Every adapter step in this class goes
    /// through this method.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsureMicrosoftLoggerForLazyProvider()
    {
        if (_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39 == null)
        {
            // Must run before CreateLogger, which receives field 55. Without this call the factory
            // would be given null.
            this.EnsureTestConfigurationForLazyProvider();
            if (_rootM05D04di._singletonAppCenterLoggerFactoryM05D04di38 == null)
            {
                // The factory is kept in field 38 and used through IAppCenterLoggerFactory, so any
                // later use gets the same factory instance.
                _rootM05D04di._singletonAppCenterLoggerFactoryM05D04di38 = new AppCenterLoggerFactory();
            }
            IAppCenterLoggerFactory loggerFactory = _rootM05D04di._singletonAppCenterLoggerFactoryM05D04di38;
            _rootM05D04di._singletonMicrosoftLoggerImplM05D04di39 = loggerFactory.CreateLogger(_rootM05D04di._singletonITestConfigurationM05D04di55);
            // The logger is stored in _disposablesM05D04di at the current _disposeIndexM05D04di,
            // and the index then advances by one. This branch runs only while field 39 is null, so
            // the logger is registered once.
            _rootM05D04di._disposablesM05D04di[_rootM05D04di._disposeIndexM05D04di++] = _rootM05D04di._singletonMicrosoftLoggerImplM05D04di39;
        }
    }

    /// <summary>
    /// Builds the file-backed configuration source that the manager reads. It needs only the logger
    /// adapter and the install configuration file path.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsureFileInstallConfigurationDataSourceForLazyProvider()
    {
        if (_rootM05D04di._singletonFileInstallConfigurationDataSourceM05D04di61 == null)
        {
            if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
            {
                this.EnsureMicrosoftLoggerForLazyProvider();
                _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
            }
            // The store uses the same path with 100 and 10 instead of 100 and 100. The copies
            // variants repeat these literals.
            _rootM05D04di._singletonFileInstallConfigurationDataSourceM05D04di61 = new QuareFen.Configuration.Installer.FileInstallConfigurationDataSource(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, QuareFen.Constants.FilePathConstants.InstallConfigurationDataFilePath, 100, 100);
        }
    }

    /// <summary>
    /// Works like the copy but resolves its logger, parser and fallback reader through the
    /// ForLazyProvider builders. Both fill the same root fields, so whichever runs first supplies
    /// the instances the other reuses.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsurePayloadInstallConfigurationDataSourceForLazyProvider()
    {
        if (_rootM05D04di._singletonPayloadInstallConfigurationDataSourceM05D04di98 == null)
        {
            if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
            {
                this.EnsureMicrosoftLoggerForLazyProvider();
                _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
            }
            if (_rootM05D04di._singletonITelemetryM05D04di41 == null)
            {
                _rootM05D04di._singletonITelemetryM05D04di41 = QuareFen.Telemetry.MsTelemetry.Instance;
            }
            // Uses the ForLazyProvider fallback builder, which in turn calls the ForLazyProvider
            // exe reader builder. Both chains end on the same fields 99 and 97.
            this.EnsureJsonPayloadParserForLazyProvider();
            this.EnsureFallbackPayloadReaderForLazyProvider();
            _rootM05D04di._singletonPayloadInstallConfigurationDataSourceM05D04di98 = new QuareFen.AppCenter.Configuration.PayloadInstallConfigurationDataSource(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonITelemetryM05D04di41, _rootM05D04di._singletonJsonPayloadParserM05D04di99, _rootM05D04di._singletonFallbackPayloadReaderM05D04di97);
        }
    }

    /// <summary>
    /// Twin of the Copy store builder, with the same arguments and the same target field 62.
    /// Whichever of the two runs first creates the store, and the other then does nothing.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsureFileInstallConfigurationDataStoreForLazyProvider()
    {
        if (_rootM05D04di._singletonFileInstallConfigurationDataStoreM05D04di62 == null)
        {
            if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
            {
                this.EnsureMicrosoftLoggerForLazyProvider();
                _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
            }
            // As in the Copy store builder, the generator is placed in field 63, where the manager
            // builder then finds it already set.
            if (_rootM05D04di._singletonDefaultInstallConfigurationDataGeneratorM05D04di63 == null)
            {
                if (_rootM05D04di._singletonDefaultProductModulesPairM05D04di65 == null)
                {
                    _rootM05D04di._singletonDefaultProductModulesPairM05D04di65 = QuareFen.Constants.InstallConfigurationDataConstants.AppCenterDefaultProductModulesPair;
                }
                _rootM05D04di._singletonDefaultInstallConfigurationDataGeneratorM05D04di63 = new QuareFen.Configuration.Installer.DefaultInstallConfigurationDataGenerator(_rootM05D04di._singletonDefaultProductModulesPairM05D04di65);
            }
            _rootM05D04di._singletonFileInstallConfigurationDataStoreM05D04di62 = new QuareFen.Configuration.Installer.FileInstallConfigurationDataStore(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonDefaultInstallConfigurationDataGeneratorM05D04di63, QuareFen.Constants.FilePathConstants.InstallConfigurationDataFilePath, 100, 10);
        }
    }

    /// <summary>
    /// Same double-checked pattern as the manager copy. Both lock the same _lockM05D04di,
    /// so they cannot build the manager at the same time as each other.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsureInstallConfigurationManagerForLazyProvider()
    {
        if (_rootM05D04di._singletonInstallConfigurationManagerM05D04di64 == null)
        {
            lock (_lockM05D04di)
            {
                if (_rootM05D04di._singletonInstallConfigurationManagerM05D04di64 == null)
                {
                    if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
                    {
                        this.EnsureMicrosoftLoggerForLazyProvider();
                        _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
                    }
                    // Same order as the Copy manager builder. Here the payload source and store
                    // come from the ForLazyProvider builders, which lead on to the ForLazyProvider
                    // fallback and exe reader builders.
                    this.EnsureFileInstallConfigurationDataSourceForLazyProvider();
                    this.EnsurePayloadInstallConfigurationDataSourceForLazyProvider();
                    this.EnsureFileInstallConfigurationDataStoreForLazyProvider();
                    if (_rootM05D04di._singletonDefaultInstallConfigurationDataGeneratorM05D04di63 == null)
                    {
                        if (_rootM05D04di._singletonDefaultProductModulesPairM05D04di65 == null)
                        {
                            _rootM05D04di._singletonDefaultProductModulesPairM05D04di65 = QuareFen.Constants.InstallConfigurationDataConstants.AppCenterDefaultProductModulesPair;
                        }
                        _rootM05D04di._singletonDefaultInstallConfigurationDataGeneratorM05D04di63 = new QuareFen.Configuration.Installer.DefaultInstallConfigurationDataGenerator(_rootM05D04di._singletonDefaultProductModulesPairM05D04di65);
                    }
                    _rootM05D04di._singletonInstallConfigurationManagerM05D04di64 = new QuareFen.AppCenter.Configuration.InstallConfigurationManager(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonFileInstallConfigurationDataSourceM05D04di61, _rootM05D04di._singletonPayloadInstallConfigurationDataSourceM05D04di98, _rootM05D04di._singletonFileInstallConfigurationDataStoreM05D04di62, _rootM05D04di._singletonDefaultInstallConfigurationDataGeneratorM05D04di63);
                }
            }
        }
    }

    /// <summary>
    /// Same lazy provider as the copy. Its innerFunc resolves the manager through the
    /// ForLazyProvider builders.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsureInstallConfigurationDataProviderForLazyProvider()
    {
        if (_rootM05D04di._singletonInstallConfigurationDataProviderM05D04di77 == null)
        {
            if (_rootM05D04di._singletonInstallConfigurationDataProviderM05D04di76 == null)
            {
                // When invoked, this goes through the locked ForLazyProvider manager builder.
                // Because that builder checks field 64 before locking, every call after the first
                // returns the cached manager without touching _lockM05D04di.
                System.Func<QuareFen.Configuration.Installer.IInstallConfigurationManager> innerFunc = () =>
                {
                    this.EnsureInstallConfigurationManagerForLazyProvider();
                    QuareFen.Configuration.Installer.IInstallConfigurationManager result = _rootM05D04di._singletonInstallConfigurationManagerM05D04di64;
                    return result;
                };
                _rootM05D04di._singletonInstallConfigurationDataProviderM05D04di76 =
                    new QuareFen.AppCenter.Configuration.InstallConfigurationDataProvider(
                        innerFunc
                    );
            }
            // Field 77 ends up referring to the same object as field 76, just as in the Copy
            // builder. Whichever of the two provider builders ran first created that object.
            _rootM05D04di._singletonInstallConfigurationDataProviderM05D04di77 = _rootM05D04di._singletonInstallConfigurationDataProviderM05D04di76;
        }
    }

    /// <summary>
    /// Builds the JSON payload parser from the adapter and telemetry. Both payload source builders
    /// call this single method, so both chains share one parser in field 99.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsureJsonPayloadParserForLazyProvider()
    {
        if (_rootM05D04di._singletonJsonPayloadParserM05D04di99 == null)
        {
            // Example, starting from an empty root: fields 99 and 40 are null, so control enters
            // the logger builder. That builder fills 53, 54 and 55, then 38 and 39, and registers
            // 39 for disposal. Control then returns here, 40 wraps 39, 41 takes
            // MsTelemetry.Instance, and only after all that is 99 assigned.
            if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
            {
                this.EnsureMicrosoftLoggerForLazyProvider();
                _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
            }
            if (_rootM05D04di._singletonITelemetryM05D04di41 == null)
            {
                _rootM05D04di._singletonITelemetryM05D04di41 = QuareFen.Telemetry.MsTelemetry.Instance;
            }
            _rootM05D04di._singletonJsonPayloadParserM05D04di99 = new QuareFen.AppCenter.Payload.JsonPayloadParser(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonITelemetryM05D04di41);
        }
    }

    /// <summary>
    /// ForLazyProvider twin of the Copy fallback builder. Its only difference is that it calls
    /// EnsureExePayloadReaderForLazyProvider to get the exe reader.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsureFallbackPayloadReaderForLazyProvider()
    {
        if (_rootM05D04di._singletonFallbackPayloadReaderM05D04di97 == null)
        {
            // Both readers are ensured before the constructor below reads fields 95 and 96.
            this.EnsureSignaturePayloadReaderForLazyProvider();
            this.EnsureExePayloadReaderForLazyProvider();
            if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
            {
                this.EnsureMicrosoftLoggerForLazyProvider();
                _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
            }
            _rootM05D04di._singletonFallbackPayloadReaderM05D04di97 = new QuareFen.AppCenter.Payload.FallbackPayloadReader(_rootM05D04di._singletonSignaturePayloadReaderM05D04di95, _rootM05D04di._singletonExePayloadReaderM05D04di96, _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40);
        }
    }

    /// <summary>
    /// Builds the signature payload reader from the adapter and telemetry. Both fallback builders
    /// call this one method, so field 95 is always built here.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsureSignaturePayloadReaderForLazyProvider()
    {
        if (_rootM05D04di._singletonSignaturePayloadReaderM05D04di95 == null)
        {
            if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
            {
                this.EnsureMicrosoftLoggerForLazyProvider();
                _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
            }
            // Same telemetry step as elsewhere: whichever builder runs first copies
            // MsTelemetry.Instance into field 41, and all later builders reuse it.
            if (_rootM05D04di._singletonITelemetryM05D04di41 == null)
            {
                _rootM05D04di._singletonITelemetryM05D04di41 = QuareFen.Telemetry.MsTelemetry.Instance;
            }
            _rootM05D04di._singletonSignaturePayloadReaderM05D04di95 = new QuareFen.AppCenter.Payload.SignaturePayloadReader(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonITelemetryM05D04di41);
        }
    }

    /// <summary>
    /// Has the same body as the Copy exe reader builder. The ForLazyProvider fallback builder is
    /// the one that calls this method.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsureExePayloadReaderForLazyProvider()
    {
        if (_rootM05D04di._singletonExePayloadReaderM05D04di96 == null)
        {
            if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
            {
                this.EnsureMicrosoftLoggerForLazyProvider();
                _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
            }
            if (_rootM05D04di._singletonITelemetryM05D04di41 == null)
            {
                _rootM05D04di._singletonITelemetryM05D04di41 = QuareFen.Telemetry.MsTelemetry.Instance;
            }
            _rootM05D04di._singletonExePayloadReaderM05D04di96 = new QuareFen.AppCenter.Payload.ExePayloadReader(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonITelemetryM05D04di41);
        }
    }
}
