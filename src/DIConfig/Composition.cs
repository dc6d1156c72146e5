/*
 * Holds the state of a Pure.DI composition that implements IDisposable: a static table of
 * resolvers with its size, two message fragments, a reference to a root Composition, a lock
 * object, an object array with an int index, and a field for each singleton service. Singleton
 * fields are typed either to a concrete service class, to an interface such as ITelemetry or
 * ITestConfiguration, or to a Func factory. A trailing number sets fields of the same type apart.
 * ConfigurationManager, for example, has three fields, 67, 68 and 69. The class is partial and
 * excluded from code coverage.
 */
namespace QuareFen.AppCenter.DIConfig;

#pragma warning disable CS0067, CS0169, CS0219, CS0414, CS8424
using global::System;
using global::System.ComponentModel;
using global::System.Diagnostics.CodeAnalysis;
using global::System.Collections.Generic;
using global::System.Runtime.CompilerServices;
using global::System.Runtime.ExceptionServices;
using global::QuareFen.AppCenter.Analytics;
using global::QuareFen.AppCenter.Configuration;
using global::QuareFen.AppCenter.Installations;
using global::QuareFen.AppCenter.IO;
using global::QuareFen.AppCenter.Payload;
using global::QuareFen.AppCenter.ProcessManagement;
using global::QuareFen.AppCenter.ViewModels;
using global::QuareFen.Configuration;
using global::QuareFen.Configuration.Installer;
using global::QuareFen.Constants;
using global::QuareFen.Constants.Analytics;
using global::QuareFen.Logging;
using global::QuareFen.PackageUpdater.Service;
using global::QuareFen.Telemetry;
using global::QuareFen.Windows;
using global::QuareFen.Windows.ABTests;
using global::QuareFen.Windows.Packages;
using global::Quarefen.GA4AnalyticsLegacy;

