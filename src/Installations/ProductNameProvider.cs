using System;
using System.Collections.Generic;

namespace QuareFen.AppCenter.Installations
{
    /// <summary>
    /// Maps a URI protocol back to the product name that the app-launch analytic accepts. The
    /// reverse of ProtocolNamesProvider.
    /// </summary>
    internal class ProductNameProvider : IProductNameProvider
    {
        /// <summary>
        /// URI schemes are case-insensitive, so protocol names are matched that way.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, string> productNamesByProtocolName =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["mobidocs-protocol"] = "MobiDocs",
                ["mobisheets-protocol"] = "MobiSheets",
                ["mobislides-protocol"] = "MobiSlides",
                ["mobimail-protocol"] = "MobiMail",
                ["mobipdf-protocol"] = "MobiPDF",
                ["mobidrive-protocol"] = "MobiDrive"
            };

        /// <summary>
        /// An unknown or null protocol gives null, for which no launch analytic is sent.
        /// </summary>
        public string GetByProtocolName(string protocolName)
        {
            if (protocolName != null && productNamesByProtocolName.TryGetValue(protocolName, out string productName))
            {
                return productName;
            }

            return null;
        }
    }
}
