/*
 * Resolves images for the app's image library from loose files. The fallback first asks
 * DpiAwareImageTools for a PNG by moniker key, then asks a DPI-aware loader that looks under the
 * Images path.
 */
using QuareFen.Wpf;
using QuareFen.Wpf.Imaging;
using QuareFen.Wpf.ResourceResolution;
using System.Windows;
using System.Windows.Media.Imaging;

namespace QuareFen.AppCenter
{
    class AppCenterImageLibrary : ImageLibrary
    {
        private DpiAwareImageLoader dpiAwareImageLoader = new DpiAwareImageLoader()
        {
            ImagesPath = "Images"
        };

        protected override BitmapSource LoadBitmapImage(ImageMoniker imageMoniker)
        {
            return null;
        }

        protected override object LoadImageFallback(string monikerKey, FrameworkElement frameworkElement)
        {
            object image = DpiAwareImageTools.LoadImage(monikerKey, "png");
            // A null result from both loaders is passed back unchanged.
            if (image == null)
            {
                image = dpiAwareImageLoader.LoadImage(monikerKey);
            }

            return image;
        }
    }
}
