/*
 * Turns Visibility into an inverted bool: Visible becomes false and any other value becomes true.
 * ConvertBack maps true to Collapsed and false to Visible.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using System;
namespace ObtaTia.ConverterClass
{
    /// <summary>
    /// 可视性转布尔值（负向）
    /// </summary>
    public class VisibilityToBoolReverseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Null maps to true here and to Visible in ConvertBack.
            if (value == null)
            {
                return true;
            }

            return (Visibility)value == Visibility.Visible ? false : true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            if (value == null)
            {
                return Visibility.Visible;
            }

            return (bool)value ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
