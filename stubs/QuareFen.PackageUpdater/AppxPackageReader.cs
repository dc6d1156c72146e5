// Stand-in for the maker's update service client QuareFen.PackageUpdater.Service (not available here):
// opens an .msix/.appx package or an .msixbundle/.appxbundle (a zip, from a file or http(s) URI) and gives
// the AppxManifest.xml of the package, for a bundle that of its application package.
using QuareFen.Core.Contracts.Interfaces;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace QuareFen.PackageUpdater.Service
{
    public interface IAppxPackageReaderFactory
    {
        Task<IAppxPackageReader> CreateAsync(Uri packageUri, CancellationToken cancellationToken);
    }

    public interface IAppxPackageReader : IDisposable
    {
        /// <summary>A stream over AppxManifest.xml; the caller disposes it.</summary>
        Stream OpenManifest();
    }

    public class AppxPackageReaderFactory : IAppxPackageReaderFactory
    {
        private static readonly HttpClient HttpClient = new HttpClient();

        private readonly ILogger logger;

        public AppxPackageReaderFactory(ILogger logger)
        {
            this.logger = logger;
        }

        public async Task<IAppxPackageReader> CreateAsync(Uri packageUri, CancellationToken cancellationToken)
        {
            if (packageUri == null)
            {
                throw new ArgumentNullException(nameof(packageUri));
            }

            logger?.LogInfo($"AppxPackageReaderFactory: Opening package {packageUri}");
            Stream stream;
            if (packageUri.IsFile)
            {
                stream = new FileStream(packageUri.LocalPath, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            else if (packageUri.Scheme == Uri.UriSchemeHttp || packageUri.Scheme == Uri.UriSchemeHttps)
            {
                using var response = await HttpClient.GetAsync(packageUri, cancellationToken).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();
                var bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                stream = new MemoryStream(bytes, writable: false);
            }
            else
            {
                throw new NotSupportedException($"The scheme of the package URI '{packageUri}' is not supported.");
            }

            try
            {
                return new AppxPackageReader(new ZipArchive(stream, ZipArchiveMode.Read, leaveOpen: false));
            }
            catch
            {
                stream.Dispose();
                throw;
            }
        }
    }

    public class AppxPackageReader : IAppxPackageReader
    {
        private const string ManifestName = "AppxManifest.xml";
        private const string BundleManifestName = "AppxMetadata/AppxBundleManifest.xml";

        private readonly ZipArchive archive;

        public AppxPackageReader(ZipArchive archive)
        {
            this.archive = archive;
        }

        public Stream OpenManifest()
        {
            var manifest = FindEntry(archive, ManifestName);
            if (manifest != null)
            {
                return manifest.Open();
            }

            var bundleManifest = FindEntry(archive, BundleManifestName)
                ?? throw new InvalidDataException("The package has neither AppxManifest.xml nor AppxMetadata/AppxBundleManifest.xml.");

            // A bundle: the application package named in the bundle manifest holds the manifest.
            XDocument bundle;
            using (var bundleStream = bundleManifest.Open())
            {
                bundle = XDocument.Load(bundleStream);
            }

            var fileName = bundle.Descendants()
                .Where(x => x.Name.LocalName == "Package")
                .Where(x => ((string)x.Attribute("Type") ?? "application").Equals("application", StringComparison.OrdinalIgnoreCase))
                .Select(x => (string)x.Attribute("FileName"))
                .FirstOrDefault(x => !string.IsNullOrEmpty(x))
                ?? throw new InvalidDataException("The bundle manifest names no application package.");

            var inner = FindEntry(archive, fileName)
                ?? throw new InvalidDataException($"The bundle has no package file '{fileName}'.");

            // The inner package is copied out, since a zip entry's stream cannot seek.
            var buffer = new MemoryStream();
            using (var innerStream = inner.Open())
            {
                innerStream.CopyTo(buffer);
            }

            buffer.Position = 0;
            using var innerArchive = new ZipArchive(buffer, ZipArchiveMode.Read);
            var innerManifest = FindEntry(innerArchive, ManifestName)
                ?? throw new InvalidDataException($"The package '{fileName}' of the bundle has no AppxManifest.xml.");
            var manifestCopy = new MemoryStream();
            using (var manifestStream = innerManifest.Open())
            {
                manifestStream.CopyTo(manifestCopy);
            }

            manifestCopy.Position = 0;
            return manifestCopy;
        }

        public void Dispose()
        {
            archive.Dispose();
        }

        private static ZipArchiveEntry FindEntry(ZipArchive zip, string name)
        {
            return zip.Entries.FirstOrDefault(x => string.Equals(x.FullName.Replace('\\', '/'), name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
