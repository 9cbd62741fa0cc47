// Stand-in of Microsoft.Phone.Controls: the page and the root frame. The frame navigates by XAML path (the
// page class is the x:Class of the XAML there), keeps the pages it left for Back, and shows an external
// address in "the browser", which the phone host opens.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Microsoft.Phone.Controls
{
    public class ObscuredEventArgs : EventArgs
    {
    }

    public class PhoneApplicationPage : UserControl
    {
        internal Uri m_source;

        public Microsoft.Phone.Shell.ApplicationBar ApplicationBar { get; set; }

        public NavigationService NavigationService { get; internal set; }

        public event EventHandler<CancelEventArgs> BackKeyPress;

        protected virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        internal void NavigatedTo(NavigationEventArgs e)
        {
            OnNavigatedTo(e);
        }

        internal void NavigatedFrom(NavigationEventArgs e)
        {
            OnNavigatedFrom(e);
        }

        internal void RaiseBackKeyPress(CancelEventArgs e)
        {
            if (null != BackKeyPress)
            {
                BackKeyPress(this, e);
            }
        }
    }

    public class PhoneApplicationFrame : ContentControl
    {
        private readonly Stack<PhoneApplicationPage> m_backStack = new Stack<PhoneApplicationPage>();
        private readonly NavigationService m_service;

        public PhoneApplicationFrame()
        {
            m_service = new NavigationService(this);
        }

        public event EventHandler<NavigationEventArgs> Navigated;

        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        public event EventHandler<ObscuredEventArgs> Obscured;

        public event EventHandler Unobscured;

        // The external address shown in the browser, while the app is left for it.
        internal Uri BrowserUri { get; private set; }

        internal bool CanGoBack
        {
            get { return 0 < m_backStack.Count; }
        }

        /// <summary>
        /// Navigation finishes before this returns: the new page is shown and its OnNavigatedTo
        /// runs at once, whereas Silverlight's frame navigates asynchronously.
        /// </summary>
        public bool Navigate(Uri source)
        {
            PhoneApplicationPage current = Content as PhoneApplicationPage;
            // An absolute address goes to the browser in this stub; the phone's frame accepts only
            // relative page addresses and fails on others.
            if (source.IsAbsoluteUri)
            {
                current.NavigatedFrom(new NavigationEventArgs(source));
                BrowserUri = source;
                return true;
            }

            PhoneApplicationPage page = XamlLoader.CreateComponent(Application.Current.GetType().Assembly, source.OriginalString) as PhoneApplicationPage;
            if (null == page)
            {
                if (null != NavigationFailed)
                {
                    NavigationFailed(this, new NavigationFailedEventArgs());
                }
                return false;
            }

            if (null != current)
            {
                current.NavigatedFrom(new NavigationEventArgs(source));
                m_backStack.Push(current);
            }
            Show(page, source);
            return true;
        }

        internal void GoBack()
        {
            PhoneApplicationPage page = m_backStack.Pop();
            ((PhoneApplicationPage)Content).NavigatedFrom(new NavigationEventArgs(page.m_source));
            Show(page, page.m_source);
        }

        // Back on screen from the browser or the Start screen: the page is navigated to again.
        internal void Return()
        {
            BrowserUri = null;
            PhoneApplicationPage page = (PhoneApplicationPage)Content;
            Show(page, page.m_source);
        }

        internal void RaiseObscured()
        {
            if (null != Obscured)
            {
                Obscured(this, new ObscuredEventArgs());
            }
        }

        internal void RaiseUnobscured()
        {
            if (null != Unobscured)
            {
                Unobscured(this, EventArgs.Empty);
            }
        }

        private void Show(PhoneApplicationPage page, Uri source)
        {
            page.m_source = source;
            page.NavigationService = m_service;
            Content = page;
            NavigationEventArgs e = new NavigationEventArgs(source);
            if (null != Navigated)
            {
                Navigated(this, e);
            }
            page.NavigatedTo(e);
            page.RaiseLoaded();
        }
    }
}
