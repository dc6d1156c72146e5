using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;
using QuareFen.AppCenter.Analytics;
using QuareFen.AppCenter.Configuration;
using QuareFen.AppCenter.Installations;
using Xunit;

namespace QuareFen.AppCenter.Tests
{
    public class AnalyticsTests
    {
        // The install configuration the stamp carries: the ids and the stream nicknames of every stream.
        private const string Stamp = "{\"Products\":[\"mobipdf\"],\"AccountId\":\"client-1\",\"AnalyticsId\":\"user-1\",\"InstallerId\":\"iid-1\"," +
            "\"DownloadWebSite\":\"site\",\"DownloadPagePath\":\"/page\",\"GA4QuareFenPrimary\":\"quarefen\",\"GA4QuareFenSecondary\":\"appcenter\"," +
            "\"GA4MobiOfficePrimary\":\"mobioffice\",\"GA4MobiPdfPrimary\":\"mobipdf\",\"GA4MobiDrivePrimary\":\"mobidrive\"}";

        public AnalyticsTests() => TestEnvironment.Init();

        /// <summary>
        /// An event of the default stream goes to the QuareFen primary stream; a multi-stream event (QuareFen and
        /// MobiPdf) to each stream those nicknames name, as GA4 Measurement Protocol requests to the GA4Endpoint.
        /// </summary>
        [Fact]
        public void Events_ReachTheGA4EndpointOnEachConfiguredStream()
        {
            TestEnvironment.Reset();
            using var listener = new HttpListener();
            int port = FreePort();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            var requests = new BlockingCollection<(string Query, JsonElement Body)>();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    var context = listener.GetContext();
                    using (var reader = new StreamReader(context.Request.InputStream))
                    {
                        requests.Add((context.Request.Url.Query, JsonDocument.Parse(reader.ReadToEnd()).RootElement.Clone()));
                    }

                    context.Response.StatusCode = 204;
                    context.Response.Close();
                }
            });
            TestEnvironment.WriteSettings(("GA4Endpoint", $"http://127.0.0.1:{port}/mp/collect"));

            var domain = Exe.RunAsProgram(Exe.Signed("CN=QuareFen", Stamp), SendEventsInProgram);
            string trackingId = (string)domain.GetData("trackingId");
            AppDomain.Unload(domain);

            var received = new List<(string Query, JsonElement Body)>();
            // Only this program's requests: a program object of an earlier test may still be sending its own.
            while (received.Count < 4 && requests.TryTake(out var request, TimeSpan.FromSeconds(20)))
            {
                if (request.Body.GetRawText().Contains(trackingId))
                {
                    received.Add(request);
                }
            }

            Assert.Equal(
                new[]
                {
                    "?measurement_id=G-QFPRODQF01&api_secret=placeholder-prod-quarefen-secret installer_bootstrapper_success",
                    "?measurement_id=G-QFPRODQF01&api_secret=placeholder-prod-quarefen-secret install_success_mobipdf",
                    "?measurement_id=G-QFPRODAC01&api_secret=placeholder-prod-appcenter-secret install_success_mobipdf",
                    "?measurement_id=G-QFPRODMP01&api_secret=placeholder-prod-mobipdf-secret install_success_mobipdf",
                }.OrderBy(x => x, StringComparer.Ordinal),
                received.Select(r => r.Query + " " + r.Body.GetProperty("events")[0].GetProperty("name").GetString()).OrderBy(x => x, StringComparer.Ordinal));
            foreach (var (_, body) in received)
            {
                Assert.Equal("client-1", body.GetProperty("client_id").GetString());
                Assert.Equal("user-1", body.GetProperty("user_id").GetString());
                var parameters = body.GetProperty("events")[0].GetProperty("params");
                Assert.Equal("Installer", parameters.GetProperty("module").GetString());
                Assert.Equal("iid-1", parameters.GetProperty("iid").GetString());
                Assert.Equal("site", parameters.GetProperty("download_web_site").GetString());
                Assert.Equal("/page", parameters.GetProperty("download_page_path").GetString());
                Assert.False(parameters.GetProperty("install_data_auto_generated").GetBoolean());
                Assert.Equal("com.quarefen.windows.appx.appcenter", parameters.GetProperty("application_id").GetString());
                Assert.Equal(new AppVersionProvider().AppVersion.ToString(), parameters.GetProperty("app_version").GetString());
                Assert.Contains(parameters.EnumerateObject(), p => p.Value.ValueKind == JsonValueKind.String && p.Value.GetString() == trackingId);
            }
        }

        private static void SendEventsInProgram()
        {
            using var program = new ProgramObjects();
            var configurationManager = new ConfigurationManager();
            new ConfigurationParser(program.Logger, program.Telemetry).TryParse(new string[0], new LaunchContext(), out var configuration);
            configurationManager.SetConfiguration(configuration);
            var service = new AnalyticsService(program.Logger, program.AnalyticsClient, configurationManager, program.DataProvider);

            service.SendInstallerBootstrapperSuccessAnalytic();
            service.SendProductInstallSuccessAnalytic(
                new InstallationSource(new PackageInfo("QuareFen.MobiPdf", "MobiPDF", "publisher", PackageType.Package, "QuareFen.MobiPDF"), "MobiPDF", null, "mobipdf", null),
                1234,
                "1.2.3.4");
            AppDomain.CurrentDomain.SetData("trackingId", configuration.TrackingId);
        }

        /// <summary>
        /// AnalyticsClient adds its own parameters with Dictionary.Add, so an event of the catalogue that used one of
        /// their keys would throw there and never be sent.
        /// </summary>
        [Fact]
        public void EveryCatalogueEvent_KeepsItsParametersClearOfTheClientsKeys()
        {
            TestEnvironment.Reset();
            TestEnvironment.WriteSettings(("GA4DebugView", true));
            using var program = new ProgramObjects();
            var creators = typeof(AppCenterEvents).GetNestedTypes()
                .Select(type => type.GetMethod("Create", BindingFlags.Public | BindingFlags.Static))
                .Where(method => method != null)
                .ToList();

            foreach (var create in creators)
            {
                object analyticEvent = create.Invoke(null, create.GetParameters().Select(p => Argument(p.ParameterType)).ToArray());
                string action = (string)analyticEvent.GetType().GetProperty("Action").GetValue(analyticEvent);
                var parameters = (IReadOnlyDictionary<string, object>)analyticEvent.GetType().GetProperty("Params").GetValue(analyticEvent);

                var sent = program.AnalyticsClient.CreateEventInternal(action, parameters);

                Assert.Equal(1, sent.Params["debug_mode"]);
            }

            Assert.True(creators.Count >= 20, $"{creators.Count} events in the catalogue");
        }

        private static object Argument(Type type) =>
            type == typeof(string) ? "value"
            : type.IsEnum ? Enum.GetValues(type).GetValue(0)
            : type == typeof(IEnumerable<string>) ? new[] { "a", "b" }
            : Activator.CreateInstance(type);

        private static int FreePort()
        {
            var tcpListener = new TcpListener(IPAddress.Loopback, 0);
            tcpListener.Start();
            int port = ((IPEndPoint)tcpListener.LocalEndpoint).Port;
            tcpListener.Stop();
            return port;
        }
    }
}
