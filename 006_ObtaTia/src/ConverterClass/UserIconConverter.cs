/*
 * Converts an integer icon index into the path returned by UserIcons. The reverse direction
 * recovers the index from a path string.
 */
using Shared.BaseClass;
using System;
using Windows.UI.Xaml.Data;

namespace ObtaTia.ConverterClass
{
    public class UserIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            return ObtaTia.DataSources.UserIcons.GetUserIconPath(System.Convert.ToInt32(value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            String icon = value as String;
            // This reads only the single character just before the first ".", so "icon3.png" gives
            // 3.
            return System.Convert.ToInt32(icon.Substring(icon.IndexOf(".") - 1, 1));
        }

    }
}
