/*
 * Turns installer milestones into analytics events and hands each one to the analytics client.
 * Most methods read the current app configuration for its tracking id, and sometimes its launch
 * type, then pick or build an event and send it. Exceptions raised while building or sending are
 * logged rather than passed to the caller. Package ids and product names select the event type
 * through switches; an unrecognised value throws NotSupportedException, which the surrounding
 * catch logs. The two install-success events are guarded by flags and locks, so each is sent at
 * most once per service instance after a send succeeds.
 */
using QuareFen.AppCenter.Configuration;
using QuareFen.AppCenter.Installations;
using QuareFen.Configuration;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuareFen.AppCenter.Analytics
{
    internal class AnalyticsService : IAnalyticsService
    {
        #region Non-Public Members
        private readonly ILogger logger;
        private readonly IAnalyticsClient analyticsClient;
        private readonly IConfigurationProvider configurationProvider;
        private readonly IInstallConfigurationDataProvider installConfigurationDataProvider;
        /// <summary>
        /// Each flag is set only after a successful send, inside its own lock. It is checked once
        /// outside the lock as a fast skip and again inside the lock.
        /// </summary>
        private bool installSuccessMobiOfficeAnalyticSent = false;
        private bool installSuccessAnalyticSent = false;
        /// <summary>
        /// Separate lock objects let the two once-only events proceed without waiting on each
        /// other.
        /// </summary>
        private object installSuccessMobiOfficeAnalyticSyncRoot = new object();
        private object installSuccessAnalyticSyncRoot = new object();
        #endregion

        #region Public Constructors

        public AnalyticsService(
            ILogger logger,
            IAnalyticsClient analyticsClient,
            IConfigurationProvider configurationProvider,
            IInstallConfigurationDataProvider installConfigurationDataProvider)
        {
            this.logger = logger;
            this.analyticsClient = analyticsClient;
            this.configurationProvider = configurationProvider;
            this.installConfigurationDataProvider = installConfigurationDataProvider;
        }

        #endregion

        #region IAnalyticsService Members

        /// <summary>
        /// The start event carries the product and optional-module lists from the install
        /// configuration data, along with the configured launch type and tracking id.
        /// </summary>
        public void SendInstallerBootstrapperStartAnalytic()
        {
            try
            {
                AppCenterConfiguration configuration = configurationProvider.GetConfiguration();
                InstallConfigurationData installConfigurationData = installConfigurationDataProvider.GetInstallConfigurationData();

                AnalyticEvent analyticEvent = AppCenterEvents.InstallerBootstrapperStart.Create(installConfigurationData.Products, installConfigurationData.OptionalModules, configuration.LaunchType, configuration.TrackingId);
                analyticsClient.SendAnalytic(analyticEvent);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        }

        public void SendInstallerBootstrapperSuccessAnalytic()
        {
            try
            {
                AppCenterConfiguration configuration = configurationProvider.GetConfiguration();

                AnalyticEvent analyticEvent = AppCenterEvents.InstallerBootstrapperSuccess.Create(configuration.TrackingId);
                analyticsClient.SendAnalytic(analyticEvent);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        }

        public void SendInstallerMainLaunchAnalytic()
        {
            try
            {
                AppCenterConfiguration configuration = configurationProvider.GetConfiguration();
                InstallConfigurationData installConfigurationData = installConfigurationDataProvider.GetInstallConfigurationData();

                // The false argument marks a normal launch; SendAnotherInstanceRunningAnalytic
                // sends the same event type with true.
                AnalyticEvent analyticEvent = AppCenterEvents.InstallerMainLaunch.Create(false, installConfigurationData.Products, installConfigurationData.OptionalModules, configuration.LaunchType, configuration.TrackingId);
                analyticsClient.SendAnalytic(analyticEvent);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        }

        public void SendAnotherInstanceRunningAnalytic()
        {
            try
            {
                AppCenterConfiguration configuration = configurationProvider.GetConfiguration();
                InstallConfigurationData installConfigurationData = installConfigurationDataProvider.GetInstallConfigurationData();

                // The same event type as the main launch, with true to record that another
                // instance was found running.
                AnalyticEvent analyticEvent = AppCenterEvents.InstallerMainLaunch.Create(true, installConfigurationData.Products, installConfigurationData.OptionalModules, configuration.LaunchType, configuration.TrackingId);
                analyticsClient.SendAnalytic(analyticEvent);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        }

        /// <summary>
        /// Each source adds its own name to Programs, and the names of its children to
        /// OptionalModules. For example, source A with children B and C plus a childless source D
        /// gives Programs [A, D] and OptionalModules [B, C]. Duplicates are kept, and nothing is
        /// caught here, so a null sequence or null Children throws to the caller.
        /// </summary>
        public (IReadOnlyList<string> Programs, IReadOnlyList<string> OptionalModules) GetProductsAndOptionalModules(IEnumerable<InstallationSource> installationSources)
        {
            var programsList = new List<string>();
            var optionalModulesList = new List<string>();

            foreach (InstallationSource installationSource in installationSources)
            {
                if (installationSource.Children.Count > 0)
                {
                    optionalModulesList.AddRange(installationSource.Children.Select(x => x.InstallConfigurationDataName));
                }

                programsList.Add(installationSource.InstallConfigurationDataName);
            }

            return (programsList, optionalModulesList);
        }

        /// <summary>
        /// An empty source list sends nothing. The list is used only for that check; products and
        /// optionalModules go into the event as given.
        /// </summary>
        public void SendInstallerMainStartAnalytic(IReadOnlyList<InstallationSource> installationSources, IReadOnlyList<string> products, IReadOnlyList<string> optionalModules, bool isAutoLaunch)
        {
            if (installationSources.Count > 0)
            {
                try
                {
                    AppCenterConfiguration configuration = configurationProvider.GetConfiguration();
                    // An automatic launch reports the configured launch type, while a user-started
                    // one always reports UserInitiated whatever the configuration says.
                    AppCenterEvents.LaunchType launchType = isAutoLaunch ? configuration.LaunchType : AppCenterEvents.LaunchType.UserInitiated;

                    AnalyticEvent analyticEvent = AppCenterEvents.InstallerMainStart.Create(products, optionalModules, launchType, configuration.TrackingId);
                    analyticsClient.SendAnalytic(analyticEvent);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex);
                }
            }
        }

        public void SendInstallerMainSelectionCancelAnalytic()
        {
            try
            {
                AppCenterConfiguration configuration = configurationProvider.GetConfiguration();

                AnalyticEvent analyticEvent = AppCenterEvents.InstallerMainSelectionCancel.Create(configuration.TrackingId);
                analyticsClient.SendAnalytic(analyticEvent);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        }

        public void SendInstallerMainCancelAnalytic(long executionTimeInMs, bool isAppExit)
        {
            try
            {
                AppCenterConfiguration configuration = configurationProvider.GetConfiguration();

                // isAppExit true maps to EarlyExit and false maps to Unintentional.
                AppCenterEvents.CancelType cancelType = isAppExit ? AppCenterEvents.CancelType.EarlyExit : AppCenterEvents.CancelType.Unintentional;

                AnalyticEvent analyticEvent = AppCenterEvents.InstallerMainCancel.Create(executionTimeInMs, cancelType, configuration.TrackingId);
                analyticsClient.SendAnalytic(analyticEvent);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        }

        /// <summary>
        /// As with the start event, an empty source list suppresses the event, and the execution
        /// time is passed through unchanged.
        /// </summary>
        public void SendInstallerMainSuccessAnalytic(IReadOnlyList<InstallationSource> installationSources, IReadOnlyList<string> products, IReadOnlyList<string> optionalModules, long executionTimeInMs)
        {
            if (installationSources.Count > 0)
            {
                try
                {
                    AppCenterConfiguration configuration = configurationProvider.GetConfiguration();

                    AnalyticEvent analyticEvent = AppCenterEvents.InstallerMainSuccess.Create(executionTimeInMs, products, optionalModules, configuration.TrackingId);
                    analyticsClient.SendAnalytic(analyticEvent);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex);
                }
            }
        }

        public void SendInstallerMainErrorAnalytic(long executionTimeInMs, int errorCode, string errorMessage)
        {
            try
            {
                AppCenterConfiguration configuration = configurationProvider.GetConfiguration();

                AnalyticEvent analyticEvent = AppCenterEvents.InstallerMainError.Create(executionTimeInMs, errorCode, errorMessage, configuration.TrackingId);
                analyticsClient.SendAnalytic(analyticEvent);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        }

        /// <summary>
        /// A null source is ignored. The package id picks one of three multi-stream events, and the
        /// client sends each one to every configuration for that event's streams. Any other id
        /// throws inside the try and is only logged, so nothing is sent.
        /// </summary>
        public void SendProductInstallSuccessAnalytic(InstallationSource installationSource, long executionTimeInMs, string appVersion)
        {
            if (installationSource != null)
            {
                try
                {
                    AppCenterConfiguration configuration = configurationProvider.GetConfiguration();

                    AppCenterEvents.MultiStreamAnalyticEvent analyticEvent;
                    switch (installationSource.PackageInfo.Id)
                    {
                        case "QuareFen.MobiOffice":
                            analyticEvent = AppCenterEvents.InstallSuccessMobiOfficeMain.Create(executionTimeInMs, configuration.TrackingId, appVersion);
                            break;
                        case "QuareFen.MobiPdf":
                            analyticEvent = AppCenterEvents.InstallSuccessMobiPdf.Create(executionTimeInMs, configuration.TrackingId, appVersion);
                            break;
                        case "QuareFen.MobiDriveSync":
                            analyticEvent = AppCenterEvents.InstallSuccessMobiDrive.Create(executionTimeInMs, configuration.TrackingId, appVersion);
                            break;
                        default:
                            throw new NotSupportedException($"InstallationSource PackageName '{installationSource.InstallConfigurationDataName}' is not yet supported.");
                    }

                    analyticsClient.SendAnalytic(analyticEvent);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex);
                }
            }
        }

        /// <summary>
        /// Maps MobiOffice sub-module package ids, plus the MobiPdf product id, to their own
        /// events. An id outside these five throws and is logged.
        /// </summary>
        public void SendModuleInstallSuccessAnalytic(InstallationSource installationSource, long executionTimeInMs, string appVersion)
        {
            if (installationSource != null)
            {
                AppCenterConfiguration configuration = configurationProvider.GetConfiguration();

                try
                {
                    AppCenterEvents.MultiStreamAnalyticEvent analyticEvent;
                    switch (installationSource.PackageInfo.Id)
                    {
                        case "QuareFen.MobiOffice.MobiDocs":
                            analyticEvent = AppCenterEvents.InstallSuccessMobiDocs.Create(executionTimeInMs, configuration.TrackingId, appVersion);
                            break;
                        case "QuareFen.MobiOffice.MobiSheets":
                            analyticEvent = AppCenterEvents.InstallSuccessMobiSheets.Create(executionTimeInMs, configuration.TrackingId, appVersion);
                            break;
                        case "QuareFen.MobiOffice.MobiSlides":
                            analyticEvent = AppCenterEvents.InstallSuccessMobiSlides.Create(executionTimeInMs, configuration.TrackingId, appVersion);
                            break;
                        case "QuareFen.MobiOffice.MobiMail":
                            analyticEvent = AppCenterEvents.InstallSuccessMobiMail.Create(executionTimeInMs, configuration.TrackingId, appVersion);
                            break;
                        // "QuareFen.MobiPdf" is also mapped in SendProductInstallSuccessAnalytic,
                        // so the same package gives the same event through either path.
                        case "QuareFen.MobiPdf":
                            analyticEvent = AppCenterEvents.InstallSuccessMobiPdf.Create(executionTimeInMs, configuration.TrackingId, appVersion);
                            break;
                        default:
                            throw new NotSupportedException($"InstallationSource PackageName '{installationSource.InstallConfigurationDataName}' is not yet supported.");
                    }

                    analyticsClient.SendAnalytic(analyticEvent);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex);
                }
            }
        }

        /// <summary>
        /// Compares the package id with the MobiOffice product id only; the result does not depend
        /// on any installation state.
        /// </summary>
        private bool IsMobiOfficeInstallComplete(InstallationSource installationSource)
        {
            return installationSource.PackageInfo.Id == "QuareFen.MobiOffice";
        }

        /// <summary>
        /// True exactly for the three ids that GetProductType maps, so GetProductType is reached
        /// only with an id it accepts.
        /// </summary>
        private bool IsProductInstallComplete(InstallationSource installationSource)
        {
            return IsMobiOfficeInstallComplete(installationSource) ||
                   installationSource.PackageInfo.Id == "QuareFen.MobiPdf" ||
                   installationSource.PackageInfo.Id == "QuareFen.MobiDriveSync";
        }

        /// <summary>
        /// The unlocked check skips the lock once the event has been sent. The check inside the
        /// lock stops two threads that both passed the first check from sending twice. Because the
        /// flag is set after SendAnalytic returns, a send that throws leaves it false and a later
        /// call tries again.
        /// </summary>
        public void SendInstallSuccessMobiOfficeAnalyticIfNeeded(InstallationSource installationSource)
        {
            if (installationSource != null &&
                IsMobiOfficeInstallComplete(installationSource) &&
                installSuccessMobiOfficeAnalyticSent == false)
            {
                try
                {
                    lock (installSuccessMobiOfficeAnalyticSyncRoot)
                    {
                        if (installSuccessMobiOfficeAnalyticSent == false)
                        {
                            AppCenterConfiguration configuration = configurationProvider.GetConfiguration();

                            AppCenterEvents.MultiStreamAnalyticEvent analyticEvent = AppCenterEvents.InstallSuccessMobiOffice.Create(configuration.TrackingId);
                            analyticsClient.SendAnalytic(analyticEvent);

                            installSuccessMobiOfficeAnalyticSent = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.LogError(ex);
                }
            }
        }

        /// <summary>
        /// Throws NotSupportedException for any other id; the caller in this class checks
        /// IsProductInstallComplete first.
        /// </summary>
        private AppCenterEvents.InstallSuccess.ProductType GetProductType(InstallationSource installationSource)
        {
            AppCenterEvents.InstallSuccess.ProductType productType;

            if (installationSource.PackageInfo.Id == "QuareFen.MobiOffice")
            {
                productType = AppCenterEvents.InstallSuccess.ProductType.MobiOffice;
            }
            else if (installationSource.PackageInfo.Id == "QuareFen.MobiPdf")
            {
                productType = AppCenterEvents.InstallSuccess.ProductType.MobiPdf;
            }
            else if (installationSource.PackageInfo.Id == "QuareFen.MobiDriveSync")
            {
                productType = AppCenterEvents.InstallSuccess.ProductType.MobiDrive;
            }
            else
            {
                throw new NotSupportedException($"InstallationSource PackageName '{installationSource.PackageInfo.Id}' is not yet supported.");
            }

            return productType;
        }

        /// <summary>
        /// One flag is shared by all three products, so only the first supported product to
        /// complete produces an InstallSuccess event. For example, if MobiPdf completes and then
        /// MobiOffice does, one event is sent with ProductType MobiPdf and the second call sends
        /// nothing.
        /// </summary>
        public void SendInstallSuccessAnalyticIfNeeded(InstallationSource installationSource)
        {
            if (installationSource != null &&
                IsProductInstallComplete(installationSource) &&
                installSuccessAnalyticSent == false)
            {
                try
                {
                    lock (installSuccessAnalyticSyncRoot)
                    {
                        if (installSuccessAnalyticSent == false)
                        {
                            AppCenterConfiguration configuration = configurationProvider.GetConfiguration();

                            AppCenterEvents.InstallSuccess.ProductType productType = GetProductType(installationSource);

                            AppCenterEvents.MultiStreamAnalyticEvent analyticEvent = AppCenterEvents.InstallSuccess.Create(configuration.TrackingId, productType);
                            analyticsClient.SendAnalytic(analyticEvent);

                            installSuccessAnalyticSent = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.LogError(ex);
                }
            }
        }

        /// <summary>
        /// A null or empty product name sends nothing. The switch is case-sensitive, so the name
        /// must match the spellings below exactly, such as "MobiPDF". Any other name throws and is
        /// logged.
        /// </summary>
        public void SendInstallerAppLaunchAnalytic(string productName, bool isAutoLaunch)
        {
            if (string.IsNullOrEmpty(productName) == false)
            {
                try
                {
                    AppCenterConfiguration configuration = configurationProvider.GetConfiguration();

                    // isAutoLaunch maps to AutoLaunch; otherwise the launch is reported as
                    // UserInitiated.
                    AppCenterEvents.AppLaunchType launchType = isAutoLaunch ? AppCenterEvents.AppLaunchType.AutoLaunch : AppCenterEvents.AppLaunchType.UserInitiated;

                    AnalyticEvent analyticEvent;
                    switch (productName)
                    {
                        case "MobiDocs":
                            analyticEvent = AppCenterEvents.InstallerAppLaunchMobiDocs.Create(launchType, configuration.TrackingId);
                            break;
                        case "MobiSheets":
                            analyticEvent = AppCenterEvents.InstallerAppLaunchMobiSheets.Create(launchType, configuration.TrackingId);
                            break;
                        case "MobiSlides":
                            analyticEvent = AppCenterEvents.InstallerAppLaunchMobiSlides.Create(launchType, configuration.TrackingId);
                            break;
                        case "MobiMail":
                            analyticEvent = AppCenterEvents.InstallerAppLaunchMobiMail.Create(launchType, configuration.TrackingId);
                            break;
                        case "MobiPDF":
                            analyticEvent = AppCenterEvents.InstallerAppLaunchMobiPdf.Create(launchType, configuration.TrackingId);
                            break;
                        case "MobiDrive":
                            analyticEvent = AppCenterEvents.InstallerAppLaunchMobiDrive.Create(launchType, configuration.TrackingId);
                            break;
                        default:
                            throw new NotSupportedException($"ProductName '{productName}' is not yet supported.");
                    }

                    analyticsClient.SendAnalytic(analyticEvent);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex);
                }
            }
        }

        /// <summary>
        /// Only the MobiOffice and MobiPDF flows map to a product type. Any other flow throws
        /// inside the try and is logged, so no event is sent.
        /// </summary>
        public void SendInstallerDefaultExtensionAnalytic(UserFlow userFlow, bool beforePrompt, bool isDefault)
        {
            try
            {
                AppCenterConfiguration configuration = configurationProvider.GetConfiguration();

                // The event carries a lowercase product string; for example, UserFlow.MobiPDF
                // gives "mobipdf".
                string productType = userFlow switch
                {
                    UserFlow.MobiOffice => "mobioffice",
                    UserFlow.MobiPDF => "mobipdf",
                    _ => throw new NotSupportedException($"UserFlow '{userFlow}' is not yet supported.")
                };
                AnalyticEvent analyticEvent = AppCenterEvents.InstallerDefaultExtension.Create(productType, beforePrompt, isDefault, configuration.TrackingId);
                analyticsClient.SendAnalytic(analyticEvent);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        }
        #endregion
    }
}
