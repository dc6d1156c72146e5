// Stand-in for the winget command line (winget.exe of App Installer): `winget install` by id from the "winget" source,
// which here is the WinGet catalog folder of the simulated package store, installing through the WinGet API stand-in
// (Microsoft.Management.Deployment) into the same store. It exits with winget's return codes.
using Microsoft.Management.Deployment;

namespace WinGetCli
{
    internal static class Program
    {
        private const int Success = 0;
        private const int ErrorInvalidArguments = unchecked((int)0x8A150002);
        private const int ErrorDownloadFailed = unchecked((int)0x8A150008);
        private const int ErrorSourceNameDoesNotExist = unchecked((int)0x8A150012);
        private const int ErrorNoApplicationsFound = unchecked((int)0x8A150014);
        private const int ErrorInternal = unchecked((int)0x8A150001);

        // The flags the install command is given; they change nothing here (--scope's value neither): the id always matches exactly.
        private static readonly HashSet<string> Flags = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "--exact", "--silent", "--accept-package-agreements", "--accept-source-agreements",
        };

        private static int Main(string[] args)
        {
            try
            {
                return Run(args);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("An unexpected error occurred: " + ex.Message);
                return ErrorInternal;
            }
        }

        private static int Run(string[] args)
        {
            if (args.Length == 0 || !string.Equals(args[0], "install", StringComparison.OrdinalIgnoreCase))
            {
                Console.Error.WriteLine("Usage: winget install --id <id> [--exact] [--source winget] [--silent] [--scope user|machine] [--accept-package-agreements] [--accept-source-agreements]");
                return ErrorInvalidArguments;
            }

            string id = null;
            // Without --source only the winget catalog is searched here, unlike winget, which
            // searches every configured source.
            string source = PackageManager.WinGetCatalogName;
            for (var i = 1; i < args.Length; i++)
            {
                var arg = args[i];
                switch (arg.ToLowerInvariant())
                {
                    case "--id":
                    case "--source":
                    case "--scope":
                        if (i + 1 >= args.Length)
                        {
                            Console.Error.WriteLine($"Argument value required, but none found: {arg}");
                            return ErrorInvalidArguments;
                        }

                        var value = args[++i];
                        if (arg == "--source")
                        {
                            source = value;
                        }
                        else if (arg == "--id")
                        {
                            id = value;
                        }

                        break;
                    default:
                        // A bare query, which winget accepts as the package to search for, is
                        // rejected here as an unrecognized argument.
                        if (!Flags.Contains(arg))
                        {
                            Console.Error.WriteLine($"Unrecognized argument: {arg}");
                            return ErrorInvalidArguments;
                        }

                        break;
                }
            }

            if (string.IsNullOrEmpty(id))
            {
                Console.Error.WriteLine("A package id is required.");
                return ErrorInvalidArguments;
            }

            return Install(id, source).GetAwaiter().GetResult();
        }

        private static async Task<int> Install(string id, string source)
        {
            var packageManager = new PackageManager();
            var catalogReference = packageManager.GetPackageCatalogByName(source);
            if (catalogReference == null)
            {
                Console.Error.WriteLine($"Couldn't find a source named: {source}");
                return ErrorSourceNameDoesNotExist;
            }

            var connectResult = await catalogReference.ConnectAsync().AsTask().ConfigureAwait(false);
            var findOptions = new FindPackagesOptions();
            findOptions.Filters.Add(new PackageMatchFilter
            {
                Field = PackageMatchField.Id,
                Option = PackageFieldMatchOption.Equals,
                Value = id,
            });
            var findResult = await connectResult.PackageCatalog.FindPackagesAsync(findOptions).AsTask().ConfigureAwait(false);
            if (findResult.Matches.Count == 0)
            {
                Console.WriteLine("No package found matching input criteria.");
                return ErrorNoApplicationsFound;
            }

            // The first match is installed here, whereas winget stops with an error when the input
            // matches several packages.
            var package = findResult.Matches[0].CatalogPackage;
            Console.WriteLine($"Found {package.Name} [{package.Id}]");

            var installOptions = new InstallOptions
            {
                PackageInstallMode = PackageInstallMode.Silent,
                PackageInstallScope = PackageInstallScope.User,
                AcceptPackageAgreements = true,
            };
            var operation = packageManager.InstallPackageAsync(package, installOptions);
            var lastState = (PackageInstallProgressState)(-1);
            operation.Progress = (_, progress) =>
            {
                if (progress.State != lastState)
                {
                    lastState = progress.State;
                    Console.WriteLine(progress.State == PackageInstallProgressState.Installing ? "Starting package install..." : progress.State.ToString());
                }
            };

            var result = await operation.AsTask().ConfigureAwait(false);
            switch (result.Status)
            {
                case InstallResultStatus.Ok:
                    Console.WriteLine("Successfully installed");
                    return Success;
                case InstallResultStatus.DownloadError:
                    Console.Error.WriteLine(result.ExtendedErrorCode?.Message);
                    return ErrorDownloadFailed;
                default:
                    Console.Error.WriteLine($"Installation failed with error code: 0x{result.InstallerErrorCode:X8}");
                    Console.Error.WriteLine(result.ExtendedErrorCode?.Message);
                    return result.ExtendedErrorCode?.HResult ?? ErrorInternal;
            }
        }
    }
}
