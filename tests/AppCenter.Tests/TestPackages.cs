using System.Collections.Concurrent;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using QuareFen.AppCenter.Analytics;
using QuareFen.AppCenter.Configuration;
using QuareFen.AppCenter.Installations;
using QuareFen.AppCenter.Payload;
using QuareFen.AppCenter.ProcessManagement;
using QuareFen.AppCenter.ViewModels;
using QuareFen.Configuration;
using QuareFen.Configuration.Installer;
using QuareFen.Constants;
using QuareFen.Constants.Analytics;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Data;
using QuareFen.Logging;
using QuareFen.PackageUpdater.Service;
using QuareFen.Telemetry;
using QuareFen.Windows;
using QuareFen.Windows.Packages;
using Windows.Internal;

namespace QuareFen.AppCenter.Tests
{
    /// <summary>Makes .msix packages and .appinstaller manifests in a temporary folder, and the test products that name them.</summary>
    internal static class TestPackages
    {
        /// <summary>The publisher the test packages are signed with; the products' PackageInfo carries its publisher id.</summary>
        public const string Publisher = "CN=QuareFen Test";

        public static string PublisherId => PackageStore.ComputePublisherId(Publisher);

        /// <summary>
        /// MobiPDF as InstallationSourcesProvider lists it, with the publisher id of the test packages (the production
        /// provider's placeholder id matches no package a publisher can sign).
        /// </summary>
        public static InstallationSource MobiPdf() => new InstallationSource(
            new PackageInfo("QuareFen.MobiPdf", "com.quarefen.windows.appx.mobipdf", PublisherId, PackageType.Package, "QuareFen.MobiPDF"),
            name: "MobiPDF",
            serviceHostProtocolName: "mobipdf-servicehost-protocol",
            installConfigurationDataName: "mobipdf",
            serviceHostInitializedEventWaitHandleName: "MobiPdfServiceHostInitialized");

        public static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "appcenter-packages-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// An .msix of the package; with a protocol, its application declares it with a handler script that writes the
        /// arguments it gets to <paramref name="marker"/>.
        /// </summary>
        public static string Msix(string folder, string name, string version, string architecture = "neutral", string protocol = null, string marker = null)
        {
            XNamespace ns = "http://schemas.microsoft.com/appx/manifest/foundation/windows10";
            XNamespace uap = "http://schemas.microsoft.com/appx/manifest/uap/windows10";
            var application = new XElement(ns + "Application", new XAttribute("Id", "App"), new XAttribute("Executable", "handler.sh"));
            if (protocol != null)
            {
                application.Add(new XElement(ns + "Extensions",
                    new XElement(uap + "Extension", new XAttribute("Category", "windows.protocol"),
                        new XElement(uap + "Protocol", new XAttribute("Name", protocol)))));
            }

            var manifest = new XDocument(new XElement(ns + "Package", new XAttribute(XNamespace.Xmlns + "uap", uap),
                new XElement(ns + "Identity", new XAttribute("Name", name), new XAttribute("Publisher", Publisher),
                    new XAttribute("Version", version), new XAttribute("ProcessorArchitecture", architecture)),
                new XElement(ns + "Properties", new XElement(ns + "DisplayName", name)),
                new XElement(ns + "Applications", application)));

            var path = Path.Combine(folder, $"{name}_{version}.msix");
            using (var archive = new ZipArchive(File.Create(path), ZipArchiveMode.Create))
            {
                using (var writer = new StreamWriter(archive.CreateEntry("AppxManifest.xml").Open()))
                {
                    manifest.Save(writer);
                }

                using (var writer = new StreamWriter(archive.CreateEntry("handler.sh").Open()))
                {
                    writer.Write("#!/bin/sh\necho \"$@\" > '" + (marker ?? "/dev/null") + "'\n");
                }
            }

            return path;
        }

        /// <summary>Writes &lt;folder&gt;/&lt;appName&gt;.appinstaller naming the package at <paramref name="packageUri"/> as its main package.</summary>
        public static void AppInstaller(string folder, string appName, string name, string version, string packageUri)
        {
            XNamespace ns = "http://schemas.microsoft.com/appx/appinstaller/2018";
            new XDocument(new XElement(ns + "AppInstaller", new XAttribute("Version", version),
                new XElement(ns + "MainPackage", new XAttribute("Name", name), new XAttribute("Publisher", Publisher),
                    new XAttribute("Version", version), new XAttribute("ProcessorArchitecture", "neutral"), new XAttribute("Uri", packageUri))))
                .Save(Path.Combine(folder, appName + ".appinstaller"));
        }

