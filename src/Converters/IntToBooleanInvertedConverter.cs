/*
 * Negates the base result: true whenever the value is not a positive number, including null.
 */
namespace QuareFen.AppCenter.Converters
{
    public class IntToBooleanInvertedConverter : IntToBooleanConverter
    {
        public override object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(bool)base.Convert(value, targetType, parameter, culture);
        }
    }
}
