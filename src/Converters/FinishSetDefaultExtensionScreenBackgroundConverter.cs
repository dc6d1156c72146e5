/*
 * Picks the finish-screen background for the current user flow. Only the MobiPDF flow maps to a
 * bitmap; any other flow returns Binding.DoNothing, so the target keeps its current value.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;
namespace QuareFen.AppCenter.Converters
{
    public class FinishSetDefaultExtensionScreenBackgroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed UserFlow, because this direct cast throws for anything
            // else.
            var userFlow = (UserFlow)value;

            return userFlow switch
            {
                UserFlow.MobiPDF => GetImage("pack://application:,,,/Images/MobiPDF_FinishScreen.png"),
                _ => Binding.DoNothing,
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private BitmapImage GetImage(string imageUri)
        {
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            // OnLoad reads the whole image during EndInit. Freeze then makes the bitmap read-only
            // so it can be shared, and each call builds a new bitmap.
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.UriSource = new Uri(imageUri);
            bitmap.EndInit();
            bitmap.Freeze();

            return bitmap;
        }
    }
}
