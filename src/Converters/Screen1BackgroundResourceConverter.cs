/*
 * Picks the first-screen background image for the user flow from images packed into the
 * application. Each of the three supported flows has its own image, and any other flow throws
 * NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace QuareFen.AppCenter.Converters
{
    public class Screen1BackgroundResourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            UserFlow userFlow = (UserFlow)value;

            return userFlow switch
            {
                UserFlow.MobiOffice => GetImage("pack://application:,,,/Images/MobiOffice_Polygons.jpg"),
                UserFlow.MobiPDF => GetImage("pack://application:,,,/Images/MobiPDF_Polygons.jpg"),
                UserFlow.MobiDrive => GetImage("pack://application:,,,/Images/MobiDrive_Polygons.jpg"),
                _ => throw new NotSupportedException($"UserFlow '{userFlow}' is not supported.")
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// OnLoad reads the whole image during EndInit, and Freeze makes the bitmap immutable so it
        /// can be shared across threads; a new bitmap is built on every conversion.
        /// </summary>
        private BitmapImage GetImage(string imageUri)
        {
            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.UriSource = new Uri(imageUri);
            bitmapImage.EndInit();
            bitmapImage.Freeze();
            return bitmapImage;
        }
    }
}
