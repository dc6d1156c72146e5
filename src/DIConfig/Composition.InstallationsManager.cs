/*
 * Builds the installations manager and everything it depends on, creating each object only once
 * and keeping it in a numbered field on _rootM05D04di so that later requests reuse it. Each Ensure
 * method first checks its own field for null. If the field is empty, it calls the Ensure methods
 * for the objects it needs, then constructs its own object, so calling one method brings in its
 * whole dependency chain. Most consumers share the logger adapter in field 40, which rests on the
 * Microsoft logger in field 39 and the test configuration in field 55. Four methods check their
 * field, take _lockM05D04di and check again; the rest check once without locking. The Copy methods
 * fill the same fields as their ForInstallations counterparts, so whichever of the pair runs first
 * creates the object.
 */
#nullable enable
#pragma warning disable 8618, 8625

namespace QuareFen.AppCenter.DIConfig
{
  internal partial class Composition : global::System.IDisposable
  {
    /// <summary>
    /// Creates the A/B installer in field 110 at most once. It is given the logger adapter, the
    /// install configuration data provider in field 77, and two factory delegates for the WinGet
    /// and WinGet CLI installers. Once field 110 is set, a call does nothing.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsureABTestWinGetInstaller()
    {
      if (_rootM05D04di._singletonABTestWinGetInstallerM05D04di110 == null)
      {
        // The adapter wraps the MicrosoftLoggerImpl in field 39. That field is read on the next
        // line, so EnsureMicrosoftLoggerForInstallations runs before it.
        if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
        {
          EnsureMicrosoftLoggerForInstallations();
          _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new global::QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
        }
        // Only the provider is created at this point. The configuration manager it wraps is still
        // not built, so this step stays cheap even on a first call.
        EnsureInstallConfigurationDataProviderForInstallations();
        // Neither installer is built here. Each is wrapped in a delegate, so it is created only
        // when the A/B installer invokes that delegate. Every call runs _initializeWinGetInstaller and returns whatever
        // field 106 then holds, so repeated calls share that field's instance.
        if (_rootM05D04di._singletonFuncM05D04di107 == null)
        {
          _rootM05D04di._singletonFuncM05D04di107 = () =>
          {
            _initializeWinGetInstaller();
            return _rootM05D04di._singletonWinGetInstallerM05D04di106;
          }
          ;
        }
        // Same deferral for the CLI installer. Each call returns field 108 after _initializeWinGetCliInstaller.
        if (_rootM05D04di._singletonFuncM05D04di109 == null)
        {
          _rootM05D04di._singletonFuncM05D04di109 = () =>
          {
            _initializeWinGetCliInstaller();
            return _rootM05D04di._singletonWinGetCliInstallerM05D04di108;
          }
          ;
        }
        // The arguments follow the ABTestWinGetInstaller constructor: adapter, data provider,
        // WinGet factory, CLI factory. Both delegate fields were filled just above, so neither is
        // null here.
        _rootM05D04di._singletonABTestWinGetInstallerM05D04di110 = new global::QuareFen.AppCenter.Installations.ABTestWinGetInstaller(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonInstallConfigurationDataProviderM05D04di77, _rootM05D04di._singletonFuncM05D04di107, _rootM05D04di._singletonFuncM05D04di109);
      }
    }

