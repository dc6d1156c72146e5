using QuareFen.AppCenter.Installations;
using System.Collections.Generic;

namespace QuareFen.AppCenter.Analytics
{
    /// <summary>
    /// The installer's analytics events.
    /// </summary>
    public interface IAnalyticsService
    {
        void SendInstallerBootstrapperStartAnalytic();

        void SendInstallerBootstrapperSuccessAnalytic();

        void SendInstallerMainLaunchAnalytic();

        void SendAnotherInstanceRunningAnalytic();

        (IReadOnlyList<string> Programs, IReadOnlyList<string> OptionalModules) GetProductsAndOptionalModules(IEnumerable<InstallationSource> installationSources);

        void SendInstallerMainStartAnalytic(IReadOnlyList<InstallationSource> installationSources, IReadOnlyList<string> products, IReadOnlyList<string> optionalModules, bool isAutoLaunch);

        void SendInstallerMainSelectionCancelAnalytic();

        void SendInstallerMainCancelAnalytic(long executionTimeInMs, bool isAppExit);

        void SendInstallerMainSuccessAnalytic(IReadOnlyList<InstallationSource> installationSources, IReadOnlyList<string> products, IReadOnlyList<string> optionalModules, long executionTimeInMs);

        void SendInstallerMainErrorAnalytic(long executionTimeInMs, int errorCode, string errorMessage);

        void SendProductInstallSuccessAnalytic(InstallationSource installationSource, long executionTimeInMs, string appVersion);

        void SendModuleInstallSuccessAnalytic(InstallationSource installationSource, long executionTimeInMs, string appVersion);

        void SendInstallSuccessMobiOfficeAnalyticIfNeeded(InstallationSource installationSource);

        void SendInstallSuccessAnalyticIfNeeded(InstallationSource installationSource);

        /// <summary>
        /// An app launched after an install is an automatic launch unless told otherwise.
        /// </summary>
        void SendInstallerAppLaunchAnalytic(string productName, bool isAutoLaunch = true);

        /// <summary>
        /// beforePrompt tells whether this is sent before the default-app prompt, isDefault whether the product
        /// is then the default app of the extension.
        /// </summary>
        void SendInstallerDefaultExtensionAnalytic(UserFlow userFlow, bool beforePrompt, bool isDefault);
    }
}
