/*
 * Record of an installation error's name, text and help link.
 */
namespace QuareFen.AppCenter;

public record InstallationErrorInfo(string ErrorName, string ErrorText, string Hyperlink)
{
    public string NewHelpCenterRequestHyperlink => "https://support.vendor.example/hc/requests/new";
}