[ExcludeFromCodeCoverage]
internal partial class Composition: IDisposable
{
  /// <summary>
  /// Being static and readonly, this table can only be assigned by a static initializer or the
  /// static constructor. Every Composition instance therefore reads the same array, whose entries
  /// pair values with resolvers from a Composition to an object.
  /// </summary>
  private static readonly Pure.DI.Pair<Pure.DI.IResolver<Composition, object>>[] _bucketsM05D04di;
  /// <summary>
  /// This fragment ends in a space, so joining it with OfTypeMessageM05D04di reads "Cannot resolve
  /// composition root of type " and still leaves room for a type name at the end.
  /// </summary>
  private const string CannotResolveMessageM05D04di = "Cannot resolve composition root ";
  private const string OfTypeMessageM05D04di = "of type ";
  /// <summary>
  /// Readonly, so only a constructor can set which Composition counts as the root; after that the
  /// reference cannot be changed for this instance's lifetime.
  /// </summary>
  private readonly Composition _rootM05D04di;
  /// <summary>
  /// Readonly, so no code can swap this object after construction; any code that locks on it always
  /// gets the same monitor.
  /// </summary>
  private readonly object _lockM05D04di;
  /// <summary>
  /// This is a plain mutable int that starts at zero. It sits beside _disposablesM05D04di as the
  /// only non-singleton state that can change after construction.
  /// </summary>
  private int _disposeIndexM05D04di;
  /// <summary>
  /// As static readonly, this size is fixed once for the type, just as _bucketsM05D04di is, so the
  /// two stay constant together across every instance.
  /// </summary>
  private static readonly int _bucketSizeM05D04di;
  private UserFlowProvider _singletonUserFlowProviderM05D04di117;
  /// <summary>
  /// Fields 76, 77 and 78 hold the one shared provider, under the three types it is bound as
  /// (the class, IInstallConfigurationDataProvider and IInstallConfigurationDataCache).
  /// </summary>
  private InstallConfigurationDataProvider _singletonInstallConfigurationDataProviderM05D04di77;
  /// <summary>
  /// The number 76 is declared here, while 78 is declared further down. Field order has no effect,
  /// because none of these fields has an initializer.
  /// </summary>
  private InstallConfigurationDataProvider _singletonInstallConfigurationDataProviderM05D04di76;
  private InstallConfigurationManager _singletonInstallConfigurationManagerM05D04di64;
  private QuareFenLoggerAdapter _singletonQuareFenLoggerAdapterM05D04di40;
  private FileInstallConfigurationDataSource _singletonFileInstallConfigurationDataSourceM05D04di61;
  private PayloadInstallConfigurationDataSource _singletonPayloadInstallConfigurationDataSourceM05D04di98;
  private FileInstallConfigurationDataStore _singletonFileInstallConfigurationDataStoreM05D04di62;
  private DefaultInstallConfigurationDataGenerator _singletonDefaultInstallConfigurationDataGeneratorM05D04di63;
  private DefaultProductModulesPair _singletonDefaultProductModulesPairM05D04di65;
  private MicrosoftLoggerImpl _singletonMicrosoftLoggerImplM05D04di39;
  /// <summary>
  /// This field is typed to the interface rather than a class, so the object it holds may be any
  /// implementation of ITestConfiguration.
  /// </summary>
  private ITestConfiguration _singletonITestConfigurationM05D04di55;
  private AppCenterLoggerFactory _singletonAppCenterLoggerFactoryM05D04di38;
  private DeploymentContext _singletonDeploymentContextM05D04di53;
  private XDocumentLoader _singletonXDocumentLoaderM05D04di54;
  private ITelemetry _singletonITelemetryM05D04di41;
  private JsonPayloadParser _singletonJsonPayloadParserM05D04di99;
  private FallbackPayloadReader _singletonFallbackPayloadReaderM05D04di97;
  private SignaturePayloadReader _singletonSignaturePayloadReaderM05D04di95;
  private ExePayloadReader _singletonExePayloadReaderM05D04di96;
  private InstallationErrorInfoProvider _singletonInstallationErrorInfoProviderM05D04di116;
  private InstallationSourceUiDescriptorProvider _singletonInstallationSourceUiDescriptorProviderM05D04di111;
  private AppVersionProvider _singletonAppVersionProviderM05D04di93;
  private AutoInstallationsProvider _singletonAutoInstallationsProviderM05D04di83;
  /// <summary>
  /// Fields 67, 68 and 69 hold the one shared ConfigurationManager, under the three types it is
  /// bound as (the class, IConfigurationProvider and IConfigurationStorage).
  /// </summary>
  private ConfigurationManager _singletonConfigurationManagerM05D04di68;
  /// <summary>
  /// The number 67 is the second ConfigurationManager field. The third, 69, is declared near the
  /// end of the class.
  /// </summary>
  private ConfigurationManager _singletonConfigurationManagerM05D04di67;
  /// <summary>
  /// Fields 74 and 75 hold the one shared AnalyticsClient, under the class and
  /// IAnalyticsClient.
  /// </summary>
  private AnalyticsClient _singletonAnalyticsClientM05D04di74;
  private GA4AnalyticsAsyncImpl _singletonGA4AnalyticsAsyncImplM05D04di73;
  private NicknamesToGAConfigurationConverter _singletonNicknamesToGAConfigurationConverterM05D04di70;
  private AnalyticStreamToNicknamesConverter _singletonAnalyticStreamToNicknamesConverterM05D04di71;
  private EnvironmentContext _singletonEnvironmentContextM05D04di56;
  private DefaultAnalyticsConfiguration _singletonDefaultAnalyticsConfigurationM05D04di66;
  private UIApplicationActivation _singletonUIApplicationActivationM05D04di72;
  private MainWindowViewModel _singletonMainWindowViewModelM05D04di47;
  private InstallationsManager _singletonInstallationsManagerM05D04di42;
  /// <summary>
  /// This stores a delegate rather than a view model, so the one factory is reused for every call.
  /// It takes a source and a base view model and returns a base view model, while fields 48 and 49
  /// return the concrete InstallationSourceViewModel and GroupInstallationSourceViewModel.
  /// </summary>
  private Func<InstallationSource, InstallationSourceViewModelBase, InstallationSourceViewModelBase> _singletonFuncM05D04di50;
  private AnalyticsService _singletonAnalyticsServiceM05D04di79;
  private ActionQueue _singletonActionQueueM05D04di45;
  private PackageWatcher _singletonPackageWatcherM05D04di80;
  private InstallationErrorTypeProvider _singletonInstallationErrorTypeProviderM05D04di94;
  private ImageProvider _singletonImageProviderM05D04di115;
  /// <summary>
  /// This factory builds an IInstallationProgressAccumulator from a read-only list of sources, so
  /// each list gets its own accumulator while the delegate itself is shared.
  /// </summary>
  private Func<IReadOnlyList<InstallationSource>, IInstallationProgressAccumulator> _singletonFuncM05D04di118;
  private Func<InstallationSourceViewModelBase, AdditionalInstallationSourceViewModel> _singletonFuncM05D04di120;
  private InstallConfigurationDataUpdater _singletonInstallConfigurationDataUpdaterM05D04di123;
  private DefaultAppExtensionDialogService _singletonDefaultAppExtensionDialogServiceM05D04di128;
  private AppLauncher _singletonAppLauncherM05D04di129;
  private ExecutableRunner _singletonExecutableRunnerM05D04di43;
  private ProtocolNamesProvider _singletonProtocolNamesProviderM05D04di121;
  private ProductNameProvider _singletonProductNameProviderM05D04di122;
  /// <summary>
  /// The number 75 is the AnalyticsClient field that goes with 74, declared above together with its
  /// summary.
  /// </summary>
  private AnalyticsClient _singletonAnalyticsClientM05D04di75;
  private FullTrustProcessLauncher _singletonFullTrustProcessLauncherM05D04di127;
  private LockedFileManager _singletonLockedFileManagerM05D04di82;
  /// <summary>
  /// The number 78 completes the InstallConfigurationDataProvider group, whose fields are declared
  /// apart from each other.
  /// </summary>
  private InstallConfigurationDataProvider _singletonInstallConfigurationDataProviderM05D04di78;
  private FileWriteLockFactory _singletonFileWriteLockFactoryM05D04di81;
  private ImageDownloader _singletonImageDownloaderM05D04di114;
  private ImageUrisProvider _singletonImageUrisProviderM05D04di113;
  private SideLoadingPolicyChecker _singletonSideLoadingPolicyCheckerM05D04di112;
  private Func<InstallationSource, InstallationSourceViewModelBase, GroupInstallationSourceViewModel> _singletonFuncM05D04di49;
  private Func<InstallationSource, InstallationSourceViewModelBase, InstallationSourceViewModel> _singletonFuncM05D04di48;
  private PrioritizedInstallationsProvider _singletonPrioritizedInstallationsProviderM05D04di46;
  private InstallationSourcesProvider _singletonInstallationSourcesProviderM05D04di44;
  private PackageInstaller _singletonPackageInstallerM05D04di90;
  private InstallationSourcesBuilder _singletonInstallationSourcesBuilderM05D04di119;
  private ABTestWinGetInstaller _singletonABTestWinGetInstallerM05D04di110;
  /// <summary>
  /// Fields 107 and 109 keep factories for the WinGet installers, while fields 106 and 108 keep
  /// instances of the same types. The composition can therefore hold both a way to build each
  /// installer and an installer already built.
  /// </summary>
  private Func<WinGetInstaller> _singletonFuncM05D04di107;
  private Func<WinGetCliInstaller> _singletonFuncM05D04di109;
  private WinGetCliInstaller _singletonWinGetCliInstallerM05D04di108;
  private WinGetInstaller _singletonWinGetInstallerM05D04di106;
  private ComInstanceProvider _singletonComInstanceProviderM05D04di104;
  private PackageDependenciesProvider _singletonPackageDependenciesProviderM05D04di84;
  private AppInstallerDownloader _singletonAppInstallerDownloaderM05D04di59;
  private UpdateUriProvider _singletonUpdateUriProviderM05D04di57;
  private ExternalPackageInstallationManager _singletonExternalPackageInstallationManagerM05D04di102;
  private ExternalPackageInstallationDetector _singletonExternalPackageInstallationDetectorM05D04di101;
  private ExternalPackageInstaller _singletonExternalPackageInstallerM05D04di103;
  private WebView2Installer _singletonWebView2InstallerM05D04di105;
  private WebView2InstallationDetector _singletonWebView2InstallationDetectorM05D04di100;
  private UpdateChannelTypeProvider _singletonUpdateChannelTypeProviderM05D04di60;
  private ClientVersionProvider _singletonClientVersionProviderM05D04di58;
  private NullPermileProvider _singletonNullPermileProviderM05D04di124;
  private AppInstallerDependenciesProvider _singletonAppInstallerDependenciesProviderM05D04di85;
  private AppxPackageReaderFactory _singletonAppxPackageReaderFactoryM05D04di86;
  private AppxManifestReader _singletonAppxManifestReaderM05D04di87;
  private AsyncXDocumentLoader _singletonAsyncXDocumentLoaderM05D04di88;
  private ProductionPackageInfoProvider _singletonProductionPackageInfoProviderM05D04di92;
  private Bootstrapper _singletonBootstrapperM05D04di35;
  /// <summary>
  /// The number 69 is the third ConfigurationManager field, alongside 67 and 68 declared above.
  /// </summary>
  private ConfigurationManager _singletonConfigurationManagerM05D04di69;
  /// <summary>
  /// The type is fully qualified, which pins this field to the class in the QuareFen.Wpf namespace.
  /// </summary>
  private global::QuareFen.Wpf.AppResourcesProvider _singletonAppResourcesProviderM05D04di126;
  private AppCenterResourceManager _singletonAppCenterResourceManagerM05D04di125;
  /// <summary>
  /// The array is typed object[] rather than IDisposable[], so its entries are not limited to one
  /// interface. Together with _disposeIndexM05D04di and the singleton fields, it is the mutable
  /// state of a Composition.
  /// </summary>
  private object[] _disposablesM05D04di;
}
