/*
 * Keeps one state dictionary per frame inside the global SessionState and writes the whole of it
 * as JSON to a file in the local folder on SaveAsync. Frames are registered with a key, and
 * SessionStateForFrame creates a frame's dictionary the first time it is asked for.
 */
using Shared.BaseClass;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.UI.Xaml.Controls;

namespace ObtaTia.Common
{
    /// <summary>
    /// Keeps the session state of each frame (the page states by key) and saves it to the local
    /// folder when the app is suspended.
    /// </summary>
    public static class SuspensionManager
    {
        private const string SessionStateFilename = "_sessionState.json";
        private static readonly Dictionary<Frame, string> _frames = new Dictionary<Frame, string>();

        public static Dictionary<string, object> SessionState { get; } = new Dictionary<string, object>();

        public static void RegisterFrame(Frame frame, string sessionStateKey)
        {
            _frames[frame] = sessionStateKey;
        }

        public static Dictionary<string, object> SessionStateForFrame(Frame frame)
        {
            string key;
            if (!_frames.TryGetValue(frame, out key))
            {
                // A frame that was never registered is keyed by its hash code instead.
                key = frame.GetHashCode().ToString();
            }
            // The prefix keeps frame entries apart from other SessionState keys; for example, the
            // key "AppFrame" becomes "_Frame-AppFrame".
            key = "_Frame-" + key;
            object state;
            if (!SessionState.TryGetValue(key, out state))
            {
                // The new dictionary is stored before it is returned, so later calls and SaveAsync
                // see the same instance.
                SessionState[key] = state = new Dictionary<string, object>();
            }
            return (Dictionary<string, object>)state;
        }

        public static async Task SaveAsync()
        {
            // ReplaceExisting means each save overwrites the previous one entirely.
            var file = await ApplicationData.Current.LocalFolder.CreateFileAsync(SessionStateFilename, CreationCollisionOption.ReplaceExisting);
            await FileIO.WriteTextAsync(file, JsonSerializer.WriteFromObject(SessionState));
        }
    }
}
