/*
 * Multi-binding AND: true only when every bound value is a bool and all of them are true.
 */
using QuareFen.Wpf.Converters;
using System;
using System.Linq;

namespace QuareFen.AppCenter.Converters
{
    internal class MultiBooleanConverter : BaseMultiValueConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var isSuccessCollection = values.OfType<bool>().ToList();


            // The count check makes any null or non-bool value give false, while an empty array
            // gives true.
            return isSuccessCollection.Count == values.Length
                            &&
                            isSuccessCollection.All(b => b);
        }
    }
}