    /// <summary>
    /// Builds the installations manager in field 42 by first making sure each of its nine
    /// constructor arguments exists. On an empty root, the first objects created are field 55, then
    /// the factory in field 38, the logger in field 39 and the adapter in field 40, before any
    /// installation-specific object is made.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsureInstallationsManager()
    {
      if (_rootM05D04di._singletonInstallationsManagerM05D04di42 == null)
      {
        // This is the same adapter guard as in EnsureABTestWinGetInstaller. If either method has already created the
        // adapter, the other reuses it.
        if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
        {
          EnsureMicrosoftLoggerForInstallations();
          _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new global::QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
        }
        // The sources provider needs two objects: the production package info in field 92, which
        // has no dependencies of its own, and the shared data provider in field 77.
        if (_rootM05D04di._singletonInstallationSourcesProviderM05D04di44 == null)
        {
          if (_rootM05D04di._singletonProductionPackageInfoProviderM05D04di92 == null)
          {
            _rootM05D04di._singletonProductionPackageInfoProviderM05D04di92 = new global::QuareFen.AppCenter.Installations.ProductionPackageInfoProvider();
          }
          // The data provider is ensured again later, inside EnsureABTestWinGetInstaller. That
          // second call finds field 77 set and returns, so the sources provider and the A/B
          // installer hold the same provider object.
          EnsureInstallConfigurationDataProviderForInstallations();
          _rootM05D04di._singletonInstallationSourcesProviderM05D04di44 = new global::QuareFen.AppCenter.Installations.InstallationSourcesProvider(_rootM05D04di._singletonProductionPackageInfoProviderM05D04di92, _rootM05D04di._singletonInstallConfigurationDataProviderM05D04di77);
        }
        if (_rootM05D04di._singletonActionQueueM05D04di45 == null)
        {
          // The action queue has no constructor arguments and is the only object in this method
          // that goes into the disposables array.
          _rootM05D04di._singletonActionQueueM05D04di45 = new global::QuareFen.AppCenter.Installations.ActionQueue();
          // _disposeIndexM05D04di is post-incremented, so each disposable takes the next free
          // slot. For example, if the index is 0 on an empty root, the logger created earlier in
          // this method takes slot 0 and the index becomes 1. The queue then takes slot 1 and the
          // index becomes 2. Because this line sits inside the null guard, the queue is recorded
          // only once.
          _rootM05D04di._disposablesM05D04di[_rootM05D04di._disposeIndexM05D04di++] = _rootM05D04di._singletonActionQueueM05D04di45;
        }
        // Field 79 is read only in the constructor call at the end of this method, after this call
        // has run.
        EnsureAnalyticsService();
        // In the same way, field 90 is first read by the InstallationsManager constructor below,
        // after this call.
        _initializePackageInstaller();
        if (_rootM05D04di._singletonFuncM05D04di118 == null)
        {
          // Only the delegate is cached in field 118. Each time it is invoked it returns a new
          // InstallationProgressAccumulator built from the list passed in, so accumulators are
          // never shared between calls.
          _rootM05D04di._singletonFuncM05D04di118 = (global::System.Collections.Generic.IReadOnlyList<global::QuareFen.AppCenter.Installations.InstallationSource> installationSources) =>
          {
            return new global::QuareFen.AppCenter.Installations.InstallationProgressAccumulator(installationSources);
          }
          ;
        }
        if (_rootM05D04di._singletonInstallationSourcesBuilderM05D04di119 == null)
        {
          // The sources builder takes no constructor arguments.
          _rootM05D04di._singletonInstallationSourcesBuilderM05D04di119 = new global::QuareFen.AppCenter.Installations.InstallationSourcesBuilder();
        }
        // By now fields 40 and 77 exist, so this call only adds the two installer delegates and
        // the A/B installer in field 110.
        EnsureABTestWinGetInstaller();
        if (_rootM05D04di._singletonITelemetryM05D04di41 == null)
        {
          // Telemetry is not constructed here. Field 41 holds whatever MsTelemetry.Instance
          // returns, and the payload parser and readers further down store the same value.
          _rootM05D04di._singletonITelemetryM05D04di41 = global::QuareFen.Telemetry.MsTelemetry.Instance;
        }
        // The constructor arguments must stay in this order: adapter, sources provider, action
        // queue, analytics, package installer, accumulator factory, sources builder, A/B
        // installer, telemetry.
        _rootM05D04di._singletonInstallationsManagerM05D04di42 = new global::QuareFen.AppCenter.Installations.InstallationsManager(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonInstallationSourcesProviderM05D04di44, _rootM05D04di._singletonActionQueueM05D04di45, _rootM05D04di._singletonAnalyticsServiceM05D04di79, _rootM05D04di._singletonPackageInstallerM05D04di90, _rootM05D04di._singletonFuncM05D04di118, _rootM05D04di._singletonInstallationSourcesBuilderM05D04di119, _rootM05D04di._singletonABTestWinGetInstallerM05D04di110, _rootM05D04di._singletonITelemetryM05D04di41);
      }
    }

