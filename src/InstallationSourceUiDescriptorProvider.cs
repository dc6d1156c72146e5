/*
 * Looks up the logo and extra description shown for an installation source by product name, from a
 * fixed table built once in the constructor.
 */
using QuareFen.AppCenter.Installations;
using QuareFen.AppCenter.Resources;

namespace QuareFen.AppCenter;

internal class InstallationSourceUiDescriptorProvider : IInstallationSourceUiDescriptorProvider
{
    private readonly Dictionary<string, InstallationSourceUiDescriptor> productNameToDescriptorMap;

    public InstallationSourceUiDescriptorProvider()
    {
        // Keys are exact, case-sensitive names under the default comparer. Only MobiOffice,
        // MobiPDF and MobiDrive carry a description, the rest get an empty string, and MobiPDF
        // Reader reuses the MobiPDF logo.
        productNameToDescriptorMap = new Dictionary<string, InstallationSourceUiDescriptor>
        {
            { "MobiOffice", new InstallationSourceUiDescriptor("OSLogo", AppResources.InstallationSourceDescription_MobiOffice)},
            { "MobiDocs", new InstallationSourceUiDescriptor("DocsLogo", string.Empty)},
            { "MobiSheets", new InstallationSourceUiDescriptor("SheetsLogo", string.Empty)},
            { "MobiSlides", new InstallationSourceUiDescriptor("SlidesLogo", string.Empty)},
            { "MobiMail", new InstallationSourceUiDescriptor("MailLogo", string.Empty) },
            { "MobiPDF", new InstallationSourceUiDescriptor("PdfExtraLogo", AppResources.InstallationSourceDescription_MobiPDF)},
            { "MobiPDF Reader", new InstallationSourceUiDescriptor("PdfExtraLogo", string.Empty)},
            { "MobiDrive", new InstallationSourceUiDescriptor("DriveLogo", AppResources.InstallationSourceDescription_MobiDrive)}
        };
    }

    /// <summary>
    /// Returns null when the source's name has no entry, since TryGetValue leaves the out value at
    /// its default; a null Name throws ArgumentNullException.
    /// </summary>
    public InstallationSourceUiDescriptor? GetUiDescriptor(InstallationSource installationSource)
    {
        productNameToDescriptorMap.TryGetValue(installationSource.Name, out var uiDescriptor);
        
        return uiDescriptor;
    }

    /// <summary>
    /// Same lookup by a bare product name, with the same null result for an unknown name.
    /// </summary>
    public InstallationSourceUiDescriptor? GetUiDescriptor(string productName)
    {
        productNameToDescriptorMap.TryGetValue(productName, out var uiDescriptor);
        
        return uiDescriptor;
    }
}
