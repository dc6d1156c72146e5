/*
 * Decides once, at construction, which installation source names are installed automatically, and
 * answers membership queries against that fixed list. When the configuration is silent a fixed set
 * of seven names is used. Otherwise the choice comes from the install configuration data: its
 * single product, its optional modules and whether its partner matches one retail partner name.
 * Any other shape of data, such as zero or several products or an unlisted product, leaves the
 * list empty, so IsAutoInstall then returns false for every source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuareFen.AppCenter.Configuration;
using QuareFen.Data;

namespace QuareFen.AppCenter.Installations {
    internal class AutoInstallationsProvider : IAutoInstallationsProvider {
        /// <summary>
        /// Compared case-insensitively against the partner value of the install configuration data.
        /// </summary>
        private const string KeyRequiredRetailPartnerName = "KeyRequiredRetail";
        private readonly AppCenterConfiguration configuration;
        private readonly IInstallConfigurationDataProvider installConfigurationDataProvider;
        private readonly IReadOnlyList<string> autoInstallSourceNames;

        public AutoInstallationsProvider(
            IConfigurationProvider configurationProvider,
            IInstallConfigurationDataProvider installConfigurationDataProvider
        ) {
            this.configuration = configurationProvider.GetConfiguration();
            this.installConfigurationDataProvider = installConfigurationDataProvider;
            // Computed in the constructor, so later changes to configuration or install data are
            // not picked up by this instance.
            this.autoInstallSourceNames = this.GetAutoInstallSourceNames();
        }

        public bool IsAutoInstall(IInstallationSourceInfo installationSourceInfo) {
            // Exact, case-sensitive string match on the source's install configuration data name
            // against the list built at construction.
            return this.autoInstallSourceNames.Contains(installationSourceInfo.InstallationSource.InstallConfigurationDataName);
        }

        private List<string> GetAutoInstallSourceNames() {
            List<string> autoInstallSourceNames = new();

            if (this.configuration.IsSilent) {
                autoInstallSourceNames = new() {
                    "mobioffice",
                    "documents",
                    "sheets",
                    "slides",
                    "mail",
                    "mobipdf",
                    "mobidrive"
                };
            }
            else {
                InstallConfigurationData installConfigurationData = this.installConfigurationDataProvider.GetInstallConfigurationData();
                var products = installConfigurationData.Products.ToList();
                var optionalModules = installConfigurationData.OptionalModules.ToList();

                // Only a single-product configuration selects anything; the product name
                // comparisons below are case-sensitive.
                if (products.Count == 1) {
                    // A null partner counts as not matching.
                    bool isRequiredKeyPartner =
                        installConfigurationData.Partner?.Equals(KeyRequiredRetailPartnerName, StringComparison.OrdinalIgnoreCase) ?? false;

                    if (products[0] == "mobioffice") {
                        // Exactly one optional module narrows the list to the main product plus
                        // that module, for example optional modules ["sheets"] give ["mobioffice",
                        // "sheets"]; zero or two or more modules fall through to the partner-based
                        // lists.
                        if (optionalModules.Count == 1) {
                            autoInstallSourceNames = new() {
                                "mobioffice",
                                optionalModules[0]
                            };
                        }
                        else {
                            if (!isRequiredKeyPartner) {
                                autoInstallSourceNames = new() {
                                    "mobioffice",
                                    "documents",
                                    "sheets",
                                    "slides",
                                    "mail",
                                    "mobipdf",
                                    "mobidrive"
                                };
                            }
                            else {
                                autoInstallSourceNames = new() {
                                    "mobioffice",
                                    "documents",
                                    "sheets",
                                    "slides",
                                    "mail"
                                };
                            }
                        }
                    }
                    else if (products[0] == "mobipdf") {
                        // With the retail partner only this single product is auto-installed;
                        // otherwise the full set of seven is, with this product listed first.
                        if (!isRequiredKeyPartner) {
                            autoInstallSourceNames = new() {
                                "mobipdf",
                                "mobidrive",
                                "mobioffice",
                                "documents",
                                "sheets",
                                "slides",
                                "mail"
                            };
                        }
                        else {
                            autoInstallSourceNames = new() {
                                "mobipdf"
                            };
                        }
                    }
                    else if (products[0] == "mobidrive") {
                        autoInstallSourceNames = new() {
                            "mobidrive"
                        };
                    }
                }
            }

            return autoInstallSourceNames;
        }
    }
}
