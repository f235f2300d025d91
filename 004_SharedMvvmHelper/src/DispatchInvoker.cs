/*
 * Runs an action on the UI thread of a frame's dispatcher. If the caller already has thread
 * access, the action runs at once; otherwise it is queued through RunAsync at the given priority.
 * If the frame, its dispatcher or the action is null, the call does nothing.
 */
using System;
using Windows.UI.Core;

namespace Shared.MvvmHelper
{
    public static class DispatchInvoker
    {
        /// <summary>
        /// Because the method is async void, callers cannot await it, and a queued action may run
        /// after this method has returned.
        /// </summary>
        public static async void Invoke(ExFrame rootFrame, Action action, CoreDispatcherPriority priority = CoreDispatcherPriority.Normal)
        {
            if (rootFrame == null || (rootFrame.Dispatcher == null) || action == null)
            {
                return;
            }

            if (rootFrame.Dispatcher.HasThreadAccess)
            {
                action.Invoke();
            }
            else
            {
                DispatchedHandler handler = () => action.Invoke();
                await rootFrame.Dispatcher.RunAsync(priority, handler);
            }
        }

        /// <summary>
        /// Works like the overload above, but the lambda captures state and passes it to the action
        /// when the action runs.
        /// </summary>
        public static async void Invoke(ExFrame rootFrame, Action<object> action, object state, CoreDispatcherPriority priority = CoreDispatcherPriority.Normal)
        {
            if (rootFrame == null || (rootFrame.Dispatcher == null) || action == null)
            {
                return;
            }

            if (rootFrame.Dispatcher.HasThreadAccess)
            {
                action.Invoke(state);
            }
            else
            {
                DispatchedHandler handler = () => action.Invoke(state);
                await rootFrame.Dispatcher.RunAsync(priority, handler);
            }
        }
    }
}
