/*
 * Searches the visual tree depth-first for an element with a given type and name.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;

namespace Shared.MvvmHelper
{
    public static class UIElementHelper
    {
        /// <summary>
        /// Children are visited in order, and each one's subtree is searched before the next
        /// sibling. The method returns the first FrameworkElement that is a T and whose Name equals
        /// ctrlName, or null if there is none. The starting control itself is never tested.
        /// </summary>
        public static DependencyObject FindChildControl<T>(DependencyObject control, string ctrlName)
        {
            int childNumber = VisualTreeHelper.GetChildrenCount(control);
            for (var i = 0; i < childNumber; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(control, i);
                var fe = child as FrameworkElement;

                // Not a framework element or is null
                if (fe == null)
                {
                    // Skipping here also skips that child's whole subtree.
                    continue;
                }

                if (child is T && fe.Name == ctrlName)
                {
                    // Found the control so return
                    return child;
                }
                else
                {
                    // Not found it - search children
                    DependencyObject nextLevel = FindChildControl<T>(child, ctrlName);
                    // A null result means that subtree had no match, so the scan moves on to the
                    // next sibling.
                    if (nextLevel != null)
                    {
                        return nextLevel;
                    }
                }
            }
            return null;
        }
    }
}
