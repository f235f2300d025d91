/*
 * Maps a bool to Visibility and back: true gives Visible and false gives Collapsed, with Visible
 * mapping back to true.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace ObtaTia.ConverterClass
{
    /// <summary>
    /// 布尔值转可视性（正向）
    /// True = Visibility.Visible
    /// False= Visibility.Collapsed
    /// </summary>
    public class BoolToVisibilityObverseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Null counts as true in both directions, giving Visible here and true in ConvertBack.
            if (value == null)
            {
                return Visibility.Visible;
            }

            return (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            if (value == null)
            {
                return true;
            }

            // Any value other than Visible, such as Collapsed, maps back to false.
            return (Visibility)value == Visibility.Visible ? true : false;
        }
    }
}
