// Stand-in for the maker's WPF library QuareFen.Wpf.Imaging (not available here): loads an image resource of
// the application (pack URI), preferring the variant for the current display scale (<name>.scale-<percent>.<ext>).
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace QuareFen.Wpf.Imaging
{
    public static class DpiAwareImageTools
    {
        /// <summary>
        /// The image resource at the application-relative path <paramref name="key"/> with the extension,
        /// for the current scale when such a variant exists; null when there is none.
        /// </summary>
        public static object LoadImage(string key, string extension)
        {
            if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(extension))
            {
                return null;
            }

            var path = key.Replace('\\', '/').TrimStart('/');
            var ext = extension.TrimStart('.');
            var percent = (int)Math.Round(GetDpiScale() * 100);
            foreach (var candidate in new[] { $"{path}.scale-{percent}.{ext}", $"{path}.{ext}" }.Distinct())
            {
                var image = TryLoadResource(new Uri("pack://application:,,,/" + candidate, UriKind.Absolute));
                if (image != null)
                {
                    return image;
                }
            }

            return null;
        }

        private static double GetDpiScale()
        {
            var window = Application.Current?.MainWindow;
            return window != null ? VisualTreeHelper.GetDpi(window).DpiScaleX : 1.0;
        }

        private static BitmapImage TryLoadResource(Uri uri)
        {
            try
            {
                var resource = Application.GetResourceStream(uri);
                if (resource == null)
                {
                    return null;
                }

                using var stream = resource.Stream;
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch (IOException)
            {
                // No such resource.
                return null;
            }
        }
    }

    public class DpiAwareImageLoader
    {
        private static readonly string[] Extensions = { "png", "jpg", "jpeg", "bmp", "gif", "ico" };

        /// <summary>The application folder of the images, e.g. "Images".</summary>
        public string ImagesPath { get; set; }

        /// <summary>The image named <paramref name="key"/> in ImagesPath, of the first extension found; null when none.</summary>
        public object LoadImage(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }

            var path = string.IsNullOrEmpty(ImagesPath) ? key : ImagesPath.TrimEnd('/', '\\') + "/" + key;
            return Extensions.Select(x => DpiAwareImageTools.LoadImage(path, x)).FirstOrDefault(x => x != null);
        }
    }
}
