using QuareFen.AppCenter.Configuration;

namespace QuareFen.AppCenter;

/// <summary>
/// Takes the user flow from the first product of the install configuration data, the product the
/// installer was downloaded for.
/// </summary>
internal class UserFlowProvider : IUserFlowProvider
{
    private readonly IInstallConfigurationDataProvider installConfigurationDataProvider;

    public UserFlowProvider(IInstallConfigurationDataProvider installConfigurationDataProvider)
    {
        this.installConfigurationDataProvider = installConfigurationDataProvider;
    }

    /// <summary>
    /// Products map as in ImageUrisProvider, case-sensitively. An empty product list gives the
    /// MobiOffice flow, the product listed first among the sources; an unrecognised first product
    /// throws.
    /// </summary>
    public UserFlow GetUserFlow()
    {
        var installConfigurationData = installConfigurationDataProvider.GetInstallConfigurationData();
        var firstProduct = installConfigurationData.Products?.FirstOrDefault();

        return firstProduct switch
        {
            null => UserFlow.MobiOffice,
            "mobioffice" => UserFlow.MobiOffice,
            "mobipdf" => UserFlow.MobiPDF,
            "mobidrive" => UserFlow.MobiDrive,
            _ => throw new NotSupportedException($"Product '{firstProduct}' is not supported."),
        };
    }
}
