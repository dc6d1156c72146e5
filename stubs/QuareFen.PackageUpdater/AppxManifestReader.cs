// Stand-in for the maker's update service client QuareFen.PackageUpdater.Service (not available here):
// reads the package dependencies (<Dependencies><PackageDependency Name MinVersion Publisher/>) of an
// AppxManifest.xml, loaded through AsyncXDocumentLoader.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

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

    /// <summary>A PackageDependency of an AppxManifest.xml.</summary>
    public class AppxPackageDependency
    {
        public AppxPackageDependency(string name, string publisher, Version minVersion)
        {
            Name = name;
            Publisher = publisher;
            MinVersion = minVersion;
        }

        public string Name { get; }

        public string Publisher { get; }

        public Version MinVersion { get; }
    }

    public interface IAppxManifestReader
    {
        Task<IReadOnlyList<AppxPackageDependency>> ReadPackageDependenciesAsync(Stream manifest, CancellationToken cancellationToken);
    }

    public class AppxManifestReader : IAppxManifestReader
    {
        private readonly IAsyncXDocumentLoader xDocumentLoader;

        public AppxManifestReader(IAsyncXDocumentLoader xDocumentLoader)
        {
            this.xDocumentLoader = xDocumentLoader;
        }

        public async Task<IReadOnlyList<AppxPackageDependency>> ReadPackageDependenciesAsync(Stream manifest, CancellationToken cancellationToken)
        {
            var document = await xDocumentLoader.LoadAsync(manifest, cancellationToken).ConfigureAwait(false);
            var root = document.Root;
            if (root == null || root.Name.LocalName != "Package")
            {
                throw new InvalidDataException("The document is not an AppxManifest (root element Package expected).");
            }

            return root.Elements()
                .Where(x => x.Name.LocalName == "Dependencies")
                .SelectMany(x => x.Elements())
                .Where(x => x.Name.LocalName == "PackageDependency")
                .Select(x => new AppxPackageDependency(
                    (string)x.Attribute("Name"),
                    (string)x.Attribute("Publisher"),
                    Version.TryParse((string)x.Attribute("MinVersion"), out var minVersion) ? minVersion : new Version(0, 0, 0, 0)))
                .Where(x => !string.IsNullOrEmpty(x.Name))
                .ToList();
        }
    }
}
