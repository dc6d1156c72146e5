// Stand-in for the maker's update service client QuareFen.PackageUpdater.Service (not available here):
// opens an .msix/.appx package or an .msixbundle/.appxbundle (a zip, from a file or http(s) URI) and gives
// the AppxManifest.xml of the package, for a bundle that of the application package that fits this machine, as
// the deployment (Windows.Internal.PackageDeployer) picks it.
using QuareFen.Core.Contracts.Interfaces;
using System;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Windows.Internal;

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
                return new AppxPackageReader(new ZipArchive(stream, ZipArchiveMode.Read, leaveOpen: false), packageUri.ToString());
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
        private readonly ZipArchive archive;
        private readonly string source;

        public AppxPackageReader(ZipArchive archive, string source)
        {
            this.archive = archive;
            this.source = source;
        }

        public Stream OpenManifest() => PackageDeployer.OpenManifest(archive, source, out _);

        public void Dispose()
        {
            archive.Dispose();
        }
    }
}
