/*
 * Binds an enum property to a boolean such as IsChecked. Convert compares the value and the
 * parameter as ints, and ConvertBack returns the parameter only when the control reaches the
 * matching state.
 */
using QuareFen.Wpf.Converters;
using System;
using System.Globalization;

namespace QuareFen.AppCenter.Converters
{
    public class EnumToBooleanConverter : BaseValueConverter
    {
        public bool Inverse { get; set; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return false;

            // Both sides must convert to int, for example a boxed enum or a numeric string. Value
            // 2 with parameter 2 gives true, or false when Inverse is set.
            int enumVal = (int)System.Convert.ChangeType(value, typeof(int));
            int targetVal = (int)System.Convert.ChangeType(parameter, typeof(int));

            if (Inverse)
                return !enumVal.Equals(targetVal);

            return enumVal.Equals(targetVal);
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (Inverse)
            {
                if (value.Equals(false))
                    return parameter;
            }
            else
            {
                if (value.Equals(true))
                    return parameter;
            }

            // Any other state does not overwrite the source.
            return System.Windows.Data.Binding.DoNothing;
        }
    }
}