    /// <summary>
    /// Builds the logger adapter under _lockM05D04di. The first check skips the lock once field 40
    /// is set, so later calls cost only a null test.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsureLoggerAdapterForInstallations()
    {
      if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
      {
        lock (_lockM05D04di)
        {
          // A second thread may have created the adapter while this one was waiting for the lock,
          // so the field is checked again before building.
          if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
          {
            EnsureMicrosoftLoggerForInstallations();
            _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new global::QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
          }
        }
      }
    }

    /// <summary>
    /// Builds the executable runner in field 43 with the same check, lock and check again pattern.
    /// Its only dependency is the logger adapter.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsureExecutableRunner()
    {
      // EnsureLoggerAdapterForInstallations is called while _lockM05D04di is already held. A C# lock can be re-entered by the
      // thread that owns it, so the nested lock in EnsureLoggerAdapterForInstallations does not deadlock.
      if (_rootM05D04di._singletonExecutableRunnerM05D04di43 == null)
      {
        lock (_lockM05D04di)
        {
          if (_rootM05D04di._singletonExecutableRunnerM05D04di43 == null)
          {
            EnsureLoggerAdapterForInstallations();
            _rootM05D04di._singletonExecutableRunnerM05D04di43 = new global::QuareFen.AppCenter.ProcessManagement.ExecutableRunner(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40);
          }
        }
      }
    }

    /// <summary>
    /// Builds the prioritized installations provider in field 46 with the same locked pattern. It
    /// needs the logger adapter and the install configuration data provider.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsurePrioritizedInstallationsProvider()
    {
      // As in EnsureExecutableRunner, EnsureLoggerAdapterForInstallations and EnsureInstallConfigurationDataProviderForInstallations run inside the held lock. The provider gets the same adapter and
      // field 77 as every other consumer.
      if (_rootM05D04di._singletonPrioritizedInstallationsProviderM05D04di46 == null)
      {
        lock (_lockM05D04di)
        {
          if (_rootM05D04di._singletonPrioritizedInstallationsProviderM05D04di46 == null)
          {
            EnsureLoggerAdapterForInstallations();
            EnsureInstallConfigurationDataProviderForInstallations();
            _rootM05D04di._singletonPrioritizedInstallationsProviderM05D04di46 = new global::QuareFen.AppCenter.Installations.PrioritizedInstallationsProvider(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonInstallConfigurationDataProviderM05D04di77);
          }
        }
      }
    }

    /// <summary>
    /// Builds the test configuration in field 55. It creates the deployment context in field 53 and
    /// the document loader in field 54 if they are missing, then wraps the loader and a
    /// configuration path in a ReloadingXDocumentProvider.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsureTestConfigurationForInstallations()
    {
      if (_rootM05D04di._singletonITestConfigurationM05D04di55 == null)
      {
        if (_rootM05D04di._singletonDeploymentContextM05D04di53 == null)
        {
          _rootM05D04di._singletonDeploymentContextM05D04di53 = new global::QuareFen.Windows.DeploymentContext();
        }
        if (_rootM05D04di._singletonXDocumentLoaderM05D04di54 == null)
        {
          // The loader gets a new NullLogger rather than the shared adapter. The adapter depends
          // on field 39, and field 39 is created from the configuration this method is building,
          // so the adapter cannot exist yet on this path.
          _rootM05D04di._singletonXDocumentLoaderM05D04di54 = new global::QuareFen.Configuration.XDocumentLoader(new global::QuareFen.Logging.NullLogger());
        }
        // The path comes from TestConfigurationPathProvider and depends on the deployment
        // context's DeploymentType, so field 53 must be filled before this line.
        _rootM05D04di._singletonITestConfigurationM05D04di55 = new global::QuareFen.Configuration.TestConfiguration(new global::QuareFen.Configuration.ReloadingXDocumentProvider(_rootM05D04di._singletonXDocumentLoaderM05D04di54, global::QuareFen.Windows.TestConfigurationPathProvider.GetConfigurationPath(_rootM05D04di._singletonDeploymentContextM05D04di53.DeploymentType)));
      }
    }

