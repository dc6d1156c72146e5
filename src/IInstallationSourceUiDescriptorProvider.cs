using QuareFen.AppCenter.Installations;

namespace QuareFen.AppCenter;

/// <summary>
/// The logo and description of a product, by its installation source or by its name; null when
/// there is none.
/// </summary>
public interface IInstallationSourceUiDescriptorProvider
{
    InstallationSourceUiDescriptor? GetUiDescriptor(InstallationSource installationSource);

    InstallationSourceUiDescriptor? GetUiDescriptor(string productName);
}
