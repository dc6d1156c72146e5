/*
 * Shows an element only when a bound enum equals the converter parameter, comparing both as ints.
 * Otherwise the element is Hidden, or Collapsed when HiddenInsteadOfCollapsed is false. Inverse
 * swaps which case is visible.
 */
using QuareFen.Wpf.Converters;
using System;
using System.Globalization;
using System.Windows;

namespace QuareFen.AppCenter.Converters
{
    public class EnumToVisibilityConverter : BaseValueConverter
    {
        public EnumToVisibilityConverter() : base()
        {
            HiddenInsteadOfCollapsed = true;
            Inverse = false;
        }

        public bool HiddenInsteadOfCollapsed { get; set; }

        public bool Inverse { get; set; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var targetVisibility = HiddenInsteadOfCollapsed ? Visibility.Hidden : Visibility.Collapsed;

            // A missing value or parameter always gives the non-visible state, whatever Inverse
            // says.
            if (value == null || parameter == null)
                return targetVisibility;

            int enumVal = (int)System.Convert.ChangeType(value, typeof(int));
            int targetVal = (int)System.Convert.ChangeType(parameter, typeof(int));

            // XOR applies Inverse. Value 1 and parameter 1 give true ^ false, which is Visible.
            // With Inverse set, true ^ true is false, so the element is hidden.
            return enumVal.Equals(targetVal) ^ Inverse ? Visibility.Visible : targetVisibility;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || parameter == null)
                return System.Windows.Data.Binding.DoNothing;

            int targetVal = (int)System.Convert.ChangeType(parameter, typeof(int));

            // Returns the parameter as an int, not an enum, and only for the visible case after
            // Inverse. Any other case leaves the source unchanged.
            return value.Equals(Visibility.Visible) ^ Inverse ? targetVal : System.Windows.Data.Binding.DoNothing;
        }
    }
}
