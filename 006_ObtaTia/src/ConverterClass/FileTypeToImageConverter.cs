/*
 * Turns a file type into a relative image path for a XAML binding, using the unknown-file icon for
 * null or any type other than photo, music or video. A string value is first parsed into
 * FileTypeEnum by name. Conversion back is not supported.
 */
using Shared.BaseClass;
using System;
using Windows.UI.Xaml.Data;

namespace ObtaTia.ConverterClass
{
    public class FileTypeToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            //send filetype as relative URI !
            if (value == null)
            {
                return "/Images/UI_file_unknown.png";
            }
            if (value.GetType().Equals(typeof(String)))
            {
                // A string such as "Photo" is parsed by its exact enum name. Enum.Parse throws for
                // a name that FileTypeEnum does not define, so that case never reaches the
                // fallback icon.
                value = Enum.Parse(typeof(FileTypeEnum), value.ToString());
            }
            //get the relative URI based on file type
            if ((FileTypeEnum)value == FileTypeEnum.Photo)
            {
                return "/Images/UI_file_pic.png";
            }
            else if ((FileTypeEnum)value == FileTypeEnum.Music)
            {
                return "/Images/UI_file_music.png";
            }
            else if ((FileTypeEnum)value == FileTypeEnum.Video)
            {
                return "/Images/UI_file_video.png";
            }
            else
            {
                return "/Images/UI_file_unknown.png";
            }
        }

        /// <summary>
        /// Bindings that use this converter must be one-way, because this method always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotSupportedException();
        }
    }
}
