// Stand-in for the vendor SDK namespace PowersoftSDK.Windows, which can't be had: only the members this project calls.
using System.Windows;

namespace PowersoftSDK.Windows;

public static class VisualTreeHelper
{
    public static T FindParent<T>(DependencyObject child, string name, int depth) where T : DependencyObject
    {
        for (var current = child == null ? null : System.Windows.Media.VisualTreeHelper.GetParent(child); current != null && depth != 0; current = System.Windows.Media.VisualTreeHelper.GetParent(current), depth--)
            if (current is T found && (name == null || (current as FrameworkElement)?.Name == name)) return found;
        return null;
    }
}
