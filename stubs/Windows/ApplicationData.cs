// Stand-in for Windows.Storage.ApplicationData of the Windows SDK: the data folders of the running packaged program.
// The program's package is the one of the simulated package store whose install location holds the running program;
// as on Windows, a program without a package identity gets an InvalidOperationException.
using System.IO;
using Windows.Internal;

namespace Windows.Storage
{
    public sealed class StorageFolder
    {
        internal StorageFolder(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    public sealed class ApplicationData
    {
        private readonly string familyName;

        private ApplicationData(string familyName)
        {
            this.familyName = familyName;
        }

        public static ApplicationData Current
        {
            get
            {
                var baseDirectory = Path.GetFullPath(AppContext.BaseDirectory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                var package = PackageStore.GetPackages().FirstOrDefault(p =>
                    !string.IsNullOrEmpty(p.InstallLocation)
                    && baseDirectory.StartsWith(Path.GetFullPath(p.InstallLocation).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase));
                if (package == null)
                {
                    throw new InvalidOperationException("The process has no package identity.");
                }

                return new ApplicationData(package.FamilyName);
            }
        }

        /// <summary>LocalApplicationData/Packages/&lt;family name&gt;/LocalCache, created on first use.</summary>
        public StorageFolder LocalCacheFolder
        {
            get
            {
                var path = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify),
                    "Packages",
                    familyName,
                    "LocalCache");
                Directory.CreateDirectory(path);
                return new StorageFolder(path);
            }
        }
    }
}
