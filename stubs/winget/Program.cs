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
        private const int ErrorCtrlSignalReceived = unchecked((int)0x8A150005);
        private const int ErrorDownloadFailed = unchecked((int)0x8A150008);
        private const int ErrorSourceNameDoesNotExist = unchecked((int)0x8A150012);
        private const int ErrorNoApplicationsFound = unchecked((int)0x8A150014);
        private const int ErrorMultipleApplicationsFound = unchecked((int)0x8A150016);
        private const int ErrorInternal = unchecked((int)0x8A150001);

        private static readonly HashSet<string> Flags = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "-e", "--exact", "-h", "--silent", "-i", "--interactive", "--accept-package-agreements",
            "--accept-source-agreements", "--disable-interactivity", "--force",
        };

        private static int Main(string[] args)
        {
            try
            {
                return Run(args);
            }
            catch (OperationCanceledException)
            {
                Console.Error.WriteLine("Cancelled.");
                return ErrorCtrlSignalReceived;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("An unexpected error occurred: " + ex.Message);
                return ErrorInternal;
            }
        }

        private static int Run(string[] args)
        {
            if (args.Length == 0 || !(string.Equals(args[0], "install", StringComparison.OrdinalIgnoreCase) || string.Equals(args[0], "add", StringComparison.OrdinalIgnoreCase)))
            {
                Console.Error.WriteLine("Usage: winget install --id <id> [--exact] [--source winget] [--silent] [--scope user|machine] [--accept-package-agreements] [--accept-source-agreements]");
                return ErrorInvalidArguments;
            }

            string id = null;
            string source = PackageManager.WinGetCatalogName;
            string scope = null;
            var flags = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (var i = 1; i < args.Length; i++)
            {
                var arg = args[i];
                string value = null;
                var equals = arg.StartsWith("--") ? arg.IndexOf('=') : -1;
                if (equals > 0)
                {
                    value = arg.Substring(equals + 1);
                    arg = arg.Substring(0, equals);
                }

                switch (arg.ToLowerInvariant())
                {
                    case "--id":
                    case "-q":
                    case "--query":
                    case "-s":
                    case "--source":
                    case "--scope":
                        if (value == null)
                        {
                            if (i + 1 >= args.Length)
                            {
                                Console.Error.WriteLine($"Argument value required, but none found: {arg}");
                                return ErrorInvalidArguments;
                            }

                            value = args[++i];
                        }

                        if (arg == "-s" || arg == "--source")
                        {
                            source = value;
                        }
                        else if (arg == "--scope")
                        {
                            scope = value;
                        }
                        else
                        {
                            id = value;
                        }

                        break;
                    default:
                        if (Flags.Contains(arg) && value == null)
                        {
                            flags.Add(arg.Length == 2 ? ShortToLong(arg) : arg.ToLowerInvariant());
                        }
                        else if (!arg.StartsWith("-") && id == null)
                        {
                            id = arg;
                        }
                        else
                        {
                            Console.Error.WriteLine($"Unrecognized argument: {args[i]}");
                            return ErrorInvalidArguments;
                        }

                        break;
                }
            }

            if (string.IsNullOrEmpty(id))
            {
                Console.Error.WriteLine("A package id or query is required.");
                return ErrorInvalidArguments;
            }

            if (scope != null && !string.Equals(scope, "user", StringComparison.OrdinalIgnoreCase) && !string.Equals(scope, "machine", StringComparison.OrdinalIgnoreCase))
            {
                Console.Error.WriteLine($"Invalid scope: {scope}");
                return ErrorInvalidArguments;
            }

            using (var cancellation = new CancellationTokenSource())
            {
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    cancellation.Cancel();
                };
                return Install(id, source, flags.Contains("--exact"), cancellation.Token).GetAwaiter().GetResult();
            }
        }

        private static async Task<int> Install(string id, string source, bool exact, CancellationToken cancellationToken)
        {
            var packageManager = new PackageManager();
            var catalogReference = packageManager.GetPackageCatalogByName(source);
            if (catalogReference == null)
            {
                Console.Error.WriteLine($"Couldn't find a source named: {source}");
                return ErrorSourceNameDoesNotExist;
            }

            var connectResult = await catalogReference.ConnectAsync().AsTask(cancellationToken).ConfigureAwait(false);
            var findOptions = new FindPackagesOptions();
            findOptions.Filters.Add(new PackageMatchFilter
            {
                Field = PackageMatchField.Id,
                Option = exact ? PackageFieldMatchOption.Equals : PackageFieldMatchOption.ContainsCaseInsensitive,
                Value = id,
            });
            var findResult = await connectResult.PackageCatalog.FindPackagesAsync(findOptions).AsTask(cancellationToken).ConfigureAwait(false);

            // Without --exact winget prefers a case-insensitive whole-id match over partial ones.
            var matches = findResult.Matches;
            if (!exact && matches.Count > 1)
            {
                var whole = matches.Where(m => string.Equals(m.CatalogPackage.Id, id, StringComparison.OrdinalIgnoreCase)).ToList();
                if (whole.Count == 1)
                {
                    matches = whole;
                }
            }

            if (matches.Count == 0)
            {
                Console.WriteLine("No package found matching input criteria.");
                return ErrorNoApplicationsFound;
            }

            if (matches.Count > 1)
            {
                Console.WriteLine("Multiple packages found matching input criteria. Please refine the input.");
                foreach (var match in matches)
                {
                    Console.WriteLine($"{match.CatalogPackage.Name} {match.CatalogPackage.Id}");
                }

                return ErrorMultipleApplicationsFound;
            }

            var package = matches[0].CatalogPackage;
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

            var result = await operation.AsTask(cancellationToken).ConfigureAwait(false);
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

        private static string ShortToLong(string flag)
        {
            switch (flag.ToLowerInvariant())
            {
                case "-e":
                    return "--exact";
                case "-h":
                    return "--silent";
                case "-i":
                    return "--interactive";
                default:
                    return flag.ToLowerInvariant();
            }
        }
    }
}
