using System;
namespace QuareFen.AppCenter.Installations {

    /// <summary>
    /// Provides result information about the installation process.
    /// </summary>
    /// <param name="InstallationSource">The source attempted to be installed.</param>
    /// <param name="InstallationOperation">The type of installation performed.</param>
    /// <param name="Result">The summary for the installation result.</param>
    /// <param name="Error">Any exception which might be thrown.</param>
    public record InstallationResult(
        InstallationSourceSnapshot InstallationSource,
        InstallationOperation InstallationOperation,
        InstallationResultStatus Result,
        Exception Error
    );
}
