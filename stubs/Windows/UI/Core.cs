// Stand-in for Windows.UI, Windows.UI.Core (the one UI thread), Popups, ViewManagement and the phone's Back button.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Windows.UI.Core;
using Windows.UI.Xaml;

namespace Windows.UI
{
    public struct Color { public byte A, R, G, B; }

    public static class Colors
    {
        public static Color Black => new Color { A = 255 };
    }
}

namespace Windows.UI.Input { internal static class Namespace { } }
namespace Windows.UI.Notifications { internal static class Namespace { } }

namespace Windows.UI.Core
{
    public enum CoreDispatcherPriority { Low = -1, Normal = 0, High = 1 }

    public delegate void DispatchedHandler();

    public sealed class CoreDispatcher
    {
        internal static readonly CoreDispatcher Main = new CoreDispatcher();
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread;

        CoreDispatcher()
        {
            thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new Context(this));
                foreach (var a in queue.GetConsumingEnumerable())
                    try { a(); } catch (Exception e) when (Application.Handled(e)) { }
            }) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        public bool HasThreadAccess => Thread.CurrentThread == thread;

        /// <summary>
        /// The priority is ignored in this stub: every callback runs in the order it was queued,
        /// unlike the platform, which runs higher priorities first.
        /// </summary>
        public Task RunAsync(CoreDispatcherPriority priority, DispatchedHandler agileCallback)
        {
            var done = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            queue.Add(() => { try { agileCallback(); } finally { done.SetResult(); } });
            return done.Task;
        }

        sealed class Context : SynchronizationContext
        {
            readonly CoreDispatcher d;
            public Context(CoreDispatcher d) { this.d = d; }
            public override void Post(SendOrPostCallback cb, object state) => d.queue.Add(() => cb(state));
        }
    }
}

namespace Windows.UI.Popups
{
    public sealed class MessageDialog
    {
        readonly string text;
        public MessageDialog(string content, string title) { text = title + ": " + content; }
        /// <summary>
        /// This stub only logs the text and completes at once, unlike the platform, which shows the
        /// dialog and completes when the user dismisses it.
        /// </summary>
        public Task ShowAsync() { Log.Write("MessageDialog", text); return Task.CompletedTask; }
    }
}

namespace Windows.UI.ViewManagement
{
    public sealed class StatusBar
    {
        static readonly StatusBar current = new StatusBar();
        public static StatusBar GetForCurrentView() => current;
        public StatusBarProgressIndicator ProgressIndicator { get; } = new StatusBarProgressIndicator();
    }

    public sealed class StatusBarProgressIndicator
    {
        public string Text { get; set; }
        /// <summary>
        /// These only log in this stub, unlike the platform, which shows or hides the indicator in
        /// the status bar.
        /// </summary>
        public Task ShowAsync() { Log.Write("StatusBar", "show " + Text); return Task.CompletedTask; }
        public Task HideAsync() { Log.Write("StatusBar", "hide"); return Task.CompletedTask; }
    }
}

namespace Windows.Phone.UI.Input
{
    public sealed class BackPressedEventArgs { public bool Handled { get; set; } }

    public static class HardwareButtons
    {
        public static event EventHandler<BackPressedEventArgs> BackPressed;

        public static async Task<bool> PressBack()
        {
            var e = new BackPressedEventArgs();
            await CoreDispatcher.Main.RunAsync(0, () => BackPressed?.Invoke(null, e));
            return e.Handled;
        }
    }
}

namespace Windows.UI.Xaml
{
    internal static class Log
    {
        internal static void Write(string tag, string text) => Console.WriteLine("{0:HH:mm:ss.fff} UI/{1}: {2}", DateTime.Now, tag, text);
    }
}
