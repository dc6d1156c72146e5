/*
 * Turns a set of analytic stream flags into the configuration nicknames for those streams, read
 * from the install configuration data. Each flag that is set adds its primary and secondary
 * nickname, null or empty ones are skipped, and duplicates are removed before the array is
 * returned.
 */
using QuareFen.AppCenter.Configuration;
using QuareFen.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuareFen.AppCenter.Analytics
{
    internal class AnalyticStreamToNicknamesConverter
    {
        private readonly IInstallConfigurationDataProvider installConfigurationDataProvider;

        public AnalyticStreamToNicknamesConverter(IInstallConfigurationDataProvider installConfigurationDataProvider)
        {
            this.installConfigurationDataProvider = installConfigurationDataProvider;
        }

        /// <summary>
        /// Each flag is tested on its own, so a combined value such as QuareFen | MobiPdf can add
        /// up to four nicknames. A value with no known flags set returns an empty array.
        /// </summary>
        public string[] Convert(AppCenterEvents.AnalyticStreams analyticStreams)
        {
            var nicknames = new List<string>();

            // Read once per call and shared by every flag check below.
            InstallConfigurationData installConfigurationData = installConfigurationDataProvider.GetInstallConfigurationData();

            if (analyticStreams.HasFlag(AppCenterEvents.AnalyticStreams.QuareFen))
            {
                AddGAConfigName(installConfigurationData.GA4QuareFenPrimary, installConfigurationData.GA4QuareFenSecondary);
            }
            if (analyticStreams.HasFlag(AppCenterEvents.AnalyticStreams.MobiOffice))
            {
                AddGAConfigName(installConfigurationData.GA4MobiOfficePrimary, installConfigurationData.GA4MobiOfficeSecondary);
            }
            if (analyticStreams.HasFlag(AppCenterEvents.AnalyticStreams.MobiPdf))
            {
                AddGAConfigName(installConfigurationData.GA4MobiPdfPrimary, installConfigurationData.GA4MobiPdfSecondary);
            }
            if (analyticStreams.HasFlag(AppCenterEvents.AnalyticStreams.MobiDrive))
            {
                AddGAConfigName(installConfigurationData.GA4MobiDrivePrimary, installConfigurationData.GA4MobiDriveSecondary);
            }

            // Removes a nickname that is repeated across streams or between a primary and a
            // secondary. For example, one value configured for both QuareFen and MobiOffice is
            // returned once.
            return nicknames.Distinct().ToArray();

            // A local function that appends straight into the enclosing nicknames list.
            void AddGAConfigName(string primary, string secondary)
            {
                if (string.IsNullOrEmpty(primary) == false)
                {
                    nicknames.Add(primary);
                }
                if (string.IsNullOrEmpty(secondary) == false)
                {
                    nicknames.Add(secondary);
                }
            }
        }
    }
}
