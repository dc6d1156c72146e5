// Stand-in for the maker's update service client QuareFen.PackageUpdater.Service (not available here):
// reads the package dependencies (<Dependencies><PackageDependency Name MinVersion Publisher/>) of an
// AppxManifest.xml, loaded through AsyncXDocumentLoader and read as the deployment reads it
// (Windows.Internal.PackageManifest).
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Windows.Internal;

namespace QuareFen.PackageUpdater.Service
{
    public interface IAsyncXDocumentLoader
    {
        Task<XDocument> LoadAsync(Stream stream, CancellationToken cancellationToken);
    }

    public class AsyncXDocumentLoader : IAsyncXDocumentLoader
    {
        public async Task<XDocument> LoadAsync(Stream stream, CancellationToken cancellationToken)
        {
            using var buffer = new MemoryStream();
            await stream.CopyToAsync(buffer, 81920, cancellationToken).ConfigureAwait(false);
            buffer.Position = 0;
            return XDocument.Load(buffer);
        }
    }

    public interface IAppxManifestReader
    {
        Task<IReadOnlyList<PackageManifestDependency>> ReadPackageDependenciesAsync(Stream manifest, CancellationToken cancellationToken);
    }

    public class AppxManifestReader : IAppxManifestReader
    {
        private readonly IAsyncXDocumentLoader xDocumentLoader;

        public AppxManifestReader(IAsyncXDocumentLoader xDocumentLoader)
        {
            this.xDocumentLoader = xDocumentLoader;
        }

        public async Task<IReadOnlyList<PackageManifestDependency>> ReadPackageDependenciesAsync(Stream manifest, CancellationToken cancellationToken)
        {
            var document = await xDocumentLoader.LoadAsync(manifest, cancellationToken).ConfigureAwait(false);
            return PackageManifest.Parse(document).Dependencies;
        }
    }
}
