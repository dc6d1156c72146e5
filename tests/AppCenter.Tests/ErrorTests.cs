/*
 * Checks how failed installs become error types and error texts. One test deploys an arm64 package
 * and expects the failure to map to the wrong-processor-architecture type, with its name, its text
 * and a help link naming the product. Another sets the Appx side-loading policy in the registry
 * and expects an error with no known HResult to count as a policy failure only while side-loading
 * is blocked. The last expects an install with nothing left to do to count as completed.
 */
using Microsoft.Win32;
using QuareFen.AppCenter.Installations;
using QuareFen.AppCenter.Resources;
using Windows.Internal;
using Xunit;

namespace QuareFen.AppCenter.Tests
{
    public class ErrorTests
    {
        /// <summary>
        /// Machine policy key whose AllowAllTrustedApps value the policy test writes and then
        /// deletes.
        /// </summary>
        private const string AppxPolicyKeyPath = @"SOFTWARE\Policies\Microsoft\Windows\Appx";

        public ErrorTests()
        {
            TestEnvironment.Init();
            TestEnvironment.Reset();
            // Mono keeps the registry in files; this run's machine registry lives in a temporary folder.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "appcenter-registry-" + Path.GetFileName(TestEnvironment.DataHome)));
        }

        [Fact]
        public async Task AFailedDeploymentsHResult_IsMappedAndWorded()
        {
            var folder = TestPackages.NewFolder();
            var source = TestPackages.MobiPdf();
            // The package targets arm64; the test expects its deployment to fail with the
            // wrong-architecture error.
            var msix = TestPackages.Msix(folder, source.PackageInfo.Id, "1.0.0.0", "arm64");
            TestPackages.AppInstaller(folder, source.PackageInfo.AppName, source.PackageInfo.Id, "1.0.0.0", Path.GetFileName(msix));
            // The app installer manifest is found through UpdateServiceBaseUri, which points at
            // the folder.
            TestEnvironment.WriteSettings(("UpdateServiceBaseUri", TestPackages.BaseUri(folder)));
            using var graph = new ProgramGraph();
            graph.Data.Products = new List<string> { "mobipdf" };

            // Install reports the deployment's status and error in its result instead of throwing.
            var deployment = await graph.PackageInstaller.Install(source.PackageInfo, Array.Empty<PackageInfo>(), null, null, CancellationToken.None);
            var errorTypes = graph.ErrorTypes.GetErrorTypes(new[]
            {
                new InstallationResult(new InstallationSourceSnapshot(source, source.Children), InstallationOperation.Install, deployment.InstallationStatus, deployment.Error),
            });
            // Assert.Single checks that exactly one error type came back and passes it on.
            var info = graph.ErrorInfo.GetInstallationErrorInfo(Assert.Single(errorTypes));

            Assert.Equal(InstallationErrorType.InstallWrongProcessorArchitecture, errorTypes[0]);
            Assert.Equal("ERROR_INSTALL_WRONG_PROCESSOR_ARCHITECTURE", info.ErrorName);
            Assert.Equal(AppResources.ErrorWindow_InstallationRequires64BitSystem, info.ErrorText);
            // The help link must end with the configured product as a query parameter.
            Assert.EndsWith("product=mobipdf", info.Hyperlink);
        }

        [Theory]
        [InlineData(true, InstallationErrorType.InstallPolicyFailure)]
        [InlineData(false, InstallationErrorType.Unknown)]
        public void AnErrorWithoutAKnownHResult_IsAPolicyFailureWhileSideLoadingIsBlocked(bool blocked, InstallationErrorType expected)
        {
            // A value of 0 blocks trusted side-loading and 1 allows it.
            using (var key = Registry.LocalMachine.CreateSubKey(AppxPolicyKeyPath))
            {
                key.SetValue("AllowAllTrustedApps", blocked ? 0 : 1, RegistryValueKind.DWord);
            }

            try
            {
                using var graph = new ProgramGraph();
                var failed = new InstallationResult(null, InstallationOperation.Install, InstallationResultStatus.Error, new InvalidOperationException("WinGet failed"));

                Assert.Equal(new[] { expected }, graph.ErrorTypes.GetErrorTypes(new[] { failed }));
            }
            finally
            {
                // Runs even when the assertion fails, so later tests see no policy key.
                Registry.LocalMachine.DeleteSubKeyTree(AppxPolicyKeyPath);
            }
        }

        [Fact]
        public async Task NothingLeftToInstall_CountsAsCompleted()
        {
            var source = TestPackages.MobiPdf();
            PackageStore.Add(new StoredPackage { Name = source.PackageInfo.Id, Publisher = TestPackages.Publisher, Version = "3.0.0.0" });
            using var graph = new ProgramGraph();
            InstallationCompletedEventArgs completed = null;
            graph.Manager.InstallationCompleted += (_, e) => completed = e;

            var result = await graph.Manager.Install(new InstallationSourceSnapshot(source, source.Children), CancellationToken.None);

            // Both the returned result and the InstallationCompleted event must report Completed,
            // and the stored version must stay unchanged.
            Assert.Equal(InstallationResultStatus.Completed, result.Result);
            Assert.Equal(InstallationResultStatus.Completed, completed?.PackageInstallationResult.InstallationStatus);
            Assert.Equal(new Version(3, 0, 0, 0), graph.Manager.GetInstalledPackageVersion(source.PackageInfo));
        }
    }
}
