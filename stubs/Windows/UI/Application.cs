// Stand-in for Windows.UI.Xaml.Application: the app object, its resources, its start on the one UI thread and its activations.
using System;
using System.Threading;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.UI.Core;
using Windows.UI.Xaml.Media;

namespace Windows.UI.Xaml
{
    public delegate void ApplicationInitializationCallback(ApplicationInitializationCallbackParams p);
    public sealed class ApplicationInitializationCallbackParams { }
    public delegate void UnhandledExceptionEventHandler(object sender, UnhandledExceptionEventArgs e);
    public delegate void SuspendingEventHandler(object sender, SuspendingEventArgs e);

    public sealed class UnhandledExceptionEventArgs
    {
        public Exception Exception { get; internal set; }
        public string Message => Exception.Message;
        public bool Handled { get; set; }
    }

    public class Application
    {
        static readonly ManualResetEventSlim ended = new ManualResetEventSlim();

        public Application() { Current = this; }

        public static Application Current { get; private set; }
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary { ["PhoneAccentBrush"] = new SolidColorBrush(new Color { A = 255, R = 0x1B, G = 0xA1, B = 0xE2 }) };
        public event UnhandledExceptionEventHandler UnhandledException;
        public event SuspendingEventHandler Suspending;
        /// <summary>
        /// Resuming is never raised in this stub, unlike the platform, which raises it when a
        /// suspended app comes back.
        /// </summary>
        public event EventHandler<object> Resuming;

        protected virtual void OnLaunched(LaunchActivatedEventArgs args) { }
        protected virtual void OnActivated(IActivatedEventArgs args) { }
        protected virtual void OnShareTargetActivated(ShareTargetActivatedEventArgs args) { }

        public void Exit() => ended.Set();

        public static void Start(ApplicationInitializationCallback callback)
        {
            var ui = CoreDispatcher.Main;
            ui.RunAsync(0, () =>
            {
                callback(new ApplicationInitializationCallbackParams());
                Current.Activate(ActivationSource.StartArgs());
            });
            ActivationSource.Activated += a => ui.RunAsync(0, () => Current.Activate(a));
            // Suspending is raised only by Ctrl+C in this stub; the app then exits, where the
            // platform suspends it without ending it.
            Console.CancelKeyPress += (s, e) =>
            {
                e.Cancel = true;
                ui.RunAsync(0, () => Current.Suspending?.Invoke(Current, new SuspendingEventArgs())).ContinueWith(t => Current.Exit());
            };
            ended.Wait();
        }

        internal void Activate(IActivatedEventArgs args)
        {
            switch (args)
            {
                case LaunchActivatedEventArgs l: OnLaunched(l); break;
                case ShareTargetActivatedEventArgs s: OnShareTargetActivated(s); break;
                default: OnActivated(args); break;
            }
        }

        internal static bool Handled(Exception e)
        {
            var a = new UnhandledExceptionEventArgs { Exception = e };
            Current?.UnhandledException?.Invoke(Current, a);
            return a.Handled;
        }
    }
}
