/*
 * Record of a product's logo file name and extra source description.
 */
namespace QuareFen.AppCenter;

public record InstallationSourceUiDescriptor(string LogoFileName, string AdditionalSourceDescription);
