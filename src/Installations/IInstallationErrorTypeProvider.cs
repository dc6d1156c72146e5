using System.Collections.Generic;

namespace QuareFen.AppCenter.Installations
{
    /// <summary>
    /// Classifies the failed results of an installation for the error screen.
    /// </summary>
    internal interface IInstallationErrorTypeProvider
    {
        IReadOnlyList<InstallationErrorType> GetErrorTypes(IReadOnlyList<InstallationResult> installationResults);
    }
}
