/*
 * Shows a transfer item's progress bar only while the item is active. Downloading, Uploading,
 * Waiting and TransLimit give Visible; every other state, and null, give Collapsed. ConvertBack
 * throws, so binding is one-way.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using Shared.BaseClass;

namespace ObtaTia.ConverterClass
{
    public class CurrentPercentToProgressbarVisibility : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // The exact type check means a value that is not a TransferItemStateEnum, such as a
            // boxed int of the same number, gives Collapsed.
            if (value == null || value.GetType() != typeof(TransferItemStateEnum))
            {
                return Visibility.Collapsed;
            }

            TransferItemStateEnum transferItemState = (TransferItemStateEnum)value;
            switch (transferItemState)
            {
                case TransferItemStateEnum.Downloading:
                case TransferItemStateEnum.Uploading:
                case TransferItemStateEnum.Waiting:
                case TransferItemStateEnum.TransLimit:
                    return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
