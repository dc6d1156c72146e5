// Stand-in for the Windows deployment engine behind Windows.Management.Deployment.PackageManager.AddPackageAsync
// (and behind WinGet's MSIX installs): opens .msix/.appx packages (zips with AppxManifest.xml) and bundles
// (AppxMetadata/AppxBundleManifest.xml), checks architecture, dependencies and versions as Windows does, unpacks them
// under the package store and records them there. Failures are COMExceptions carrying the deployment HRESULT.
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace Windows.Internal
{
    public static class PackageDeployer
    {
        public const int ErrorInstallOpenPackageFailed = unchecked((int)0x80073CF0);
        public const int ErrorInstallResolveDependencyFailed = unchecked((int)0x80073CF3);
        public const int ErrorInstallPackageDowngrade = unchecked((int)0x80073D06);
        public const int ErrorInstallWrongProcessorArchitecture = unchecked((int)0x80073D10);

        /// <summary>
        /// Deploys a main package with its framework dependencies and optional packages. Progress goes from 0 to 100.
        /// Throws a COMException with the deployment HRESULT on failure, OperationCanceledException when cancelled
        /// before anything was recorded.
        /// </summary>
        public static async Task<IReadOnlyList<StoredPackage>> DeployAsync(
            Uri packageUri,
            IEnumerable<Uri> dependencyPackageUris,
            IEnumerable<Uri> optionalPackageUris,
            bool forceUpdateFromAnyVersion,
            Action<uint> progress,
            CancellationToken cancellationToken)
        {
            var dependencyUris = dependencyPackageUris?.Where(u => u != null).ToList() ?? new List<Uri>();
            var optionalUris = optionalPackageUris?.Where(u => u != null).ToList() ?? new List<Uri>();
            var total = 1 + dependencyUris.Count + optionalUris.Count;
            var opened = 0;
            var temporaryFiles = new List<string>();
            progress?.Invoke(0);

            try
            {
                async Task<PackageFile> OpenAsync(Uri uri)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    var file = await OpenPackageAsync(uri, temporaryFiles, cancellationToken).ConfigureAwait(false);
                    opened++;
                    progress?.Invoke((uint)(opened * 50 / total));
                    return file;
                }

                var main = await OpenAsync(packageUri).ConfigureAwait(false);
                var dependencies = new List<PackageFile>();
                foreach (var uri in dependencyUris)
                {
                    dependencies.Add(await OpenAsync(uri).ConfigureAwait(false));
                }

                var optionals = new List<PackageFile>();
                foreach (var uri in optionalUris)
                {
                    optionals.Add(await OpenAsync(uri).ConfigureAwait(false));
                }

                // Dependencies for another processor are skipped, as Windows picks the ones that fit the machine.
                dependencies = dependencies.Where(d => IsArchitectureSupported(d.Manifest.Architecture)).ToList();
                foreach (var package in new[] { main }.Concat(optionals))
                {
                    if (!IsArchitectureSupported(package.Manifest.Architecture))
                    {
                        throw Failure(ErrorInstallWrongProcessorArchitecture,
                            $"The package {package.Manifest.Name} is for the {package.Manifest.Architecture} processor architecture, which this machine ({MachineArchitecture}) does not support.");
                    }
                }

                var installed = PackageStore.GetPackages();

                // A framework already installed at the same or a later version is kept.
                dependencies = dependencies
                    .Where(d => !installed.Any(p => string.Equals(p.FamilyName, d.FamilyName, StringComparison.OrdinalIgnoreCase) && p.GetVersion() >= d.Manifest.Version))
                    .ToList();

                // No package signature is checked before deployment here, unlike Windows, which
                // refuses a package whose signature is missing or not trusted.
                var toDeploy = dependencies.Concat(new[] { main }).Concat(optionals).ToList();
                foreach (var package in toDeploy)
                {
                    CheckDowngrade(package, installed, forceUpdateFromAnyVersion);
                    ResolveDependencies(package, toDeploy, installed);
                }

                foreach (var optional in optionals)
                {
                    ResolveMainPackage(optional, main, installed);
                }

                cancellationToken.ThrowIfCancellationRequested();

                // From here on the packages are registered; a cancel request no longer stops the deployment.
                var records = new List<StoredPackage>();
                var deployed = 0;
                foreach (var package in toDeploy)
                {
                    records.Add(Register(package, main));
                    deployed++;
                    progress?.Invoke((uint)(50 + deployed * 50 / toDeploy.Count));
                }

                return records;
            }
            finally
            {
                foreach (var file in temporaryFiles)
                {
                    TryDelete(file);
                }
            }
        }

        /// <summary>The manifest identity of a package file (path or URI), for catalogs that show a name.</summary>
        public static PackageManifest ReadManifest(string packagePath)
        {
            using (var archive = OpenZipArchive(packagePath))
            {
                return ReadPackage(archive, packagePath).Manifest;
            }
        }

        private static string MachineArchitecture
        {
            get
            {
                switch (RuntimeInformation.OSArchitecture)
                {
                    case Architecture.X86:
                        return "x86";
                    case Architecture.Arm:
                        return "arm";
                    case Architecture.Arm64:
                        return "arm64";
                    default:
                        return "x64";
                }
            }
        }

        private static bool IsArchitectureSupported(string architecture)
        {
            architecture = string.IsNullOrEmpty(architecture) ? "neutral" : architecture.ToLowerInvariant();
            if (architecture == "neutral" || architecture == MachineArchitecture)
            {
                return true;
            }

            switch (MachineArchitecture)
            {
                case "x64":
                    return architecture == "x86";
                case "arm64":
                    return architecture == "x86" || architecture == "x64" || architecture == "arm";
                default:
                    return false;
            }
        }

        private static void CheckDowngrade(PackageFile package, IReadOnlyList<StoredPackage> installed, bool forceUpdateFromAnyVersion)
        {
            var current = installed.FirstOrDefault(p => string.Equals(p.FamilyName, package.FamilyName, StringComparison.OrdinalIgnoreCase));
            if (!forceUpdateFromAnyVersion && current != null && current.GetVersion() > package.Manifest.Version)
            {
                throw Failure(ErrorInstallPackageDowngrade,
                    $"A higher version {current.Version} of the package {package.Manifest.Name} is already installed; version {package.Manifest.Version} cannot be installed over it.");
            }
        }

        private static void ResolveDependencies(PackageFile package, IReadOnlyList<PackageFile> toDeploy, IReadOnlyList<StoredPackage> installed)
        {
            foreach (var dependency in package.Manifest.Dependencies)
            {
                var familyName = PackageStore.ComputeFamilyName(dependency.Name, dependency.Publisher);
                var satisfied = toDeploy.Any(p => string.Equals(p.FamilyName, familyName, StringComparison.OrdinalIgnoreCase) && p.Manifest.Version >= dependency.MinVersion)
                                || installed.Any(p => string.Equals(p.FamilyName, familyName, StringComparison.OrdinalIgnoreCase) && p.GetVersion() >= dependency.MinVersion);
                if (!satisfied)
                {
                    throw Failure(ErrorInstallResolveDependencyFailed,
                        $"The package {package.Manifest.Name} depends on {dependency.Name} {dependency.MinVersion} or later, which is neither installed nor given to install.");
                }
            }
        }

        private static void ResolveMainPackage(PackageFile optional, PackageFile main, IReadOnlyList<StoredPackage> installed)
        {
            var required = optional.Manifest.MainPackageName;
            if (string.IsNullOrEmpty(required))
            {
                return;
            }

            var familyName = PackageStore.ComputeFamilyName(required, optional.Manifest.MainPackagePublisher ?? optional.Manifest.Publisher);
            if (!string.Equals(main.FamilyName, familyName, StringComparison.OrdinalIgnoreCase)
                && !installed.Any(p => string.Equals(p.FamilyName, familyName, StringComparison.OrdinalIgnoreCase)))
            {
                // A missing main package is reported with the dependency error here, whereas
                // Windows has a separate error for an optional package whose main package is
                // absent.
                throw Failure(ErrorInstallResolveDependencyFailed,
                    $"The optional package {optional.Manifest.Name} needs its main package {required}, which is neither installed nor being installed.");
            }
        }

        private static StoredPackage Register(PackageFile package, PackageFile main)
        {
            var manifest = package.Manifest;
            var fullName = PackageStore.ComputeFullName(manifest.Name, manifest.Version.ToString(), manifest.Architecture, manifest.ResourceId, manifest.Publisher);
            var installLocation = Path.Combine(PackageStore.ProgramsPath, fullName);
            if (Directory.Exists(installLocation))
            {
                Directory.Delete(installLocation, true);
            }

            Directory.CreateDirectory(installLocation);
            using (var archive = OpenZipArchive(package.LocalPath))
            {
                var content = archive;
                ZipArchive inner = null;
                if (package.InnerEntry != null)
                {
                    inner = OpenInner(archive, package.InnerEntry);
                    content = inner;
                }

                try
                {
                    Extract(content, installLocation);
                }
                finally
                {
                    inner?.Dispose();
                }
            }

            MakeExecutable(installLocation, manifest.Protocols.Select(p => p.Executable));

            var dependencies = manifest.Dependencies.Select(d => PackageStore.ComputeFamilyName(d.Name, d.Publisher)).ToList();
            if (!string.IsNullOrEmpty(manifest.MainPackageName))
            {
                dependencies.Add(PackageStore.ComputeFamilyName(manifest.MainPackageName, manifest.MainPackagePublisher ?? manifest.Publisher));
            }

            var previous = PackageStore.FindByFamilyName(package.FamilyName);
            var record = new StoredPackage
            {
                Name = manifest.Name,
                Publisher = manifest.Publisher,
                PublisherId = PackageStore.ComputePublisherId(manifest.Publisher),
                FamilyName = package.FamilyName,
                FullName = fullName,
                Version = manifest.Version.ToString(),
                Architecture = manifest.Architecture,
                ResourceId = manifest.ResourceId,
                IsOptional = !string.IsNullOrEmpty(manifest.MainPackageName),
                IsBundle = package.IsBundle,
                IsFramework = manifest.IsFramework,
                Dependencies = dependencies,
                ProtocolHandlers = manifest.Protocols,
                InstallLocation = installLocation,
            };
            PackageStore.Add(record);

            foreach (var old in previous.Where(p => !string.Equals(p.FullName, fullName, StringComparison.OrdinalIgnoreCase)))
            {
                if (!string.IsNullOrEmpty(old.InstallLocation) && Directory.Exists(old.InstallLocation))
                {
                    try
                    {
                        Directory.Delete(old.InstallLocation, true);
                    }
                    catch (IOException)
                    {
                        // Files of the old version still in use stay behind, as on Windows until the next cleanup.
                    }
                }
            }

            return record;
        }

        private static async Task<PackageFile> OpenPackageAsync(Uri uri, List<string> temporaryFiles, CancellationToken cancellationToken)
        {
            string localPath;
            if (uri.IsFile)
            {
                localPath = uri.LocalPath;
            }
            else if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
            {
                localPath = Path.Combine(Path.GetTempPath(), "WindowsPackageStore-" + Guid.NewGuid().ToString("N") + Path.GetExtension(uri.AbsolutePath));
                temporaryFiles.Add(localPath);
                using (var client = new WebClient())
                using (cancellationToken.Register(client.CancelAsync))
                {
                    try
                    {
                        await client.DownloadFileTaskAsync(uri, localPath).ConfigureAwait(false);
                    }
                    catch (WebException ex) when (ex.Status == WebExceptionStatus.RequestCanceled)
                    {
                        throw new OperationCanceledException(cancellationToken);
                    }
                    catch (WebException ex)
                    {
                        throw Failure(ErrorInstallOpenPackageFailed, $"The package {uri} could not be downloaded: {ex.Message}");
                    }
                }
            }
            else
            {
                throw Failure(ErrorInstallOpenPackageFailed, $"The package {uri} could not be opened: the scheme {uri.Scheme} is not supported.");
            }

            if (!File.Exists(localPath))
            {
                throw Failure(ErrorInstallOpenPackageFailed, $"The package {uri} could not be opened: the file {localPath} was not found.");
            }

            try
            {
                using (var archive = OpenZipArchive(localPath))
                {
                    var file = ReadPackage(archive, uri.ToString());
                    file.LocalPath = localPath;
                    return file;
                }
            }
            catch (Exception ex) when (ex is InvalidDataException || ex is IOException || ex is global::System.Xml.XmlException || ex is FormatException || ex is ArgumentException)
            {
                throw Failure(ErrorInstallOpenPackageFailed, $"The package {uri} could not be opened: {ex.Message}");
            }
        }

        private static ZipArchive OpenZipArchive(string path) => new ZipArchive(File.OpenRead(path), ZipArchiveMode.Read);

        /// <summary>
        /// A copy of a package's AppxManifest.xml; for a bundle, that of the application package that fits this machine
        /// best, whose entry comes back in <paramref name="innerEntry"/> (null for a plain package).
        /// </summary>
        public static Stream OpenManifest(ZipArchive archive, string source, out string innerEntry)
        {
            innerEntry = null;
            var bundleManifest = archive.GetEntry("AppxMetadata/AppxBundleManifest.xml");
            if (bundleManifest != null)
            {
                var bundle = LoadXml(bundleManifest);
                // Resource packages are left out of a bundle here, whereas Windows also installs
                // the ones that fit the user's languages and display scale.
                var packages = bundle.Descendants().Where(e => e.Name.LocalName == "Package" && e.Parent?.Name.LocalName == "Packages")
                    .Where(e => !string.Equals((string)e.Attribute("Type"), "resource", StringComparison.OrdinalIgnoreCase))
                    .ToList();

                // The application package that fits this machine best: its own architecture, then neutral, then any it runs.
                var chosen = packages.FirstOrDefault(p => string.Equals((string)p.Attribute("Architecture"), MachineArchitecture, StringComparison.OrdinalIgnoreCase))
                             ?? packages.FirstOrDefault(p => string.Equals((string)p.Attribute("Architecture") ?? "neutral", "neutral", StringComparison.OrdinalIgnoreCase))
                             ?? packages.FirstOrDefault(p => IsArchitectureSupported((string)p.Attribute("Architecture")))
                             ?? packages.FirstOrDefault();
                if (chosen == null)
                {
                    throw new InvalidDataException($"The bundle {source} lists no application package.");
                }

                var entryName = ((string)chosen.Attribute("FileName") ?? string.Empty).Replace('\\', '/');
                var entry = archive.GetEntry(entryName) ?? throw new InvalidDataException($"The bundle {source} has no file {entryName}.");
                innerEntry = entry.FullName;
                using (var inner = OpenInner(archive, entry.FullName))
                {
                    return OpenManifest(inner, source + "/" + entryName, out _);
                }
            }

            var manifestEntry = archive.GetEntry("AppxManifest.xml") ?? throw new InvalidDataException($"The package {source} has no AppxManifest.xml.");
            return Copy(manifestEntry);
        }

        private static PackageFile ReadPackage(ZipArchive archive, string source)
        {
            using (var stream = OpenManifest(archive, source, out var innerEntry))
            {
                var manifest = PackageManifest.Parse(XDocument.Load(stream));
                return new PackageFile
                {
                    Manifest = manifest,
                    FamilyName = PackageStore.ComputeFamilyName(manifest.Name, manifest.Publisher),
                    IsBundle = innerEntry != null,
                    InnerEntry = innerEntry,
                };
            }
        }

        private static ZipArchive OpenInner(ZipArchive archive, string entryName) =>
            new ZipArchive(Copy(archive.GetEntry(entryName)), ZipArchiveMode.Read);

        /// <summary>An entry's bytes in memory: its own stream cannot seek and ends with its archive.</summary>
        private static MemoryStream Copy(ZipArchiveEntry entry)
        {
            var memory = new MemoryStream();
            using (var stream = entry.Open())
            {
                stream.CopyTo(memory);
            }

            memory.Position = 0;
            return memory;
        }

        private static XDocument LoadXml(ZipArchiveEntry entry)
        {
            using (var stream = entry.Open())
            {
                return XDocument.Load(stream);
            }
        }

        private static void Extract(ZipArchive archive, string destination)
        {
            var root = Path.GetFullPath(destination) + Path.DirectorySeparatorChar;
            foreach (var entry in archive.Entries)
            {
                var relative = Uri.UnescapeDataString(entry.FullName).Replace('\\', '/');
                if (relative.EndsWith("/") || relative == "[Content_Types].xml" || relative.StartsWith("AppxMetadata/", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                var target = Path.GetFullPath(Path.Combine(destination, relative.Replace('/', Path.DirectorySeparatorChar)));
                if (!target.StartsWith(root, StringComparison.Ordinal))
                {
                    throw new InvalidDataException($"The package entry {entry.FullName} points outside the package.");
                }

                Directory.CreateDirectory(Path.GetDirectoryName(target));
                using (var input = entry.Open())
                using (var output = File.Create(target))
                {
                    input.CopyTo(output);
                }
            }
        }

        /// <summary>On Unix, zip extraction drops the execute bit; the programs the manifest names get it back.</summary>
        private static void MakeExecutable(string installLocation, IEnumerable<string> executables)
        {
            if (Environment.OSVersion.Platform != PlatformID.Unix)
            {
                return;
            }

            foreach (var executable in executables.Where(e => !string.IsNullOrEmpty(e)).Distinct())
            {
                var path = Path.Combine(installLocation, executable.Replace('\\', Path.DirectorySeparatorChar));
                if (!File.Exists(path))
                {
                    continue;
                }

                try
                {
                    using (var chmod = global::System.Diagnostics.Process.Start(new global::System.Diagnostics.ProcessStartInfo("chmod", $"+x \"{path}\"") { UseShellExecute = false }))
                    {
                        chmod?.WaitForExit();
                    }
                }
                catch (global::System.ComponentModel.Win32Exception)
                {
                    // No chmod: the handler is still started through its interpreter if it has one.
                }
            }
        }

        private static COMException Failure(int hresult, string message) => new COMException(message, hresult);

        private static void TryDelete(string path)
        {
            try
            {
                File.Delete(path);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        private sealed class PackageFile
        {
            public PackageManifest Manifest { get; set; }

            public string FamilyName { get; set; }

            public string LocalPath { get; set; }

            public bool IsBundle { get; set; }

            /// <summary>The entry of the chosen application package inside a bundle.</summary>
            public string InnerEntry { get; set; }
        }
    }

    /// <summary>What AppxManifest.xml says about a package.</summary>
    public sealed class PackageManifest
    {
        public string Name { get; private set; }

        public string Publisher { get; private set; }

        public Version Version { get; private set; }

        public string Architecture { get; private set; }

        public string ResourceId { get; private set; }

        public string DisplayName { get; private set; }

        public bool IsFramework { get; private set; }

        public List<PackageManifestDependency> Dependencies { get; } = new List<PackageManifestDependency>();

        /// <summary>The main package an optional package belongs to (uap3:MainPackageDependency), else null.</summary>
        public string MainPackageName { get; private set; }

        public string MainPackagePublisher { get; private set; }

        public List<StoredProtocolHandler> Protocols { get; } = new List<StoredProtocolHandler>();

        public static PackageManifest Parse(XDocument document)
        {
            var root = document.Root ?? throw new InvalidDataException("The manifest is empty.");
            var identity = Child(root, "Identity") ?? throw new InvalidDataException("The manifest has no Identity.");
            var name = (string)identity.Attribute("Name");
            var publisher = (string)identity.Attribute("Publisher");
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(publisher))
            {
                throw new InvalidDataException("The manifest Identity has no Name or Publisher.");
            }

            var manifest = new PackageManifest
            {
                Name = name,
                Publisher = publisher,
                Version = Version.Parse((string)identity.Attribute("Version") ?? "0.0.0.0"),
                Architecture = ((string)identity.Attribute("ProcessorArchitecture") ?? "neutral").ToLowerInvariant(),
                ResourceId = (string)identity.Attribute("ResourceId"),
            };

            var properties = Child(root, "Properties");
            manifest.DisplayName = (string)Child(properties, "DisplayName");
            manifest.IsFramework = string.Equals(((string)Child(properties, "Framework"))?.Trim(), "true", StringComparison.OrdinalIgnoreCase);

            var dependencies = Child(root, "Dependencies");
            foreach (var element in dependencies?.Elements() ?? Enumerable.Empty<XElement>())
            {
                if (element.Name.LocalName == "PackageDependency")
                {
                    manifest.Dependencies.Add(new PackageManifestDependency(
                        (string)element.Attribute("Name"),
                        (string)element.Attribute("Publisher"),
                        Version.TryParse((string)element.Attribute("MinVersion"), out var minVersion) ? minVersion : new Version(0, 0, 0, 0)));
                }
                else if (element.Name.LocalName == "MainPackageDependency")
                {
                    manifest.MainPackageName = (string)element.Attribute("Name");
                    manifest.MainPackagePublisher = (string)element.Attribute("Publisher");
                }
            }

            foreach (var application in Child(root, "Applications")?.Elements().Where(e => e.Name.LocalName == "Application") ?? Enumerable.Empty<XElement>())
            {
                var executable = (string)application.Attribute("Executable");
                foreach (var extension in application.Elements().Where(e => e.Name.LocalName == "Extensions").SelectMany(e => e.Elements()))
                {
                    if (!string.Equals((string)extension.Attribute("Category"), "windows.protocol", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    var protocol = extension.Elements().FirstOrDefault(e => e.Name.LocalName == "Protocol");
                    var scheme = (string)protocol?.Attribute("Name");
                    if (string.IsNullOrEmpty(scheme))
                    {
                        continue;
                    }

                    manifest.Protocols.Add(new StoredProtocolHandler
                    {
                        Scheme = scheme.ToLowerInvariant(),
                        Executable = (string)extension.Attribute("Executable") ?? executable,
                    });
                }
            }

            return manifest;
        }

        private static XElement Child(XElement parent, string localName) =>
            parent?.Elements().FirstOrDefault(e => e.Name.LocalName == localName);
    }

    public sealed class PackageManifestDependency
    {
        public PackageManifestDependency(string name, string publisher, Version minVersion)
        {
            Name = name;
            Publisher = publisher;
            MinVersion = minVersion;
        }

        public string Name { get; }

        public string Publisher { get; }

        public Version MinVersion { get; }
    }
}
