/*
 * Multi-binding OR: true when at least one bound value is a true bool; non-bool values are
 * skipped, and no bools at all gives false.
 */
using QuareFen.Wpf.Converters;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace QuareFen.AppCenter.Converters
{
    internal class MultiBooleanOrConverter : BaseMultiValueConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var isSuccessCollection = values.OfType<bool>().ToList();
            return isSuccessCollection.Any(b => b);
        }
    }
}
