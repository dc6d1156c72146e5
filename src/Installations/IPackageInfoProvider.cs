/*
 * Gives read-only access to one PackageInfo for each of four packages, MobiOffice, MobiPdf,
 * AppCenter and MobiDrive, each through its own get-only property.
 */
namespace QuareFen.AppCenter.Installations
{
    /// <summary>
    /// The package descriptions of the products.
    /// </summary>
    internal interface IPackageInfoProvider
    {
        PackageInfo MobiOfficePackage
        {
            get;
        }

        PackageInfo MobiPdfPackage
        {
            get;
        }

        PackageInfo AppCenterPackage
        {
            get;
        }

        PackageInfo MobiDrivePackage
        {
            get;
        }
    }
}