        /// <summary>The UpdateServiceBaseUri setting that serves the manifests of a folder.</summary>
        public static string BaseUri(string folder) => new Uri(folder + "/").AbsoluteUri;

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    /// <summary>A local HTTP endpoint that keeps the bodies posted to it (the GA4 collect endpoint of the settings).</summary>
    internal sealed class CollectListener : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly BlockingCollection<string> bodies = new BlockingCollection<string>();

        public CollectListener()
        {
            var port = TestPackages.FreePort();
            Endpoint = $"http://127.0.0.1:{port}/mp/collect";
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        var context = await listener.GetContextAsync().ConfigureAwait(false);
                        using (var reader = new StreamReader(context.Request.InputStream))
                        {
                            bodies.Add(context.Request.Url + "\n" + reader.ReadToEnd());
                        }

                        context.Response.StatusCode = 204;
                        context.Response.Close();
                    }
                    catch (Exception) when (!listener.IsListening)
                    {
                    }
                }
            });
        }

        public string Endpoint { get; }

        /// <summary>The first request whose text contains <paramref name="text"/> within 20 seconds, else null.</summary>
        public string WaitFor(string text)
        {
            var deadline = DateTime.UtcNow.AddSeconds(20);
            while (bodies.TryTake(out var body, Math.Max(0, (int)(deadline - DateTime.UtcNow).TotalMilliseconds)))
            {
                if (body.Contains(text))
                {
                    return body;
                }
            }

            return null;
        }

        public void Dispose() => listener.Close();
    }

    /// <summary>The only test double of the program's classes: a dispatcher that runs each callback at once.</summary>
    internal sealed class ImmediateDispatcher : IDispatcher
    {
        public bool CheckAccess() => true;
        public void Invoke(Action callback) => callback();
        public Task InvokeAsync(Action callback) { callback(); return Task.CompletedTask; }
        public Task InvokeAsync(Action callback, DispatcherPriority priority) => InvokeAsync(callback);
        public T InvokeFunc<T>(Func<T> callback) => callback();
        public Task<T> InvokeFuncAsync<T>(Func<T> callback) => Task.FromResult(callback());
        public void VerifyAccess() { }
    }

    /// <summary>
    /// The program's objects joined as src/DIConfig joins them (same constructors, same collaborators, the stand-ins
    /// of stubs/ behind them). The install configuration data is the program's own (read from the payload, else
    /// generated); tests set on it what a payload would carry.
    /// </summary>
    internal sealed class ProgramGraph : IDisposable
    {
        public ProgramGraph(params string[] args)
        {
            TestConfiguration = new TestConfiguration(new ReloadingXDocumentProvider(
                new XDocumentLoader(new NullLogger()), TestConfigurationPathProvider.GetConfigurationPath(new DeploymentContext().DeploymentType)));
            Logger = new QuareFenLoggerAdapter(new AppCenterLoggerFactory().CreateLogger(TestConfiguration));

            var generator = new DefaultInstallConfigurationDataGenerator(InstallConfigurationDataConstants.AppCenterDefaultProductModulesPair);
            var manager = new InstallConfigurationManager(Logger,
                new FileInstallConfigurationDataSource(Logger, FilePathConstants.InstallConfigurationDataFilePath, 100, 100),
                new PayloadInstallConfigurationDataSource(Logger, Telemetry, new JsonPayloadParser(Logger, Telemetry),
                    new FallbackPayloadReader(new SignaturePayloadReader(Logger, Telemetry), new ExePayloadReader(Logger, Telemetry), Logger)),
                new FileInstallConfigurationDataStore(Logger, generator, FilePathConstants.InstallConfigurationDataFilePath, 100, 10),
                generator);
            DataProvider = new InstallConfigurationDataProvider(() => manager);

            new ConfigurationParser(Logger, Telemetry).TryParse(args, new LaunchContext(), out var configuration);
            ConfigurationManager.SetConfiguration(configuration);

            var analyticsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                MsAppDataPathProvider.GetQuareFenFolderName(new DeploymentContext().DeploymentType), "AppCenter");
            Analytics = new AnalyticsService(Logger,
                new AnalyticsClient(new GA4AnalyticsAsyncImpl(analyticsFolder, Logger, new Quarefen.GA4AnalyticsLegacy.UIApplicationActivation()),
                    TestConfiguration, DataProvider,
                    new NicknamesToGAConfigurationConverter(new EnvironmentContext(TestConfiguration), Logger, DefaultAnalyticsConfigurations.AppCenter),
                    new AnalyticStreamToNicknamesConverter(DataProvider), new AppVersionProvider()),
                ConfigurationManager, DataProvider);

            var comInstanceProvider = new ComInstanceProvider(Logger);
            PackageInstaller = new PackageInstaller(
                new PackageDependenciesProvider(Logger, Telemetry,
                    new AppInstallerDependenciesProvider(Logger, new AppxPackageReaderFactory(Logger), new AppxManifestReader(new AsyncXDocumentLoader()))),
                new AppInstallerDownloader("QuareFen-Installer/1.0"),
                new UpdateUriProvider(TestConfiguration, new UpdateChannelTypeProvider("AppCenter"), new ClientVersionProvider(), new QuareFen.Windows.ABTests.NullPermileProvider()),
                new ExternalPackageInstallationManager(
                    new ExternalPackageInstallationDetector(new WebView2InstallationDetector(Logger, Telemetry)),
                    new ExternalPackageInstaller(comInstanceProvider, new WebView2Installer(Logger), Telemetry, Logger), Telemetry, Logger),
                Telemetry, Logger);
            var winGetInstaller = new WinGetInstaller(comInstanceProvider, Telemetry, Logger);
            var winGetCliInstaller = new WinGetCliInstaller(Telemetry, Logger);
            SourcesProvider = new InstallationSourcesProvider(new ProductionPackageInfoProvider(), DataProvider);
            Manager = new InstallationsManager(Logger, SourcesProvider, ActionQueue, Analytics, PackageInstaller,
                sources => new InstallationProgressAccumulator(sources), new InstallationSourcesBuilder(),
                new ABTestWinGetInstaller(Logger, DataProvider, () => winGetInstaller, () => winGetCliInstaller), Telemetry);
            ExecutableRunner = new ExecutableRunner(Logger);
            Prioritized = new PrioritizedInstallationsProvider(Logger, DataProvider);
            ErrorTypes = new InstallationErrorTypeProvider(new SideLoadingPolicyChecker(Logger, Telemetry));
            ErrorInfo = new InstallationErrorInfoProvider(new UserFlowProvider(DataProvider));
            Launcher = new AppLauncher(Analytics, ExecutableRunner, ProtocolNames, new ProductNameProvider(), Logger, Telemetry);
        }

        public ITestConfiguration TestConfiguration { get; }
        public ILogger Logger { get; }
        public ITelemetry Telemetry { get; } = MsTelemetry.Instance;
        public InstallConfigurationDataProvider DataProvider { get; }
        public ConfigurationManager ConfigurationManager { get; } = new ConfigurationManager();
        public AnalyticsService Analytics { get; }
        public PackageInstaller PackageInstaller { get; }
        public ActionQueue ActionQueue { get; } = new ActionQueue();
        public InstallationSourcesProvider SourcesProvider { get; }
        public InstallationsManager Manager { get; }
        public ExecutableRunner ExecutableRunner { get; }
        public PrioritizedInstallationsProvider Prioritized { get; }
        public ProtocolNamesProvider ProtocolNames { get; } = new ProtocolNamesProvider();
        public InstallationErrorTypeProvider ErrorTypes { get; }
        public InstallationErrorInfoProvider ErrorInfo { get; }
        public AppLauncher Launcher { get; }
        public PackageWatcher PackageWatcher { get; } = new PackageWatcher();

        /// <summary>The install configuration data the program holds (what the payload would carry).</summary>
        public InstallConfigurationData Data => DataProvider.GetInstallConfigurationData();

        /// <summary>Points the analytics streams at the nicknames of the stream table.</summary>
        public void UseAnalyticsStreams()
        {
            Data.GA4QuareFenPrimary = "quarefen";
            Data.GA4MobiPdfPrimary = "mobipdf";
        }

        /// <summary>An item view model as the composition's factory makes it: a group when the source has children.</summary>
        public InstallationSourceViewModelBase ViewModel(InstallationSource source, InstallationSourceViewModelBase parent = null)
        {
            var dispatcher = new ImmediateDispatcher();
            if (source.Children.Count > 0)
            {
                return new GroupInstallationSourceViewModel(Logger, source, parent, (s, p) => ViewModel(s, p), Manager, dispatcher,
                    ExecutableRunner, Prioritized, Analytics, PackageWatcher, ProtocolNames);
            }

            return new InstallationSourceViewModel(Logger, source, parent, (s, p) => ViewModel(s, p), Manager, dispatcher,
                ExecutableRunner, Prioritized, Analytics, PackageWatcher, ProtocolNames);
        }

        public void Dispose() => ActionQueue.Dispose();
    }
}
