// Stand-in of Silverlight for Windows Phone, System.Windows.Controls: the controls that the app's XAML and
// code use, with the members they call. Nothing is drawn.
using System.Collections.ObjectModel;
using System.Windows.Markup;

namespace System.Windows.Controls
{
    [ContentProperty("Content")]
    public class UserControl : FrameworkElement
    {
        public UIElement Content { get; set; }
    }

    [ContentProperty("Content")]
    public class ContentControl : FrameworkElement
    {
        public object Content { get; set; }
    }

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;

        internal void RaiseClick()
        {
            if (null != Click)
            {
                Click(this, new RoutedEventArgs());
            }
        }
    }

    [ContentProperty("Children")]
    public class Canvas : FrameworkElement
    {
        public Collection<UIElement> Children { get; } = new Collection<UIElement>();
    }

    public class Image : FrameworkElement
    {
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }
}
