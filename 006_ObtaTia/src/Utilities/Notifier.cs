/*
 * A base for bindable objects. Both overloads hand the raising of PropertyChanged to
 * DispatchInvoker, with App.RootFrame and normal priority. Any exception thrown by subscribers is
 * swallowed.
 */
using Shared.MvvmHelper;
using System;
using System.ComponentModel;
using Windows.UI.Core;

namespace ObtaTia.Utilities
{
    public class Notifier : INotifyPropertyChanged
    {
        public void NotifyPropertyChanged(string propertyName)
        {
            DispatchInvoker.Invoke(App.RootFrame, () =>
            {
                try
                {
                    if (PropertyChanged != null)
                    {
                        // The sender is App.RootFrame rather than this object, so handlers cannot
                        // use sender to tell which instance changed.
                        PropertyChanged(App.RootFrame, new PropertyChangedEventArgs(propertyName));
                    }
                }
                catch (Exception)
                {
                }
            }, CoreDispatcherPriority.Normal);
        }

        public void NotifyPropertyChanged(string propertyName, Action action)
        {
            DispatchInvoker.Invoke(App.RootFrame, () =>
            {
                try
                {
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(App.RootFrame, new PropertyChangedEventArgs(propertyName));

                        // The extra action runs only after the notification and only when there is
                        // a subscriber; with none it is skipped, and its exceptions are swallowed
                        // too.
                        if (action != null)
                        {
                            action();
                        }
                    }
                }
                catch (Exception)
                {
                }
            }, CoreDispatcherPriority.Normal);
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