    /// <summary>
    /// Creates the Microsoft logger in field 39 by passing the test configuration to the
    /// AppCenterLoggerFactory in field 38. The factory is created here if no earlier call has made
    /// it.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsureMicrosoftLoggerForInstallations()
    {
      // The logger is created from the test configuration, so EnsureTestConfigurationForInstallations must have filled field 55 before
      // CreateLogger is called.
      if (_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39 == null)
      {
        EnsureTestConfigurationForInstallations();
        if (_rootM05D04di._singletonAppCenterLoggerFactoryM05D04di38 == null)
        {
          _rootM05D04di._singletonAppCenterLoggerFactoryM05D04di38 = new global::QuareFen.AppCenter.AppCenterLoggerFactory();
        }
        _rootM05D04di._singletonMicrosoftLoggerImplM05D04di39 = _rootM05D04di._singletonAppCenterLoggerFactoryM05D04di38.CreateLogger(_rootM05D04di._singletonITestConfigurationM05D04di55);
        // The logger is added to the disposables array right after it is created, inside the null
        // guard. It therefore takes exactly one slot, however many methods later ask for it.
        _rootM05D04di._disposablesM05D04di[_rootM05D04di._disposeIndexM05D04di++] = _rootM05D04di._singletonMicrosoftLoggerImplM05D04di39;
      }
    }

    /// <summary>
    /// Builds the file-based install configuration data source in field 61. Apart from the adapter,
    /// it needs only constants.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsureFileInstallConfigurationDataSourceForInstallations()
    {
      if (_rootM05D04di._singletonFileInstallConfigurationDataSourceM05D04di61 == null)
      {
        if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
        {
          EnsureMicrosoftLoggerForInstallations();
          _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new global::QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
        }
        // This source reads InstallConfigurationDataFilePath. The store built in EnsureFileInstallConfigurationDataStoreForInstallations is given the
        // same path, so both work on one file.
        _rootM05D04di._singletonFileInstallConfigurationDataSourceM05D04di61 = new global::QuareFen.Configuration.Installer.FileInstallConfigurationDataSource(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, global::QuareFen.Constants.FilePathConstants.InstallConfigurationDataFilePath, 100, 100);
      }
    }

    /// <summary>
    /// Builds the JSON payload parser in field 99 from the logger adapter and the shared telemetry
    /// in field 41.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsureJsonPayloadParserForInstallations()
    {
      if (_rootM05D04di._singletonJsonPayloadParserM05D04di99 == null)
      {
        if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
        {
          EnsureMicrosoftLoggerForInstallations();
          _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new global::QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
        }
        if (_rootM05D04di._singletonITelemetryM05D04di41 == null)
        {
          _rootM05D04di._singletonITelemetryM05D04di41 = global::QuareFen.Telemetry.MsTelemetry.Instance;
        }
        _rootM05D04di._singletonJsonPayloadParserM05D04di99 = new global::QuareFen.AppCenter.Payload.JsonPayloadParser(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonITelemetryM05D04di41);
      }
    }

