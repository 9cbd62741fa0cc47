// The phone host: plays the phone for the app, as its OS would. It creates App, raises Launching, navigates
// the root frame to the manifest's first page, and answers the commands of a user, printing to standard
// output. There is no renderer: the screen is shown as text.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace PhoneHost
{
    public class Phone
    {
        private EvroVo.App m_app;
        private bool m_away;
        private bool m_browsing;

        private PhoneApplicationFrame Frame
        {
            get { return m_app.RootFrame; }
        }

        private PhoneApplicationPage Page
        {
            get { return (PhoneApplicationPage)Frame.Content; }
        }

        public void Start()
        {
            PhoneClock.Reset();
            m_app = new EvroVo.App();
            PhoneApplicationService.Current.RaiseLaunching();

            XElement manifest = XElement.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "WMAppManifest.xml"));
            string firstPage = (string)manifest.Descendants().First(e => "DefaultTask" == e.Name.LocalName).Attribute("NavigationPage");
            Frame.Navigate(new Uri("/" + firstPage, UriKind.Relative));
            PhoneClock.RunDispatcher();
        }

        // Answers one command; false once the app has closed or the user quits.
        public bool Command(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            string verb = 0 < words.Length ? words[0] : "";
            string argument = 1 < words.Length ? words[1].Trim() : "";
            bool running = true;
            try
            {
                running = Answer(verb, argument);
                PhoneClock.RunDispatcher();
            }
            catch (Exception ex)
            {
                // The host stops after any exception, even if the app's UnhandledException handler
                // marks it handled; on the phone, a handled exception lets the app keep running.
                m_app.RaiseUnhandledException(ex);
                Console.WriteLine("the app stopped: " + ex.Message);
                return false;
            }

            if (running && !m_browsing && null != Frame.BrowserUri)
            {
                m_browsing = true;
                Console.WriteLine("browser: " + Frame.BrowserUri);
                PhoneApplicationService.Current.RaiseDeactivated();
            }
            return running;
        }

        private bool Answer(string verb, string argument)
        {
            double seconds;
            int index;
            bool onScreen = !m_away && !m_browsing;
            switch (verb)
            {
                case "tap":
                    Button button = onScreen ? VisibleNamed(Page).FirstOrDefault(e => argument == e.Name) as Button : null;
                    if (null == button)
                    {
                        Console.WriteLine("nothing to tap named " + argument);
                    }
                    else
                    {
                        button.RaiseClick();
                    }
                    break;
                case "menu":
                    ApplicationBar bar = onScreen ? Page.ApplicationBar : null;
                    if (null == bar || !bar.IsVisible || !bar.IsMenuEnabled)
                    {
                        Console.WriteLine("no menu is shown");
                    }
                    else if (!int.TryParse(argument, out index) || index < 0 || bar.MenuItems.Count <= index)
                    {
                        Console.WriteLine("no menu item " + argument);
                    }
                    else if (!((ApplicationBarMenuItem)bar.MenuItems[index]).IsEnabled)
                    {
                        Console.WriteLine("menu item " + index + " is disabled");
                    }
                    else
                    {
                        ((ApplicationBarMenuItem)bar.MenuItems[index]).RaiseClick();
                    }
                    break;
                case "back":
                    if (!onScreen)
                    {
                        ComeBack();
                        break;
                    }
                    CancelEventArgs backKey = new CancelEventArgs();
                    Page.RaiseBackKeyPress(backKey);
                    if (backKey.Cancel)
                    {
                        break;
                    }
                    if (Frame.CanGoBack)
                    {
                        Frame.GoBack();
                        break;
                    }
                    PhoneApplicationService.Current.RaiseClosing();
                    m_app.RaiseExit();
                    Console.WriteLine("the app closed");
                    return false;
                case "start":
                    if (onScreen)
                    {
                        m_away = true;
                        Console.WriteLine("start screen");
                        PhoneApplicationService.Current.RaiseDeactivated();
                    }
                    break;
                case "return":
                    if (!onScreen)
                    {
                        ComeBack();
                    }
                    break;
                // Locking only raises Obscured; on the phone the app would also be deactivated
                // unless its application idle detection were disabled, which this host does not
                // model.
                case "lock":
                    Frame.RaiseObscured();
                    break;
                case "unlock":
                    Frame.RaiseUnobscured();
                    break;
                case "wait":
                    if (!double.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0)
                    {
                        Console.WriteLine("wait takes a number of seconds");
                    }
                    else
                    {
                        PhoneClock.Advance(TimeSpan.FromSeconds(seconds));
                    }
                    break;
                case "show":
                    Show(onScreen);
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("unknown command: " + verb);
                    break;
            }
            return true;
        }

        // Back from the browser or the Start screen: the app is activated and its page navigated to again.
        private void ComeBack()
        {
            // The same App and page instances resume, as in fast app switching: the host never
            // tombstones the app, so no field it holds is lost, as it can be on the phone.
            m_away = false;
            m_browsing = false;
            PhoneApplicationService.Current.RaiseActivated();
            Frame.Return();
        }

        private void Show(bool onScreen)
        {
            if (!onScreen)
            {
                Console.WriteLine(m_browsing ? "browser: " + Frame.BrowserUri : "start screen");
                return;
            }

            Console.WriteLine("page " + Page.m_source);
            foreach (FrameworkElement element in VisibleNamed(Page))
            {
                TextBlock textBlock = element as TextBlock;
                ContentControl control = element as ContentControl;
                string text = null != textBlock ? textBlock.Text : null != control ? control.Content as string : null;
                Console.WriteLine("  " + element.Name + (string.IsNullOrEmpty(text) ? "" : ": " + text));
            }

            ApplicationBar bar = Page.ApplicationBar;
            if (null != bar && bar.IsVisible)
            {
                for (int i = 0; i < bar.MenuItems.Count; i++)
                {
                    ApplicationBarMenuItem item = (ApplicationBarMenuItem)bar.MenuItems[i];
                    Console.WriteLine("menu " + i + ": " + item.Text + (item.IsEnabled && bar.IsMenuEnabled ? "" : " (disabled)"));
                }
            }
            // Idle detection is only printed: the host never locks the screen on its own, whereas
            // the phone locks after a time without input while this is Enabled.
            Console.WriteLine("idle detection: " + PhoneApplicationService.Current.UserIdleDetectionMode);
        }

        // The named elements on the screen, in the order of the visual tree.
        private static IEnumerable<FrameworkElement> VisibleNamed(UIElement element)
        {
            if (null == element || Visibility.Visible != element.Visibility)
            {
                yield break;
            }

            FrameworkElement named = element as FrameworkElement;
            if (null != named && !string.IsNullOrEmpty(named.Name))
            {
                yield return named;
            }

            List<UIElement> children = new List<UIElement>();
            if (element is UserControl)
            {
                children.Add(((UserControl)element).Content);
            }
            if (element is ContentControl)
            {
                children.Add(((ContentControl)element).Content as UIElement);
            }
            if (element is Canvas)
            {
                children.AddRange(((Canvas)element).Children);
            }
            foreach (UIElement child in children)
            {
                foreach (FrameworkElement found in VisibleNamed(child))
                {
                    yield return found;
                }
            }
        }
    }
}
