/*
 * Converts a boxed number to true when it is greater than zero, for any built-in numeric type;
 * zero, negatives, null and non-numeric values give false.
 */
using System;
using System.Windows.Data;

namespace QuareFen.AppCenter.Converters
{
    public class IntToBooleanConverter : IValueConverter
    {
        public virtual object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A boxed value matches only its exact type, so each numeric type needs its own arm,
            // e.g. a boxed long 5 fails the int pattern but matches the long arm.
            return value switch
            {
                int i when i > 0 => true,
                long l when l > 0 => true,
                float f when f > 0 => true,
                double d when d > 0 => true,
                decimal m when m > 0 => true,
                short s when s > 0 => true,
                byte b when b > 0 => true,
                sbyte sb when sb > 0 => true,
                uint ui when ui > 0 => true,
                ulong ul when ul > 0 => true,
                ushort us when us > 0 => true,
                _ => false
            };
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
