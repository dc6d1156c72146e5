/*
 * Lazily builds and caches the singleton object graph behind the install configuration manager,
 * and maps requested service types to composition roots. GetInstallConfigurationManagerM05D04di
 * creates each missing dependency inside a double-checked lock on _lockM05D04di and stores it on
 * _rootM05D04di for reuse. EnsureMicrosoftLoggerM05D04di and EnsureTestConfigurationM05D04di
 * create the logger and the test configuration it needs on demand, and the logger is also recorded
 * in the disposables array. The resolver classes return one root per type for an untagged request
 * and otherwise fall back to a base that throws. PureDiServiceLocator exposes Resolve through
 * IServiceLocator.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using CommonServiceLocator;
using QuareFen.AppCenter.Analytics;
using QuareFen.AppCenter.Configuration;
using QuareFen.AppCenter.Installations;
using QuareFen.AppCenter.Payload;
using QuareFen.AppCenter.ViewModels;
using QuareFen.Configuration;
using QuareFen.Configuration.Installer;
using QuareFen.Constants;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Data;
using QuareFen.Logging;
using QuareFen.Telemetry;
using QuareFen.Windows;

namespace QuareFen.AppCenter.DIConfig {
  internal partial class Composition: IDisposable {
    /// <summary>
    /// Returns the shared install configuration manager, building it and any missing dependencies
    /// on first use. The build order is the logger adapter, the file data source, the payload data
    /// source with its parser and readers, the file data store, the default data generator, and
    /// finally the manager.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private IInstallConfigurationManager GetInstallConfigurationManagerM05D04di() {
      // This unlocked check lets calls after the first one skip the lock entirely.
      if (_rootM05D04di._singletonInstallConfigurationManagerM05D04di64 == null)
      {
      // All construction below runs while holding _lockM05D04di, so two threads cannot run these
      // nested null checks at the same time.
      lock(_lockM05D04di)
      {
      // The field is checked again under the lock because another thread may have built the
      // manager while this one waited. Without this check the graph would be built twice.
      if (_rootM05D04di._singletonInstallConfigurationManagerM05D04di64 == null)
      {
      if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
      {
      // The adapter wraps the Microsoft logger field, which stays null until
      // EnsureMicrosoftLoggerM05D04di has run, so this call must come before the constructor.
      EnsureMicrosoftLoggerM05D04di();
      _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
      }

      if (_rootM05D04di._singletonFileInstallConfigurationDataSourceM05D04di61 == null)
      {
      if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
      {
      EnsureMicrosoftLoggerM05D04di();
      _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
      }

      // This uses the same file path constant as the data store built below, so both objects point
      // at one file.
      _rootM05D04di._singletonFileInstallConfigurationDataSourceM05D04di61 = new FileInstallConfigurationDataSource(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, FilePathConstants.InstallConfigurationDataFilePath, 100, 100);
      }

      // The payload source needs the logger adapter, telemetry, a JSON payload parser and a
      // fallback reader. Each of these is created here only if its field is still null, and later
      // singletons reuse them.
      if (_rootM05D04di._singletonPayloadInstallConfigurationDataSourceM05D04di98 == null)
      {
      if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
      {
      EnsureMicrosoftLoggerM05D04di();
      _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
      }

      if (_rootM05D04di._singletonITelemetryM05D04di41 == null)
      {
      // Telemetry is not constructed; the field takes the existing MsTelemetry.Instance object.
      _rootM05D04di._singletonITelemetryM05D04di41 = MsTelemetry.Instance;
      }

      // The JSON parser shares the same logger adapter and telemetry instances as the other
      // payload components.
      if (_rootM05D04di._singletonJsonPayloadParserM05D04di99 == null)
      {
      if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
      {
      EnsureMicrosoftLoggerM05D04di();
      _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
      }

      if (_rootM05D04di._singletonITelemetryM05D04di41 == null)
      {
      _rootM05D04di._singletonITelemetryM05D04di41 = MsTelemetry.Instance;
      }

      _rootM05D04di._singletonJsonPayloadParserM05D04di99 = new JsonPayloadParser(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonITelemetryM05D04di41);
      }

      // The fallback reader is composed from the signature reader and the exe reader, so both must
      // exist before its constructor runs.
      if (_rootM05D04di._singletonFallbackPayloadReaderM05D04di97 == null)
      {
      if (_rootM05D04di._singletonSignaturePayloadReaderM05D04di95 == null)
      {
      if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
      {
      EnsureMicrosoftLoggerM05D04di();
      _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
      }

      if (_rootM05D04di._singletonITelemetryM05D04di41 == null)
      {
      _rootM05D04di._singletonITelemetryM05D04di41 = MsTelemetry.Instance;
      }

      _rootM05D04di._singletonSignaturePayloadReaderM05D04di95 = new SignaturePayloadReader(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonITelemetryM05D04di41);
      }

      // The exe reader is built the same way as the signature reader, with the same logger adapter
      // and telemetry arguments.
      if (_rootM05D04di._singletonExePayloadReaderM05D04di96 == null)
      {
      if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
      {
      EnsureMicrosoftLoggerM05D04di();
      _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
      }

      if (_rootM05D04di._singletonITelemetryM05D04di41 == null)
      {
      _rootM05D04di._singletonITelemetryM05D04di41 = MsTelemetry.Instance;
      }

      _rootM05D04di._singletonExePayloadReaderM05D04di96 = new ExePayloadReader(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonITelemetryM05D04di41);
      }

      if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
      {
      EnsureMicrosoftLoggerM05D04di();
      _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
      }

      // Arguments are positional: the signature reader first, then the exe reader, then the logger
      // adapter.
      _rootM05D04di._singletonFallbackPayloadReaderM05D04di97 = new FallbackPayloadReader(_rootM05D04di._singletonSignaturePayloadReaderM05D04di95, _rootM05D04di._singletonExePayloadReaderM05D04di96, _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40);
      }

      _rootM05D04di._singletonPayloadInstallConfigurationDataSourceM05D04di98 = new PayloadInstallConfigurationDataSource(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonITelemetryM05D04di41, _rootM05D04di._singletonJsonPayloadParserM05D04di99, _rootM05D04di._singletonFallbackPayloadReaderM05D04di97);
      }

      // The file data store needs the default data generator, which in turn needs the default
      // product modules pair from InstallConfigurationDataConstants.
      if (_rootM05D04di._singletonFileInstallConfigurationDataStoreM05D04di62 == null)
      {
      if (_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 == null)
      {
      EnsureMicrosoftLoggerM05D04di();
      _rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40 = new QuareFenLoggerAdapter(_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39);
      }

      if (_rootM05D04di._singletonDefaultInstallConfigurationDataGeneratorM05D04di63 == null)
      {
      if (_rootM05D04di._singletonDefaultProductModulesPairM05D04di65 == null)
      {
      _rootM05D04di._singletonDefaultProductModulesPairM05D04di65 = InstallConfigurationDataConstants.AppCenterDefaultProductModulesPair;
      }

      _rootM05D04di._singletonDefaultInstallConfigurationDataGeneratorM05D04di63 = new DefaultInstallConfigurationDataGenerator(_rootM05D04di._singletonDefaultProductModulesPairM05D04di65);
      }

      _rootM05D04di._singletonFileInstallConfigurationDataStoreM05D04di62 = new FileInstallConfigurationDataStore(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonDefaultInstallConfigurationDataGeneratorM05D04di63, FilePathConstants.InstallConfigurationDataFilePath, 100, 10);
      }

      // The manager takes the generator directly, so it is ensured here too. When the store was
      // built in this call, this is the same instance the store received.
      if (_rootM05D04di._singletonDefaultInstallConfigurationDataGeneratorM05D04di63 == null)
      {
      if (_rootM05D04di._singletonDefaultProductModulesPairM05D04di65 == null)
      {
      _rootM05D04di._singletonDefaultProductModulesPairM05D04di65 = InstallConfigurationDataConstants.AppCenterDefaultProductModulesPair;
      }

      _rootM05D04di._singletonDefaultInstallConfigurationDataGeneratorM05D04di63 = new DefaultInstallConfigurationDataGenerator(_rootM05D04di._singletonDefaultProductModulesPairM05D04di65);
      }

      // Assigned last, after every argument exists. This is the field that the unlocked check at
      // the top tests.
      _rootM05D04di._singletonInstallConfigurationManagerM05D04di64 = new InstallConfigurationManager(_rootM05D04di._singletonQuareFenLoggerAdapterM05D04di40, _rootM05D04di._singletonFileInstallConfigurationDataSourceM05D04di61, _rootM05D04di._singletonPayloadInstallConfigurationDataSourceM05D04di98, _rootM05D04di._singletonFileInstallConfigurationDataStoreM05D04di62, _rootM05D04di._singletonDefaultInstallConfigurationDataGeneratorM05D04di63);
      }
      }
      }

      // Later calls return this stored instance, so every caller shares one manager.
      return _rootM05D04di._singletonInstallConfigurationManagerM05D04di64;
    }

    /// <summary>
    /// Creates the test configuration singleton, and the deployment context and XML loader it
    /// depends on, each only if missing. It takes no lock itself; when reached from
    /// GetInstallConfigurationManagerM05D04di it runs under that method's lock.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void EnsureTestConfigurationM05D04di() {
      if (_rootM05D04di._singletonITestConfigurationM05D04di55 == null)
      {
      if (_rootM05D04di._singletonDeploymentContextM05D04di53 == null)
      {
      _rootM05D04di._singletonDeploymentContextM05D04di53 = new DeploymentContext();
      }

      if (_rootM05D04di._singletonXDocumentLoaderM05D04di54 == null)
      {
      // The loader gets a new NullLogger instead of the app logger, because the app logger is
      // created from the test configuration built here.
      _rootM05D04di._singletonXDocumentLoaderM05D04di54 = new XDocumentLoader(new NullLogger());
      }

      // The test configuration file location depends on the deployment type, so the deployment
      // context must exist first.
      // No reload interval is given: default(TimeSpan?) passes null.
      _rootM05D04di._singletonITestConfigurationM05D04di55 = new TestConfiguration(new ReloadingXDocumentProvider(_rootM05D04di._singletonXDocumentLoaderM05D04di54, TestConfigurationPathProvider.GetConfigurationPath(_rootM05D04di._singletonDeploymentContextM05D04di53.DeploymentType), default(TimeSpan?)));
      }
    }

    /// <summary>
    /// Creates the Microsoft logger once. The factory's CreateLogger needs the test configuration,
    /// so EnsureTestConfigurationM05D04di must run first.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void EnsureMicrosoftLoggerM05D04di() {
      if (_rootM05D04di._singletonMicrosoftLoggerImplM05D04di39 == null)
      {
      EnsureTestConfigurationM05D04di();
      if (_rootM05D04di._singletonAppCenterLoggerFactoryM05D04di38 == null)
      {
      _rootM05D04di._singletonAppCenterLoggerFactoryM05D04di38 = new AppCenterLoggerFactory();
      }

      _rootM05D04di._singletonMicrosoftLoggerImplM05D04di39 = _rootM05D04di._singletonAppCenterLoggerFactoryM05D04di38.CreateLogger(_rootM05D04di._singletonITestConfigurationM05D04di55);
      // The logger is stored in the disposables array at the current index. The post-increment
      // then moves the index so the next disposable takes the following slot.
      _rootM05D04di._disposablesM05D04di[_rootM05D04di._disposeIndexM05D04di++] = _rootM05D04di._singletonMicrosoftLoggerImplM05D04di39;
      }
    }

    /// <summary>
    /// Base resolver for one service type. Both methods throw InvalidOperationException, so any
    /// type or tag without an override fails. The message joins CannotResolveMessageM05D04di, the
    /// tag in quotes when one is given, OfTypeMessageM05D04di, and the type name.
    /// </summary>
    private class ResolverM05D04di<T>: Pure.DI.IResolver<Composition, T> {
      /// <summary>
      /// Value is static in a generic class, so each closed type T has its own field.
      /// </summary>
      public static Pure.DI.IResolver<Composition, T> Value = new ResolverM05D04di<T>();

      public virtual T Resolve(Composition composite) {
        throw new InvalidOperationException($"{CannotResolveMessageM05D04di}{OfTypeMessageM05D04di}{typeof(T)}.");
      }

      public virtual T ResolveByTag(Composition composite, object tag) {
        throw new InvalidOperationException($"{CannotResolveMessageM05D04di}\"{tag}\" {OfTypeMessageM05D04di}{typeof(T)}.");
      }
    }

    /// <summary>
    /// Ten sealed subclasses, numbered 0000 to 0009, each bind one service type to one composition
    /// root property. This one serves Bootstrapper from RootM05D04di10.
    /// </summary>
    private sealed class ResolverM05D04di_0000 : ResolverM05D04di<Bootstrapper> {
      public override Bootstrapper Resolve(Composition composition) {
        return composition.RootM05D04di10;
      }

      /// <summary>
      /// Only a null tag, meaning an untagged request, resolves here. Any other tag falls through
      /// to the base method, which throws with the tag in its message.
      /// </summary>
      public override Bootstrapper ResolveByTag(Composition composition, object tag) {
        switch (tag) {
          case null:
            return composition.RootM05D04di10;
        }

        return base.ResolveByTag(composition, tag);
      }
    }

    private sealed class ResolverM05D04di_0001 : ResolverM05D04di<ILogger> {
      public override ILogger Resolve(Composition composition) {
        return composition.RootM05D04di9;
      }

      public override ILogger ResolveByTag(Composition composition, object tag) {
        switch (tag) {
          case null:
            return composition.RootM05D04di9;
        }

        return base.ResolveByTag(composition, tag);
      }
    }

    private sealed class ResolverM05D04di_0002 : ResolverM05D04di<ITelemetry> {
      public override ITelemetry Resolve(Composition composition) {
        return composition.RootM05D04di8;
      }

      public override ITelemetry ResolveByTag(Composition composition, object tag) {
        switch (tag) {
          case null:
            return composition.RootM05D04di8;
        }

        return base.ResolveByTag(composition, tag);
      }
    }

    private sealed class ResolverM05D04di_0003 : ResolverM05D04di<MainWindowViewModel> {
      public override MainWindowViewModel Resolve(Composition composition) {
        return composition.RootM05D04di7;
      }

      public override MainWindowViewModel ResolveByTag(Composition composition, object tag) {
        switch (tag) {
          case null:
            return composition.RootM05D04di7;
        }

        return base.ResolveByTag(composition, tag);
      }
    }

    private sealed class ResolverM05D04di_0004 : ResolverM05D04di<AnalyticsClient> {
      public override AnalyticsClient Resolve(Composition composition) {
        return composition.RootM05D04di6;
      }

      public override AnalyticsClient ResolveByTag(Composition composition, object tag) {
        switch (tag) {
          case null:
            return composition.RootM05D04di6;
        }

        return base.ResolveByTag(composition, tag);
      }
    }

    private sealed class ResolverM05D04di_0005 : ResolverM05D04di<IAutoInstallationsProvider> {
      public override IAutoInstallationsProvider Resolve(Composition composition) {
        return composition.RootM05D04di5;
      }

      public override IAutoInstallationsProvider ResolveByTag(Composition composition, object tag) {
        switch (tag) {
          case null:
            return composition.RootM05D04di5;
        }

        return base.ResolveByTag(composition, tag);
      }
    }

    private sealed class ResolverM05D04di_0006 : ResolverM05D04di<IAppVersionProvider> {
      public override IAppVersionProvider Resolve(Composition composition) {
        return composition.RootM05D04di4;
      }

      public override IAppVersionProvider ResolveByTag(Composition composition, object tag) {
        switch (tag) {
          case null:
            return composition.RootM05D04di4;
        }

        return base.ResolveByTag(composition, tag);
      }
    }

    private sealed class ResolverM05D04di_0007 : ResolverM05D04di<IInstallationSourceUiDescriptorProvider> {
      public override IInstallationSourceUiDescriptorProvider Resolve(Composition composition) {
        return composition.RootM05D04di3;
      }

      public override IInstallationSourceUiDescriptorProvider ResolveByTag(Composition composition, object tag) {
        switch (tag) {
          case null:
            return composition.RootM05D04di3;
        }

        return base.ResolveByTag(composition, tag);
      }
    }

    private sealed class ResolverM05D04di_0008 : ResolverM05D04di<IInstallationErrorInfoProvider> {
      public override IInstallationErrorInfoProvider Resolve(Composition composition) {
        return composition.RootM05D04di2;
      }

      public override IInstallationErrorInfoProvider ResolveByTag(Composition composition, object tag) {
        switch (tag) {
          case null:
            return composition.RootM05D04di2;
        }

        return base.ResolveByTag(composition, tag);
      }
    }

    private sealed class ResolverM05D04di_0009 : ResolverM05D04di<IUserFlowProvider> {
      public override IUserFlowProvider Resolve(Composition composition) {
        return composition.RootM05D04di1;
      }

      public override IUserFlowProvider ResolveByTag(Composition composition, object tag) {
        switch (tag) {
          case null:
            return composition.RootM05D04di1;
        }

        return base.ResolveByTag(composition, tag);
      }
    }
  }

  /// <summary>
  /// Adapts the composition to the CommonServiceLocator IServiceLocator interface, sending each
  /// single-instance lookup to composition.Resolve.
  /// </summary>
  internal class PureDiServiceLocator : IServiceLocator {
    private readonly Composition composition;

    public PureDiServiceLocator(Composition composition) {
      this.composition = composition;
    }

    public IEnumerable<object> GetAllInstances(Type serviceType) {
      throw new NotImplementedException();
    }

    public IEnumerable<TService> GetAllInstances<TService>() {
      throw new NotImplementedException();
    }

    public object GetInstance(Type serviceType) {
      return composition.Resolve(serviceType);
    }

    /// <summary>
    /// The key is passed on as the second argument of Resolve.
    /// </summary>
    public object GetInstance(Type serviceType, string key) {
      return composition.Resolve(serviceType, key);
    }

    /// <summary>
    /// The generic overloads resolve by typeof(TService) and cast the returned object to TService.
    /// </summary>
    public TService GetInstance<TService>() {
      return (TService) composition.Resolve(typeof(TService));
    }

    public TService GetInstance<TService>(string key) {
      return (TService) composition.Resolve(typeof(TService), key);
    }

    /// <summary>
    /// Gives the same result as GetInstance(Type), so the locator can also be used as an
    /// IServiceProvider.
    /// </summary>
    public object GetService(Type serviceType) {
      return composition.Resolve(serviceType);
    }
  }
}
