// Stand-in for the maker's WPF library QuareFen.Wpf.ResourceResolution (not available here): a library of
// images by key (a moniker); a derived library gives the bitmap of a moniker or a fallback image for the key.
using System.Windows;
using System.Windows.Media.Imaging;

namespace QuareFen.Wpf.ResourceResolution
{
    /// <summary>The key of an image in an image library.</summary>
    public readonly struct ImageMoniker
    {
        public ImageMoniker(string key)
        {
            Key = key;
        }

        public string Key { get; }

        public override string ToString() => Key;
    }

    public abstract class ImageLibrary
    {
        /// <summary>
        /// The image of the key: the library's bitmap of the moniker, else its fallback image for the key;
        /// null when it has neither.
        /// </summary>
        public object GetImage(string monikerKey, FrameworkElement frameworkElement = null)
        {
            if (string.IsNullOrEmpty(monikerKey))
            {
                return null;
            }

            return LoadBitmapImage(new ImageMoniker(monikerKey)) ?? LoadImageFallback(monikerKey, frameworkElement);
        }

        protected virtual BitmapSource LoadBitmapImage(ImageMoniker imageMoniker)
        {
            return null;
        }

        protected virtual object LoadImageFallback(string monikerKey, FrameworkElement frameworkElement)
        {
            return null;
        }
    }
}
