/*
 * Keeps a static registry of storyboards keyed by string, filled through an attached ID property.
 * Setting the ID on a Storyboard in XAML records it under that key and replaces any earlier entry
 * with the same key. The play and stop calls look storyboards up by key and do nothing when the
 * key is unknown. The callback overload is the exception: for an unknown key it still invokes the
 * callback.
 */
using System;
using System.Collections.Generic;
using Shared.Utilities;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media.Animation;

namespace Shared.MvvmHelper
{
    public sealed class StoryboardManagement
    {
        private const string TAG = "StoryboardManagement";

        /// <summary>
        /// Static, so every page and caller shares the same registrations.
        /// </summary>
        private static readonly Dictionary<string, Storyboard> Storyboards = new Dictionary<string, Storyboard>();
        /// <summary>
        /// The default is null, and every change to the value goes to IDChanged, which updates the
        /// registry.
        /// </summary>
        public static DependencyProperty IDProperty = DependencyProperty.RegisterAttached("ID", typeof(string), typeof(StoryboardManagement), new PropertyMetadata(null, IDChanged));

        private static void IDChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            Storyboard storyboard = null;
            string id = string.Empty;
            try
            {
                // The as casts do not throw, so if obj is not a Storyboard, null is stored under
                // the id.
                storyboard = obj as Storyboard;
                id = args.NewValue as string;
            }
            catch (Exception e)
            {
                Logger.W(TAG, "Got an Exception : {0}", e.Message);
                return;
            }

            // A repeated id replaces the earlier storyboard, so the last one set wins.
            if (Storyboards.ContainsKey(id))
            {
                Storyboards[id] = storyboard;
            }
            else
            {
                Storyboards.Add(id, storyboard);
            }
        }

        public static void PlayStoryboard(string id)
        {
            if (!Storyboards.ContainsKey(id))
            {
                return;
            }

            Storyboard storyboard = Storyboards[id];
            storyboard.Begin();
        }

        public delegate void Callback(object state);

        public static void PlayStoryboard(string id, Callback callback, object state = null)
        {
            // For an unknown id, the callback runs synchronously before returning, so callers get
            // their callback either way.
            if (!Storyboards.ContainsKey(id))
            {
                callback(state);
                return;
            }

            var storyboard = Storyboards[id];

            // The handler is declared as null first so the lambda can refer to itself. On
            // Completed it unsubscribes, so repeated plays do not stack up callbacks.
            EventHandler<object> handlerTmp = null;
            handlerTmp = (sender, e) =>
            {
                storyboard.Completed -= handlerTmp;
                callback(state);
            };
            storyboard.Completed += handlerTmp;

            storyboard.Begin();
        }

        public static void StopStoryboard(string id)
        {
            if (!Storyboards.ContainsKey(id))
            {
                return;
            }

            Storyboard storyboard = Storyboards[id];
            storyboard.Stop();
        }

        /// <summary>
        /// These are the static accessors that XAML uses for the attached ID property.
        /// </summary>
        public static void SetID(DependencyObject obj, string id)
        {
            obj.SetValue(IDProperty, id);
        }

        public static string GetID(DependencyObject obj)
        {
            return obj.GetValue(IDProperty) as string;
        }
    }
}
