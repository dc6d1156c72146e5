// Stand-in for the maker's update service client QuareFen.PackageUpdater.Service (not available here):
// fetches an App Installer manifest (http(s) with the given User-Agent, or a file URI) and parses it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace QuareFen.PackageUpdater.Service
{
    public interface IAppInstallerDownloader
    {
        Task<AppInstaller> DownloadAsync(Uri uri);
    }

    public class AppInstallerDownloader : IAppInstallerDownloader
    {
        private const string AppInstallerNamespacePrefix = "http://schemas.microsoft.com/appx/appinstaller/";

        private readonly HttpClient httpClient;

        public AppInstallerDownloader(string userAgent)
        {
            httpClient = new HttpClient();
            if (!string.IsNullOrEmpty(userAgent))
            {
                httpClient.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", userAgent);
            }
        }

        public async Task<AppInstaller> DownloadAsync(Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }

            string text;
            if (uri.IsFile)
            {
                using var reader = new StreamReader(uri.LocalPath);
                text = await reader.ReadToEndAsync().ConfigureAwait(false);
            }
            else if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
            {
                using var response = await httpClient.GetAsync(uri).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();
                text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
            else
            {
                throw new NotSupportedException($"The scheme of the App Installer URI '{uri}' is not supported.");
            }

            return Parse(XDocument.Parse(text), uri);
        }

        /// <summary>
        /// Reads the App Installer XML. Package URIs are taken as written; a relative one is resolved
        /// against the manifest's own address.
        /// </summary>
        internal static AppInstaller Parse(XDocument document, Uri manifestUri)
        {
            var root = document.Root;
            if (root == null || root.Name.LocalName != "AppInstaller" || !root.Name.NamespaceName.StartsWith(AppInstallerNamespacePrefix, StringComparison.Ordinal))
            {
                throw new InvalidDataException($"'{manifestUri}' is not an App Installer manifest.");
            }

            XNamespace ns = root.Name.Namespace;
            var version = ParseVersion((string)root.Attribute("Version"));
            if (version == null)
            {
                throw new InvalidDataException($"The App Installer manifest '{manifestUri}' has no valid Version.");
            }

            var mainBundle = root.Element(ns + "MainBundle");
            var mainPackage = root.Element(ns + "MainPackage");
            if (mainBundle == null && mainPackage == null)
            {
                throw new InvalidDataException($"The App Installer manifest '{manifestUri}' has neither MainBundle nor MainPackage.");
            }

            return new AppInstaller(
                version,
                mainBundle == null ? null : ParsePackage(mainBundle, manifestUri, isBundle: true),
                mainPackage == null ? null : ParsePackage(mainPackage, manifestUri, isBundle: false),
                ParsePackages(root.Element(ns + "OptionalPackages"), manifestUri),
                ParsePackages(root.Element(ns + "Dependencies"), manifestUri));
        }

        private static IReadOnlyList<AppInstallerPackage> ParsePackages(XElement parent, Uri manifestUri)
        {
            if (parent == null)
            {
                return Array.Empty<AppInstallerPackage>();
            }

            return parent.Elements()
                .Where(x => x.Name.LocalName == "Package" || x.Name.LocalName == "Bundle")
                .Select(x => ParsePackage(x, manifestUri, x.Name.LocalName == "Bundle"))
                .ToList();
        }

        private static AppInstallerPackage ParsePackage(XElement element, Uri manifestUri, bool isBundle)
        {
            var uriText = (string)element.Attribute("Uri");
            var uri = string.IsNullOrEmpty(uriText) ? null : new Uri(manifestUri, uriText);
            return new AppInstallerPackage(
                (string)element.Attribute("Name"),
                (string)element.Attribute("Publisher"),
                ParseVersion((string)element.Attribute("Version")),
                uri,
                isBundle);
        }

        private static Version ParseVersion(string text)
        {
            return Version.TryParse(text, out var version) ? version : null;
        }
    }
}
