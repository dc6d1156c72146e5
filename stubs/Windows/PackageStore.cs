// Stand-in for the Windows per-user package registry (the state behind Windows.Management.Deployment,
// Windows.System.Launcher's protocol associations, the default apps of file extensions) and for the
// WinGet "winget" source. It is a plain folder on disk that every stand-in of Windows and WinGet reads and writes:
//
//   <LocalApplicationData>/WindowsPackageStore/
//     Packages/<FullName>.json     one record per installed package (StoredPackage as JSON)
//     Programs/<FullName>/         the unpacked contents of an installed package (its install location)
//     DefaultApps.json             { ".pdf": "<package family name>", ... }
//     WinGetCatalog/<WinGetId>.msix|.msixbundle|.appx|.appxbundle   the package file a WinGet id installs
//     WinGetCatalog/<WinGetId>.uri a one-line file holding the path or URI of that package file instead
//     changes.stamp                rewritten with a rising number after every change (for watchers in other processes)
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace Windows.Internal
{
    /// <summary>A protocol (URI scheme) an installed package declares, with the program that handles it.</summary>
    public sealed class StoredProtocolHandler
    {
        public string Scheme { get; set; }

        /// <summary>The executable, relative to the package's install location (as in the manifest) or absolute.</summary>
        public string Executable { get; set; }
    }

    /// <summary>The record of one installed package.</summary>
    public sealed class StoredPackage
    {
        public string Name { get; set; }
        public string Publisher { get; set; }
        public string PublisherId { get; set; }
        public string FamilyName { get; set; }
        public string FullName { get; set; }
        /// <summary>Major.Minor.Build.Revision.</summary>
        public string Version { get; set; }
        public string Architecture { get; set; }
        public string ResourceId { get; set; }
        public bool IsOptional { get; set; }
        public bool IsBundle { get; set; }
        public bool IsFramework { get; set; }
        public List<string> Dependencies { get; set; } = new List<string>();
        public List<StoredProtocolHandler> ProtocolHandlers { get; set; } = new List<StoredProtocolHandler>();
        public string InstallLocation { get; set; }

        public Version GetVersion() => global::System.Version.TryParse(Version, out var v) ? v : new Version(0, 0, 0, 0);
    }

    /// <summary>What changed in the store.</summary>
    public sealed class PackageStoreChangedEventArgs : EventArgs
    {
        public PackageStoreChangedEventArgs(StoredPackage added)
        {
            Added = added;
        }

        public StoredPackage Added { get; }
    }

    /// <summary>The one place that reads and writes the simulated per-user package store.</summary>
    public static class PackageStore
    {
        public const string FolderName = "WindowsPackageStore";
        private const string PublisherIdAlphabet = "0123456789abcdefghjkmnpqrstvwxyz";
        private static readonly string[] PackageExtensions = { ".msix", ".msixbundle", ".appx", ".appxbundle" };
        private static readonly object Sync = new object();
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { WriteIndented = true };

        /// <summary>Raised in this process after a package was added.</summary>
        public static event EventHandler<PackageStoreChangedEventArgs> Changed;

        /// <summary>The store root; read each time so that a changed XDG_DATA_HOME/LocalApplicationData is followed.</summary>
        public static string RootPath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), FolderName);

        /// <summary>The folder of package records (one *.json per package).</summary>
        public static string PackagesPath => Path.Combine(RootPath, "Packages");

        public static string ProgramsPath => Path.Combine(RootPath, "Programs");

        public static string CatalogPath => Path.Combine(RootPath, "WinGetCatalog");

        private static string DefaultAppsPath => Path.Combine(RootPath, "DefaultApps.json");

        private static string StampPath => Path.Combine(RootPath, "changes.stamp");

        /// <summary>A number that rises with every change to the store, by this or any other process (0 when never changed).</summary>
        public static long ChangeStamp
        {
            get
            {
                try
                {
                    return long.TryParse(File.ReadAllText(StampPath).Trim(), out var stamp) ? stamp : 0;
                }
                catch (IOException)
                {
                    return 0;
                }
                catch (UnauthorizedAccessException)
                {
                    return 0;
                }
            }
        }

        /// <summary>Windows' publisher id: the first 8 bytes of SHA-256 over the UTF-16LE publisher, as 13 base32 characters.</summary>
        public static string ComputePublisherId(string publisher)
        {
            byte[] hash;
            using (var sha = SHA256.Create())
            {
                hash = sha.ComputeHash(Encoding.Unicode.GetBytes(publisher ?? string.Empty));
            }

            ulong bits = 0;
            for (var i = 0; i < 8; i++)
            {
                bits = (bits << 8) | hash[i];
            }

            // 64 bits padded with one zero bit to 65 = 13 groups of 5.
            var sb = new StringBuilder(13);
            for (var i = 0; i < 13; i++)
            {
                var shift = 59 - 5 * i;
                var group = shift >= 0 ? (int)((bits >> shift) & 0x1F) : (int)((bits << -shift) & 0x1F);
                sb.Append(PublisherIdAlphabet[group]);
            }

            return sb.ToString();
        }

        public static string ComputeFamilyName(string name, string publisher) => name + "_" + ComputePublisherId(publisher);

        /// <summary>Name_Version_Architecture_ResourceId_PublisherId, as Windows forms it.</summary>
        public static string ComputeFullName(string name, string version, string architecture, string resourceId, string publisher) =>
            $"{name}_{version}_{(string.IsNullOrEmpty(architecture) ? "neutral" : architecture)}_{resourceId ?? string.Empty}_{ComputePublisherId(publisher)}";

        /// <summary>All installed packages.</summary>
        public static IReadOnlyList<StoredPackage> GetPackages()
        {
            var result = new List<StoredPackage>();
            if (!Directory.Exists(PackagesPath))
            {
                return result;
            }

            foreach (var file in Directory.GetFiles(PackagesPath, "*.json"))
            {
                var package = ReadJson<StoredPackage>(file);
                if (package != null)
                {
                    result.Add(package);
                }
            }

            return result;
        }

        /// <summary>The installed packages of a family (normally one; empty when not installed).</summary>
        public static IReadOnlyList<StoredPackage> FindByFamilyName(string familyName) =>
            GetPackages().Where(p => string.Equals(p.FamilyName, familyName, StringComparison.OrdinalIgnoreCase)).ToList();

        /// <summary>Records a package, replacing any other version of the same family.</summary>
        public static void Add(StoredPackage package)
        {
            if (package == null)
            {
                throw new ArgumentNullException(nameof(package));
            }

            if (string.IsNullOrEmpty(package.PublisherId))
            {
                package.PublisherId = ComputePublisherId(package.Publisher);
            }

            if (string.IsNullOrEmpty(package.FamilyName))
            {
                package.FamilyName = package.Name + "_" + package.PublisherId;
            }

            if (string.IsNullOrEmpty(package.FullName))
            {
                package.FullName = ComputeFullName(package.Name, package.Version, package.Architecture, package.ResourceId, package.Publisher);
            }

            lock (Sync)
            {
                Directory.CreateDirectory(PackagesPath);
                foreach (var old in FindByFamilyName(package.FamilyName))
                {
                    if (!string.Equals(old.FullName, package.FullName, StringComparison.OrdinalIgnoreCase))
                    {
                        File.Delete(RecordPath(old.FullName));
                    }
                }

                WriteJson(RecordPath(package.FullName), package);
                Touch();
            }

            Changed?.Invoke(null, new PackageStoreChangedEventArgs(package));
        }

        /// <summary>The installed package that declares a scheme, with its handler; null when none does.</summary>
        public static StoredProtocolHandler GetProtocolHandler(string scheme, out StoredPackage package)
        {
            foreach (var candidate in GetPackages())
            {
                var handler = candidate.ProtocolHandlers?.FirstOrDefault(h => string.Equals(h.Scheme, scheme, StringComparison.OrdinalIgnoreCase));
                if (handler != null)
                {
                    package = candidate;
                    return handler;
                }
            }

            package = null;
            return null;
        }

        /// <summary>The full path of a handler's program (resolved against its package's install location).</summary>
        public static string ResolveExecutablePath(StoredPackage package, StoredProtocolHandler handler)
        {
            if (Path.IsPathRooted(handler.Executable) || string.IsNullOrEmpty(package?.InstallLocation))
            {
                return handler.Executable;
            }

            return Path.Combine(package.InstallLocation, handler.Executable.Replace('\\', Path.DirectorySeparatorChar));
        }

        /// <summary>The family name of the package that is the default app of an extension (".pdf"); null when none.</summary>
        public static string GetDefaultApp(string extension)
        {
            var map = ReadJson<Dictionary<string, string>>(DefaultAppsPath);
            return map != null && map.TryGetValue(NormalizeExtension(extension), out var familyName) ? familyName : null;
        }

        /// <summary>Makes a package family the default app of an extension.</summary>
        public static void SetDefaultApp(string extension, string familyName)
        {
            lock (Sync)
            {
                var map = ReadJson<Dictionary<string, string>>(DefaultAppsPath) ?? new Dictionary<string, string>();
                map[NormalizeExtension(extension)] = familyName;
                Directory.CreateDirectory(RootPath);
                WriteJson(DefaultAppsPath, map);
                Touch();
            }
        }

        /// <summary>The package file or URI a WinGet id installs; null when the catalog has no such id.</summary>
        public static string FindInCatalog(string wingetId)
        {
            if (string.IsNullOrEmpty(wingetId) || !Directory.Exists(CatalogPath))
            {
                return null;
            }

            foreach (var extension in PackageExtensions)
            {
                var path = Path.Combine(CatalogPath, wingetId + extension);
                if (File.Exists(path))
                {
                    return path;
                }
            }

            var link = Path.Combine(CatalogPath, wingetId + ".uri");
            if (File.Exists(link))
            {
                var target = File.ReadAllText(link).Trim();
                return target.Length > 0 ? target : null;
            }

            return null;
        }

        /// <summary>The WinGet ids in the catalog.</summary>
        public static IReadOnlyList<string> GetCatalogIds()
        {
            if (!Directory.Exists(CatalogPath))
            {
                return Array.Empty<string>();
            }

            return Directory.GetFiles(CatalogPath)
                .Where(f => PackageExtensions.Contains(Path.GetExtension(f), StringComparer.OrdinalIgnoreCase)
                            || string.Equals(Path.GetExtension(f), ".uri", StringComparison.OrdinalIgnoreCase))
                .Select(Path.GetFileNameWithoutExtension)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        /// <summary>Puts a package file (path or URI) into the catalog under a WinGet id.</summary>
        public static void AddToCatalog(string wingetId, string packagePathOrUri)
        {
            Directory.CreateDirectory(CatalogPath);
            File.WriteAllText(Path.Combine(CatalogPath, wingetId + ".uri"), packagePathOrUri);
        }

        private static string RecordPath(string fullName) => Path.Combine(PackagesPath, fullName + ".json");

        private static string NormalizeExtension(string extension)
        {
            extension = (extension ?? string.Empty).Trim().ToLowerInvariant();
            return extension.StartsWith(".") ? extension : "." + extension;
        }

        private static void Touch()
        {
            var next = Math.Max(ChangeStamp + 1, DateTime.UtcNow.Ticks);
            WriteText(StampPath, next.ToString());
        }

        private static T ReadJson<T>(string path) where T : class
        {
            for (var attempt = 0; ; attempt++)
            {
                try
                {
                    if (!File.Exists(path))
                    {
                        return null;
                    }

                    return JsonSerializer.Deserialize<T>(File.ReadAllText(path), JsonOptions);
                }
                catch (IOException) when (attempt < 20)
                {
                    Thread.Sleep(25);
                }
                catch (IOException)
                {
                    return null;
                }
                catch (JsonException)
                {
                    // Another process may be halfway through replacing the file.
                    if (attempt >= 20)
                    {
                        return null;
                    }

                    Thread.Sleep(25);
                }
            }
        }

        private static void WriteJson<T>(string path, T value) => WriteText(path, JsonSerializer.Serialize(value, JsonOptions));

        /// <summary>Writes through a temporary file and a rename, so readers in other processes never see half a file.</summary>
        private static void WriteText(string path, string text)
        {
            var temp = path + "." + Guid.NewGuid().ToString("N") + ".tmp";
            File.WriteAllText(temp, text);
            for (var attempt = 0; ; attempt++)
            {
                try
                {
                    if (File.Exists(path))
                    {
                        File.Replace(temp, path, null);
                    }
                    else
                    {
                        File.Move(temp, path);
                    }

                    return;
                }
                catch (IOException) when (attempt < 20)
                {
                    Thread.Sleep(25);
                }
            }
        }
    }
}
