/*
 * Hosts one MainPage as its content and wires it into this phone page. On each load it reuses or
 * creates the MainPage, takes over its ApplicationBar and Back key handler, and hides the
 * background layout. The nested WigetInterface bundles the Navigator with the App's EffectCenter
 * and IsolatedStorageManager and registers itself on the App, so it is created only once. When the
 * application exits, the page's Back handling runs once more.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace EvroVo
{
    public partial class Navigator : PhoneApplicationPage
    {
        private MainPage m_page;
        private WigetInterface m_wi;
        
        public MainPage MainPage 
        {
            get
            {
                return m_page;
            }
        }

        public Navigator()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(OnLoaded);
            // Subscribes HandleOnExit to the App's Exit event; this file never removes that
            // subscription.
            Application.Current.Exit += HandleOnExit;
        }
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            App app = Application.Current as App;

            // The WigetInterface constructor stores itself in app.WigetInterface, so later loads
            // find it set and skip creating another.
            if (null != app && null == app.WigetInterface)
            {
                m_wi = new WigetInterface(this);
            }

            // The MainPage is created on the first load and reused on every later load.
            if (null == m_page)
            {
                this.m_page = new MainPage();
            }


            if (this.m_page != null)
            {
                ApplicationBar = this.m_page.m_ApplicationBar;
                // Removed first, so repeated loads leave the Back handler added once.
                this.BackKeyPress -= m_page.HandleBackKeyPressed;
                this.BackKeyPress += m_page.HandleBackKeyPressed;
                this.Content = m_page;
                // Forwards the load event to the page once the page has become this page's
                // content.
                m_page.OnLoaded(sender, e);
                this.LayoutBG.Visibility = Visibility.Collapsed;
            }
        }
        
        /// <summary>
        /// Runs the page's Back handler with null event args as exit handling; does nothing if the
        /// content is not a MainPage.
        /// </summary>
        public void HandleOnExit(object sender, EventArgs e)
        {
            MainPage mainPage = this.Content as MainPage;
            
            if (null != mainPage)
            {
                mainPage.HandleBackKeyPressed(sender, null);
            }
        }
        
        public bool NavigateAboutBox()
        {
            return NavigationService.Navigate(new Uri("/GarraTro/AboutBox.xaml", UriKind.Relative));
        }


        public class WigetInterface 
        {
            private Navigator nav;

            private IsolatedStorageManager iss;
            
            private EffectCenter ecc;

            public Navigator Navigator
            {
                get
                {
                    return nav;
                }
            }

            public IsolatedStorageManager ISSManager
            {
                get
                {
                    return iss;
                }
            }

            public EffectCenter ECController
            {
                get {
                    return ecc;
                }
            }

            public bool IsLEDCompatible
            {
                get
                {
                    return CheckLEDCompatibility();
                }
            }

            /// <summary>
            /// Copies the App's EffectCenter and storage manager. If Application.Current is not an
            /// App, both stay null and nothing is registered.
            /// </summary>
            public WigetInterface(Navigator nav)
            {
                this.nav = nav;

                App application = Application.Current as App;

                if (null != application)
                {
                    ecc = application.m_EccController;
                    iss = application.m_IssController;
                    application.WigetInterface = this;
                }
                

            }

            /// <summary>
            /// False when there is no EffectCenter; otherwise whatever the EffectCenter reports.
            /// </summary>
            private bool CheckLEDCompatibility()
            {
                bool bOK = true;

                if (null == ecc)
                {
                    bOK = false;
                }
                else
                {
                    bOK = ecc.IsLEDCompatible;
                }

                return bOK;
            }

        }

    }
}
