using System;
using System.Collections.Generic;

namespace QuareFen.AppCenter.Installations
{
    /// <summary>
    /// Maps a product name to the URI protocols that open it: the source names of
    /// InstallationSourcesProvider and the product names of the tiles. Names match exactly.
    /// </summary>
    internal class ProtocolNamesProvider : IProtocolNamesProvider
    {
        private static readonly IReadOnlyDictionary<string, IReadOnlyList<string>> protocolNamesByName =
            new Dictionary<string, IReadOnlyList<string>>(StringComparer.Ordinal)
            {
                // MobiOffice opens through its first module; the others follow in tile order.
                ["MobiOffice"] = ["mobidocs-protocol", "mobisheets-protocol", "mobislides-protocol", "mobimail-protocol"],
                ["MobiDocs"] = ["mobidocs-protocol"],
                ["MobiSheets"] = ["mobisheets-protocol"],
                ["MobiSlides"] = ["mobislides-protocol"],
                ["MobiMail"] = ["mobimail-protocol"],
                // The reader is the same PDF package under another display name.
                ["MobiPDF"] = ["mobipdf-protocol"],
                ["MobiPDF Reader"] = ["mobipdf-protocol"],
                ["MobiDrive"] = ["mobidrive-protocol"]
            };

        /// <summary>
        /// An unknown or null name gives an empty list, which callers treat as not launchable.
        /// </summary>
        public IReadOnlyList<string> GetProtocolNames(string name)
        {
            if (name != null && protocolNamesByName.TryGetValue(name, out IReadOnlyList<string> protocolNames))
            {
                return protocolNames;
            }

            return Array.Empty<string>();
        }
    }
}