    /// <summary>
    /// Builds the signature payload reader in field 95 from the adapter and telemetry, in the same
    /// way as the JSON parser.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsureSignaturePayloadReaderForInstallations()
    {
      if (_rootM05D04di._singletonSignaturePayloadReaderM05D04di95 == null)
      {
        if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
        {
          EnsureMicrosoftLoggerForInstallations();
          _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new global::QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
        }
        if (_rootM05D04di._singletonITelemetryM05D04di41 == null)
        {
          _rootM05D04di._singletonITelemetryM05D04di41 = global::QuareFen.Telemetry.MsTelemetry.Instance;
        }
        _rootM05D04di._singletonSignaturePayloadReaderM05D04di95 = new global::QuareFen.AppCenter.Payload.SignaturePayloadReader(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonITelemetryM05D04di41);
      }
    }

    /// <summary>
    /// Builds the exe payload reader in field 96, again from the adapter and telemetry.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsureExePayloadReaderForInstallations()
    {
      if (_rootM05D04di._singletonExePayloadReaderM05D04di96 == null)
      {
        if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
        {
          EnsureMicrosoftLoggerForInstallations();
          _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new global::QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
        }
        if (_rootM05D04di._singletonITelemetryM05D04di41 == null)
        {
          _rootM05D04di._singletonITelemetryM05D04di41 = global::QuareFen.Telemetry.MsTelemetry.Instance;
        }
        _rootM05D04di._singletonExePayloadReaderM05D04di96 = new global::QuareFen.AppCenter.Payload.ExePayloadReader(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonITelemetryM05D04di41);
      }
    }

    /// <summary>
    /// Builds the fallback payload reader in field 97 from the signature reader, the exe reader and
    /// the adapter. The two readers are ensured first because their fields are passed to the
    /// constructor.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsureFallbackPayloadReaderForInstallations()
    {
      if (_rootM05D04di._singletonFallbackPayloadReaderM05D04di97 == null)
      {
        EnsureSignaturePayloadReaderForInstallations();
        EnsureExePayloadReaderForInstallations();
        // If the reader calls above had to build their readers, they have already created field
        // 40, and this guard finds it set. It only builds the adapter when both readers existed
        // and the adapter did not.
        if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
        {
          EnsureMicrosoftLoggerForInstallations();
          _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new global::QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
        }
        _rootM05D04di._singletonFallbackPayloadReaderM05D04di97 = new global::QuareFen.AppCenter.Payload.FallbackPayloadReader(_rootM05D04di._singletonSignaturePayloadReaderM05D04di95, _rootM05D04di._singletonExePayloadReaderM05D04di96, _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40);
      }
    }

    /// <summary>
    /// Builds the payload data source in field 98 from the adapter, telemetry, the JSON parser in
    /// field 99 and the fallback reader in field 97. This is the second of the two data sources the
    /// configuration manager reads.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsurePayloadInstallConfigurationDataSourceForInstallations()
    {
      if (_rootM05D04di._singletonPayloadInstallConfigurationDataSourceM05D04di98 == null)
      {
        if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
        {
          EnsureMicrosoftLoggerForInstallations();
          _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new global::QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
        }
        if (_rootM05D04di._singletonITelemetryM05D04di41 == null)
        {
          _rootM05D04di._singletonITelemetryM05D04di41 = global::QuareFen.Telemetry.MsTelemetry.Instance;
        }
        // The parser and the fallback reader share fields 40 and 41 with this data source, so the
        // guards above make them reuse the same adapter and telemetry.
        EnsureJsonPayloadParserForInstallations();
        EnsureFallbackPayloadReaderForInstallations();
        _rootM05D04di._singletonPayloadInstallConfigurationDataSourceM05D04di98 = new global::QuareFen.AppCenter.Configuration.PayloadInstallConfigurationDataSource(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonITelemetryM05D04di41, _rootM05D04di._singletonJsonPayloadParserM05D04di99, _rootM05D04di._singletonFallbackPayloadReaderM05D04di97);
      }
    }

