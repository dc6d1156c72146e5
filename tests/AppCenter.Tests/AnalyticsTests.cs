/*
 * Runs the analytics client inside a program built from a signed executable that carries an
 * install-configuration stamp, and checks the GA4 Measurement Protocol requests that reach a local
 * collect listener. SendEventsInProgram runs in that program and stores its tracking id in the
 * program's domain data. The test reads the id back, then takes at most four captured requests
 * tagged with it. Each request's query names a stream's measurement id and secret, and its body
 * must carry the stamp's ids and the common event parameters.
 */
using System.Text.Json;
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
            // Reset clears state left by earlier tests before the endpoint setting is written.
            TestEnvironment.Reset();
            using var collect = new CollectListener();
            // Points the GA4Endpoint setting at the listener's address, so the program's requests
            // are captured there.
            TestEnvironment.WriteSettings(("GA4Endpoint", collect.Endpoint));

            // InProgram runs SendEventsInProgram in the program built from the signed executable
            // and stamp, and returns the value stored under "trackingId".
            string trackingId = (string)Exe.InProgram(Exe.Signed("CN=QuareFen", Stamp), SendEventsInProgram, "trackingId");

            // Only this program's requests: a program object of an earlier test may still be sending its own.
            var received = Enumerable.Range(0, 4).Select(_ => collect.WaitFor(trackingId)).TakeWhile(r => r != null)
                .Select(r => r.Split(new[] { '\n' }, 2))
                .Select(r => (Query: new Uri(r[0]).Query, Body: JsonDocument.Parse(r[1]).RootElement))
                .ToList();

            // Both sides are sorted ordinally because the streams may be sent to in any order.
            Assert.Equal(
                new[]
                {
                    "?measurement_id=G-QFPRODQF01&api_secret=placeholder-prod-quarefen-secret installer_bootstrapper_success",
                    "?measurement_id=G-QFPRODQF01&api_secret=placeholder-prod-quarefen-secret install_success_mobipdf",
                    "?measurement_id=G-QFPRODAC01&api_secret=placeholder-prod-appcenter-secret install_success_mobipdf",
                    "?measurement_id=G-QFPRODMP01&api_secret=placeholder-prod-mobipdf-secret install_success_mobipdf",
                }.OrderBy(x => x, StringComparer.Ordinal),
                received.Select(r => r.Query + " " + r.Body.GetProperty("events")[0].GetProperty("name").GetString()).OrderBy(x => x, StringComparer.Ordinal));
            // Every request, whatever its stream, must carry the same client, user and installer
            // ids and download fields from the stamp.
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
                // app_version must match the bootstrapper assembly's version exactly.
                Assert.Equal(typeof(Bootstrapper).Assembly.GetName().Version.ToString(), parameters.GetProperty("app_version").GetString());
                // The tracking id must appear as some string parameter; which parameter holds it
                // is not checked.
                Assert.Contains(parameters.EnumerateObject(), p => p.Value.ValueKind == JsonValueKind.String && p.Value.GetString() == trackingId);
            }
        }

        private static void SendEventsInProgram()
        {
            using var program = new ProgramGraph();
            program.Analytics.SendInstallerBootstrapperSuccessAnalytic();
            program.Analytics.SendProductInstallSuccessAnalytic(
                new InstallationSource(new PackageInfo("QuareFen.MobiPdf", "MobiPDF", "publisher", PackageType.Package, "QuareFen.MobiPDF"), "MobiPDF", null, "mobipdf", null),
                1234,
                "1.2.3.4");
            // Set inside the using block, while the program and its configuration still exist.
            AppDomain.CurrentDomain.SetData("trackingId", program.ConfigurationManager.GetConfiguration().TrackingId);
        }
    }
}
