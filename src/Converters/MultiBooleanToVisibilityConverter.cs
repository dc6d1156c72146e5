/*
 * Multi-binding AND mapped to visibility: Visible only when every bound value is a bool and all
 * are true, otherwise Collapsed.
 */
using QuareFen.Wpf.Converters;
using System;
using System.Linq;
using System.Windows;

namespace QuareFen.AppCenter.Converters
{
    public class MultiBooleanToVisibilityConverter : BaseMultiValueConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var isVisibleCollection = values.OfType<bool>().ToList();


            // A single null or non-bool value collapses the element, while an empty values array
            // gives Visible.
            return isVisibleCollection.Count == values.Length
                            &&
                            isVisibleCollection.All(b => b)
                            ?
                            Visibility.Visible
                            :
                            Visibility.Collapsed;
        }
    }
}