    /// <summary>
    /// Builds the file-based data store in field 62. It uses the same
    /// InstallConfigurationDataFilePath as the file source, along with the default data generator
    /// in field 63.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsureFileInstallConfigurationDataStoreForInstallations()
    {
      if (_rootM05D04di._singletonFileInstallConfigurationDataStoreM05D04di62 == null)
      {
        if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
        {
          EnsureMicrosoftLoggerForInstallations();
          _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new global::QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
        }
        if (_rootM05D04di._singletonDefaultInstallConfigurationDataGeneratorM05D04di63 == null)
        {
          if (_rootM05D04di._singletonDefaultProductModulesPairM05D04di65 == null)
          {
            // Field 65 is filled from the constant AppCenterDefaultProductModulesPair. The
            // generator is built from it and shared with the configuration manager.
            _rootM05D04di._singletonDefaultProductModulesPairM05D04di65 = global::QuareFen.Constants.InstallConfigurationDataConstants.AppCenterDefaultProductModulesPair;
          }
          _rootM05D04di._singletonDefaultInstallConfigurationDataGeneratorM05D04di63 = new global::QuareFen.Configuration.Installer.DefaultInstallConfigurationDataGenerator(_rootM05D04di._singletonDefaultProductModulesPairM05D04di65);
        }
        // The trailing integers are 100 and 10 here but 100 and 100 for the file source, so the
        // two constructors are not given matching values.
        _rootM05D04di._singletonFileInstallConfigurationDataStoreM05D04di62 = new global::QuareFen.Configuration.Installer.FileInstallConfigurationDataStore(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonDefaultInstallConfigurationDataGeneratorM05D04di63, global::QuareFen.Constants.FilePathConstants.InstallConfigurationDataFilePath, 100, 10);
      }
    }

    /// <summary>
    /// Builds the install configuration manager in field 64 under _lockM05D04di, with a check
    /// before and after taking the lock. Its dependency chain includes both data sources, the
    /// store, the generator and the payload parser and readers, so it is the most expensive object
    /// in this file.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsureInstallConfigurationManagerForInstallations()
    {
      if (_rootM05D04di._singletonInstallConfigurationManagerM05D04di64 == null)
      {
        lock (_lockM05D04di)
        {
          if (_rootM05D04di._singletonInstallConfigurationManagerM05D04di64 == null)
          {
            if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
            {
              EnsureMicrosoftLoggerForInstallations();
              _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new global::QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
            }
            // The three nested Ensure calls have no locks of their own. When reached through this
            // method, they run while _lockM05D04di is held.
            EnsureFileInstallConfigurationDataSourceForInstallations();
            EnsurePayloadInstallConfigurationDataSourceForInstallations();
            EnsureFileInstallConfigurationDataStoreForInstallations();
            // After EnsureFileInstallConfigurationDataStoreForInstallations this field is normally set already. The guard just ensures the manager
            // gets the generator instance that the store also holds.
            if (_rootM05D04di._singletonDefaultInstallConfigurationDataGeneratorM05D04di63 == null)
            {
              if (_rootM05D04di._singletonDefaultProductModulesPairM05D04di65 == null)
              {
                _rootM05D04di._singletonDefaultProductModulesPairM05D04di65 = global::QuareFen.Constants.InstallConfigurationDataConstants.AppCenterDefaultProductModulesPair;
              }
              _rootM05D04di._singletonDefaultInstallConfigurationDataGeneratorM05D04di63 = new global::QuareFen.Configuration.Installer.DefaultInstallConfigurationDataGenerator(_rootM05D04di._singletonDefaultProductModulesPairM05D04di65);
            }
            // The arguments follow the InstallConfigurationManager constructor: adapter, file
            // source, payload source, store, generator.
            _rootM05D04di._singletonInstallConfigurationManagerM05D04di64 = new global::QuareFen.AppCenter.Configuration.InstallConfigurationManager(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonFileInstallConfigurationDataSourceM05D04di61, _rootM05D04di._singletonPayloadInstallConfigurationDataSourceM05D04di98, _rootM05D04di._singletonFileInstallConfigurationDataStoreM05D04di62, _rootM05D04di._singletonDefaultInstallConfigurationDataGeneratorM05D04di63);
          }
        }
      }
    }

