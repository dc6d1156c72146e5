/*
 * Picks the first-screen logo resource for the user flow from the application resources by a
 * flow-specific key; any flow other than the three listed throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace QuareFen.AppCenter.Converters
{
    public class Screen1LogosResourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a UserFlow fails this cast before the switch is reached.
            UserFlow userFlow = (UserFlow)value;

            return userFlow switch
            {
                UserFlow.MobiOffice => Application.Current.Resources["MobiOffice_Screen_1_Logos"],
                UserFlow.MobiPDF => Application.Current.Resources["MobiPDF_Screen_1_Logos"],
                UserFlow.MobiDrive => Application.Current.Resources["MobiDrive_Screen_1_Logos"],
                _ => throw new NotSupportedException($"UserFlow '{userFlow}' is not supported.")
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
