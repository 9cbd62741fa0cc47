// Stand-in of Silverlight's navigation: the page navigation that PhoneApplicationFrame does by XAML path.
using Microsoft.Phone.Controls;

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; private set; }
    }

    /// <summary>
    /// Empty in this stub; Silverlight's carries the failing Uri and the Exception.
    /// </summary>
    public class NavigationFailedEventArgs : EventArgs
    {
    }

    public sealed class NavigationService
    {
        private readonly PhoneApplicationFrame m_frame;

        internal NavigationService(PhoneApplicationFrame frame)
        {
            m_frame = frame;
        }

        public bool Navigate(Uri source)
        {
            return m_frame.Navigate(source);
        }
    }
}