    /// <summary>
    /// Fills field 77, the data provider the installers and sources provider take. Field 76 holds
    /// the concrete InstallConfigurationDataProvider, and field 77 is set to that same reference.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsureInstallConfigurationDataProviderForInstallations()
    {
      if (_rootM05D04di._singletonInstallConfigurationDataProviderM05D04di77 == null)
      {
        // If an earlier path already set field 76 but not field 77, the existing provider is
        // reused and no second one is created.
        if (_rootM05D04di._singletonInstallConfigurationDataProviderM05D04di76 == null)
        {
          // GetInstallConfigurationManagerForInstallations is passed as a delegate, not called here. The configuration manager and its file,
          // payload and store chain are built only when the provider first invokes it.
          _rootM05D04di._singletonInstallConfigurationDataProviderM05D04di76 = new global::QuareFen.AppCenter.Configuration.InstallConfigurationDataProvider(GetInstallConfigurationManagerForInstallations);
        }
        // From here on, fields 76 and 77 refer to one object, and consumers in this file read
        // field 77.
        _rootM05D04di._singletonInstallConfigurationDataProviderM05D04di77 = _rootM05D04di._singletonInstallConfigurationDataProviderM05D04di76;
      }
    }

    /// <summary>
    /// Every invocation goes through EnsureInstallConfigurationManagerForInstallations, so the manager is created at most once, under the lock,
    /// however often the provider calls this.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private global::QuareFen.Configuration.Installer.IInstallConfigurationManager GetInstallConfigurationManagerForInstallations()
    {
      // Reaching the lock here means the first call builds the whole manager chain, and later
      // calls only pass the unlocked null check.
      EnsureInstallConfigurationManagerForInstallations();
      // Field 64 is assigned only inside the guarded block of
      // EnsureInstallConfigurationManagerForInstallations, so each call returns the same manager.
      return _rootM05D04di._singletonInstallConfigurationManagerM05D04di64;
    }

    /// <summary>
    /// Builds the same test configuration as EnsureTestConfigurationForInstallations. Whichever runs first sets field 55, and the other
    /// then does nothing.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsureTestConfigurationCopy()
    {
      if (_rootM05D04di._singletonITestConfigurationM05D04di55 == null)
      {
        if (_rootM05D04di._singletonDeploymentContextM05D04di53 == null)
        {
          _rootM05D04di._singletonDeploymentContextM05D04di53 = new global::QuareFen.Windows.DeploymentContext();
        }
        if (_rootM05D04di._singletonXDocumentLoaderM05D04di54 == null)
        {
          _rootM05D04di._singletonXDocumentLoaderM05D04di54 = new global::QuareFen.Configuration.XDocumentLoader(new global::QuareFen.Logging.NullLogger());
        }
        // The ReloadingXDocumentProvider gets the loader in field 54 and the path for the current
        // DeploymentType, the same as in EnsureTestConfigurationForInstallations.
        _rootM05D04di._singletonITestConfigurationM05D04di55 = new global::QuareFen.Configuration.TestConfiguration(new global::QuareFen.Configuration.ReloadingXDocumentProvider(_rootM05D04di._singletonXDocumentLoaderM05D04di54, global::QuareFen.Windows.TestConfigurationPathProvider.GetConfigurationPath(_rootM05D04di._singletonDeploymentContextM05D04di53.DeploymentType)));
      }
    }

