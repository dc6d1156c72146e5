/*
 * Passes its fixed publisher identifier to the base constructor.
 */
namespace QuareFen.AppCenter.Installations
{
    internal class ProductionPackageInfoProvider : PackageInfoProvider
    {
        public ProductionPackageInfoProvider() : base("PRODUCTION_PUBLISHER_ID")
        {
            
        }
    }
}
