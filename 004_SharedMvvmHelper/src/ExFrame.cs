/*
 * Frame subclass whose navigation helpers wait 100 milliseconds before calling Navigate. Both
 * overloads are async void, so control goes back to the caller before navigation happens, and
 * callers cannot await it.
 */
using System;
using System.Threading.Tasks;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Input;

namespace Shared.MvvmHelper
{
    public class ExFrame : Frame
    {
        /// <summary>
        /// Shared by both overloads, so both wait the same 100 ms.
        /// </summary>
        private Task DelayBeforeNavigating()
        {
            return Task.Delay(100);
        }

        public async void NavigateAsync(Type sourcePageType)
        {
            await DelayBeforeNavigating();
            this.Navigate(sourcePageType);
        }

        public async void NavigateAsync(Type sourcePageType, object parameter)
        {
            await DelayBeforeNavigating();
            this.Navigate(sourcePageType, parameter);
        }
    }
}
