/*
 * Shows the artist element only when the value holds visible text. Null, empty or whitespace-only
 * text collapses it, and anything else makes it visible. ConvertBack throws, so this converter
 * supports one-way binding only.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace ObtaTia.ConverterClass
{
    public class ArtistVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value == null)
            {
                return Visibility.Collapsed;
            }

            string artist = value as string;
            if (string.IsNullOrEmpty(artist.Trim()))
            {
                return Visibility.Collapsed;
            }

            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
