using QuareFen.AppCenter.ViewModels;

namespace QuareFen.AppCenter;

/// <summary>
/// Represents the binding context for an installation source.
/// </summary>
public class InstallationSourceBindingContext
{
    /// <summary>
    /// Gets or sets the view model associated with the installation source.
    /// </summary>
    public InstallationSourceViewModelBase ViewModel { get; set; }

    /// <summary>
    /// Gets or sets the product name associated with the installation source.
    /// </summary>
    public string ProductName { get; set; }
}
