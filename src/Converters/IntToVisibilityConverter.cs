/*
 * Shows an element only for a positive number. Any built-in numeric type above zero gives Visible,
 * while zero, negatives, null and other types give Collapsed, which also removes the element from
 * layout.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace QuareFen.AppCenter.Converters
{
    public class IntToVisibilityConverter : IValueConverter
    {
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Boxed numbers match only their exact type, so each numeric type has its own arm; a
            // boxed double 0.5 gives Visible.
            return value switch
            {
                int i when i > 0 => Visibility.Visible,
                long l when l > 0 => Visibility.Visible,
                float f when f > 0 => Visibility.Visible,
                double d when d > 0 => Visibility.Visible,
                decimal m when m > 0 => Visibility.Visible,
                short s when s > 0 => Visibility.Visible,
                byte b when b > 0 => Visibility.Visible,
                sbyte sb when sb > 0 => Visibility.Visible,
                uint ui when ui > 0 => Visibility.Visible,
                ulong ul when ul > 0 => Visibility.Visible,
                ushort us when us > 0 => Visibility.Visible,
                _ => Visibility.Collapsed
            };
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
