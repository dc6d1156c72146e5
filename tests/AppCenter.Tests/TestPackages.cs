using System.Collections.Concurrent;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Xml.Linq;
using CommonServiceLocator;
using QuareFen.AppCenter.Analytics;
using QuareFen.AppCenter.Configuration;
using QuareFen.AppCenter.DIConfig;
using QuareFen.AppCenter.Installations;
using QuareFen.AppCenter.IO;
using QuareFen.AppCenter.Payload;
using QuareFen.AppCenter.ProcessManagement;
using QuareFen.AppCenter.ViewModels;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Data;
using QuareFen.Telemetry;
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

    /// <summary>A local HTTP server that takes requests and answers none while the test runs, so a download from it stays running.</summary>
    internal sealed class StalledServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public StalledServer()
        {
            var port = TestPackages.FreePort();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Requested = listener.GetContextAsync();
            PackageUri = $"http://127.0.0.1:{port}/MobiPdf.msix";
        }

        /// <summary>Completes when the first request arrives.</summary>
        public Task<HttpListenerContext> Requested { get; }

        public string PackageUri { get; }

        public void Dispose() => listener.Close();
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
    /// The program's objects taken from its composition as Program.Main builds it: the service locator set over it and
    /// the launch options stored through the Bootstrapper's configuration storage. A root comes from Resolve; a
    /// singleton that only MainWindowViewModel's getter reaches comes from the composition's own builder method that
    /// fills its field. The install configuration data is the program's own (read from the payload, else generated);
    /// tests set on it what a payload would carry.
    /// </summary>
    internal sealed class ProgramGraph : IDisposable
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        public ProgramGraph(params string[] args)
        {
            var serviceLocator = new PureDiServiceLocator(Composition);
            ServiceLocator.SetLocatorProvider(() => serviceLocator);
            Bootstrapper = Composition.Resolve<Bootstrapper>();
            new ConfigurationParser(Logger, Telemetry).TryParse(args, new LaunchContext(), out var configuration);
            ConfigurationManager.SetConfiguration(configuration);
        }

        public Composition Composition { get; } = new Composition();
        public Bootstrapper Bootstrapper { get; }
        public ConfigurationManager ConfigurationManager => Field<ConfigurationManager>(Bootstrapper, "configurationStorage");
        public ILockedFileManager LockedFileManager => Field<ILockedFileManager>(Bootstrapper, "lockedFileManager");
        public IAnalyticsService Analytics => Field<IAnalyticsService>(Bootstrapper, "analyticsService");
        public ILogger Logger => Composition.Resolve<ILogger>();
        public ITelemetry Telemetry => Composition.Resolve<ITelemetry>();
        public IInstallationErrorInfoProvider ErrorInfo => Composition.Resolve<IInstallationErrorInfoProvider>();
        public IAutoInstallationsProvider AutoInstallations => Composition.Resolve<IAutoInstallationsProvider>();
        public IUserFlowProvider UserFlow => Composition.Resolve<IUserFlowProvider>();
        public InstallConfigurationDataProvider DataProvider => Built<InstallConfigurationDataProvider>("EnsureInstallConfigurationDataProvider", "_singletonInstallConfigurationDataProviderM05D04di77");
        public SignaturePayloadReader SignaturePayloadReader => Built<SignaturePayloadReader>("EnsureSignaturePayloadReader", "_singletonSignaturePayloadReaderM05D04di95");
        public InstallationsManager Manager => Built<InstallationsManager>("EnsureInstallationsManager", "_singletonInstallationsManagerM05D04di42");
        public InstallationSourcesProvider SourcesProvider => Built<InstallationSourcesProvider>("EnsureInstallationsManager", "_singletonInstallationSourcesProviderM05D04di44");
        public PackageInstaller PackageInstaller => Built<PackageInstaller>("_initializePackageInstaller", "_singletonPackageInstallerM05D04di90");
        public WinGetCliInstaller WinGetCliInstaller => Built<WinGetCliInstaller>("_initializeWinGetCliInstaller", "_singletonWinGetCliInstallerM05D04di108");
        public ExecutableRunner ExecutableRunner => Built<ExecutableRunner>("EnsureExecutableRunner", "_singletonExecutableRunnerM05D04di43");
        public PrioritizedInstallationsProvider Prioritized => Built<PrioritizedInstallationsProvider>("EnsurePrioritizedInstallationsProvider", "_singletonPrioritizedInstallationsProviderM05D04di46");

        // The composition creates these in the same methods as WPF types (MainWindowViewModel's getter and the item
        // view models' factories, which take a MainThreadDispatcher), which Mono cannot load; so they are built here by
        // hand from its objects, and the item view models get the tests' inline dispatcher.
        public ProtocolNamesProvider ProtocolNames { get; } = new ProtocolNamesProvider();
        public PackageWatcher PackageWatcher { get; } = new PackageWatcher();
        public InstallationErrorTypeProvider ErrorTypes => new InstallationErrorTypeProvider(new SideLoadingPolicyChecker(Logger, Telemetry));
        public AppLauncher Launcher => new AppLauncher(Analytics, ExecutableRunner, ProtocolNames, new ProductNameProvider(), Logger, Telemetry);
        public InstallConfigurationDataUpdater Updater => new InstallConfigurationDataUpdater(DataProvider, LockedFileManager, DataProvider);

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

        /// <summary>The install configuration data the program holds (what the payload would carry).</summary>
        public InstallConfigurationData Data => DataProvider.GetInstallConfigurationData();

        /// <summary>Points the analytics streams at the nicknames of the stream table.</summary>
        public void UseAnalyticsStreams()
        {
            Data.GA4QuareFenPrimary = "quarefen";
            Data.GA4MobiPdfPrimary = "mobipdf";
        }

        private static T Field<T>(object owner, string name) => (T)owner.GetType().GetField(name, Private).GetValue(owner);

        private T Built<T>(string builder, string field)
        {
            typeof(Composition).GetMethod(builder, Private).Invoke(Composition, null);
            return Field<T>(Composition, field);
        }

        /// <summary>Disposes what the composition holds: the action queue, the analytics (sending what waits) and the log.</summary>
        public void Dispose() => Composition.Dispose();
    }
}
