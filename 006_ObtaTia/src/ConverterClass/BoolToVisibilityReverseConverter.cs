/*
 * Inverts a bool into Visibility: true collapses the element and false shows it, and ConvertBack
 * undoes the mapping.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace ObtaTia.ConverterClass
{
    public class BoolToVisibilityReverseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Null gives Visible here, while ConvertBack maps null to true even though Visible
            // maps back to false.
            if (value == null)
            {
                return Visibility.Visible;
            }

            return (bool)value ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            if (value == null)
            {
                return true;
            }

            return (Visibility)value == Visibility.Visible ? false : true;
        }
    }
}
