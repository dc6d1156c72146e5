namespace QuareFen.AppCenter;

/// <summary>
/// The product flow of the installer, taken from the product it was downloaded for.
/// </summary>
public enum UserFlow
{
    MobiOffice,
    MobiPDF,
    MobiDrive
}
