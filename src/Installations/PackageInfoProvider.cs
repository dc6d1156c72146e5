/*
 * Defines the fixed set of four packages the installer knows about, with every package sharing the
 * publisher identifier passed in by a derived class. The constructor is protected, so instances
 * come only from subclasses that choose the publisher. MobiOffice is declared as a bundle and the
 * others as plain packages. These types decide how the sources builder splits work and how the
 * installed check treats children. The fifth argument is each package's WinGet id, which the
 * WinGet fallback uses when the direct install errors.
 */
namespace QuareFen.AppCenter.Installations
{
    internal class PackageInfoProvider : IPackageInfoProvider
    {
        protected PackageInfoProvider(string publisherId)
        {
            // As a bundle, this package has its optional children kept with it and its
            // plain-package children installed as separate sources.
            MobiOfficePackage = new PackageInfo(id: "QuareFen.MobiOffice", 
                                                appName: "com.quarefen.windows.appx.mobioffice", 
                                                publisherId: publisherId,
                                                PackageType.Bundle,
                                                "QuareFen.MobiOffice");

            MobiPdfPackage = new PackageInfo(id: "QuareFen.MobiPdf", 
                                             appName: "com.quarefen.windows.appx.mobipdf", 
                                             publisherId: publisherId,  
                                             PackageType.Package,     
                                             "QuareFen.MobiPDF");

            MobiDrivePackage = new PackageInfo(id: "QuareFen.MobiDriveSync", 
                                               appName: "com.quarefen.windows.appx.mobidrive", 
                                               publisherId: publisherId,
                                               PackageType.Package,
                                               "QuareFen.MobiDrive");

            AppCenterPackage = new PackageInfo(id: "QuareFen.AppCenter",
                                               appName: "com.quarefen.windows.appx.appcenter",
                                               publisherId: publisherId,
                                               PackageType.Package,
                                               "QuareFen.AppCenter");
        }

        public PackageInfo MobiOfficePackage
        {
            get;
        }

        public PackageInfo MobiPdfPackage
        {
            get;
        }

        public PackageInfo AppCenterPackage
        {
            get;
        }

        public PackageInfo MobiDrivePackage
        {
            get;
        }
    }
}