    /// <summary>
    /// Builds the same logger as EnsureMicrosoftLoggerForInstallations, using EnsureTestConfigurationCopy for the test configuration. The guard on field 39
    /// keeps it from being created or added to the disposables array twice.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsureMicrosoftLoggerCopy()
    {
      if (_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39 == null)
      {
        EnsureTestConfigurationCopy();
        if (_rootM05D04di._singletonAppCenterLoggerFactoryM05D04di38 == null)
        {
          _rootM05D04di._singletonAppCenterLoggerFactoryM05D04di38 = new global::QuareFen.AppCenter.AppCenterLoggerFactory();
        }
        // The test configuration passed in is the one in field 55, whether
        // EnsureTestConfigurationCopy or EnsureTestConfigurationForInstallations created it.
        _rootM05D04di._singletonMicrosoftLoggerImplM05D04di39 = _rootM05D04di._singletonAppCenterLoggerFactoryM05D04di38.CreateLogger(_rootM05D04di._singletonITestConfigurationM05D04di55);
        _rootM05D04di._disposablesM05D04di[_rootM05D04di._disposeIndexM05D04di++] = _rootM05D04di._singletonMicrosoftLoggerImplM05D04di39;
      }
    }

    /// <summary>
    /// Builds the same file source as EnsureFileInstallConfigurationDataSourceForInstallations. Only the logger path differs, going through EnsureMicrosoftLoggerCopy instead
    /// of EnsureMicrosoftLoggerForInstallations.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsureFileInstallConfigurationDataSourceCopy()
    {
      if (_rootM05D04di._singletonFileInstallConfigurationDataSourceM05D04di61 == null)
      {
        if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
        {
          EnsureMicrosoftLoggerCopy();
          _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new global::QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
        }
        // The path and both trailing integers match
        // EnsureFileInstallConfigurationDataSourceForInstallations, so either method leaves an
        // identical source in field 61.
        _rootM05D04di._singletonFileInstallConfigurationDataSourceM05D04di61 = new global::QuareFen.Configuration.Installer.FileInstallConfigurationDataSource(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, global::QuareFen.Constants.FilePathConstants.InstallConfigurationDataFilePath, 100, 100);
      }
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsureJsonPayloadParserCopy()
    {
      // Builds the same JSON parser as EnsureJsonPayloadParserForInstallations. If either has already run, this one does nothing.
      if (_rootM05D04di._singletonJsonPayloadParserM05D04di99 == null)
      {
        if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
        {
          // This path gets the logger through EnsureMicrosoftLoggerCopy. That fills the same field
          // 39 and then the same adapter field 40 that the ForInstallations path uses.
          EnsureMicrosoftLoggerCopy();
          _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new global::QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
        }
        if (_rootM05D04di._singletonITelemetryM05D04di41 == null)
        {
          _rootM05D04di._singletonITelemetryM05D04di41 = global::QuareFen.Telemetry.MsTelemetry.Instance;
        }
        // The parser receives the shared adapter and telemetry. Either method therefore leaves
        // field 99 holding a parser that logs through field 40.
        _rootM05D04di._singletonJsonPayloadParserM05D04di99 = new global::QuareFen.AppCenter.Payload.JsonPayloadParser(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonITelemetryM05D04di41);
      }
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private void EnsureSignaturePayloadReaderCopy()
    {
      // Builds the same signature reader as EnsureSignaturePayloadReaderForInstallations, guarded by the same field 95.
      if (_rootM05D04di._singletonSignaturePayloadReaderM05D04di95 == null)
      {
        if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
        {
          // As in the other Copy methods, the logger comes through EnsureMicrosoftLoggerCopy, but
          // the adapter ends up in the shared field 40.
          EnsureMicrosoftLoggerCopy();
          _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new global::QuareFen.Logging.QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
        }
        if (_rootM05D04di._singletonITelemetryM05D04di41 == null)
        {
          _rootM05D04di._singletonITelemetryM05D04di41 = global::QuareFen.Telemetry.MsTelemetry.Instance;
        }
        // Field 95 filled here is the same field the fallback reader takes as its first argument,
        // so this reader is reused if EnsureFallbackPayloadReaderForInstallations runs later.
        _rootM05D04di._singletonSignaturePayloadReaderM05D04di95 = new global::QuareFen.AppCenter.Payload.SignaturePayloadReader(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonITelemetryM05D04di41);
      }
    }
  }
}
#pragma warning restore 8618, 8625
