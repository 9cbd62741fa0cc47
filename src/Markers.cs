/*
 * Defines an attached string property named Markers that XAML can set on any DependencyObject,
 * such as a Storyboard, to hold name=milliseconds pairs. StoryboardWrapper.Init reads it through
 * GetMarkers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace EvroVo
{
    public class Markers
    {
        private static DependencyProperty MarkersProperty;
        static Markers()
        {
            // Defaults to an empty string, so GetMarkers gives callers a string they can split
            // without a null check unless null was set explicitly.
            MarkersProperty = DependencyProperty.RegisterAttached(
                "Markers",
                typeof(string),
                typeof(Markers),
                new PropertyMetadata(""));
        }

        public static string GetMarkers(DependencyObject target)
        {
            return (string)target.GetValue(MarkersProperty);
        }

        public static void SetMarkers(DependencyObject target, string value)
        {
            target.SetValue(MarkersProperty, value);
        }
    }
}
