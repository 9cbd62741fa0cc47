using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.IO.IsolatedStorage;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Resources;

using HTC.Shell.Registry;

namespace EvroVo
{
    public partial class App : Application
    {
        public HTCRegistry m_htcRegistry;

        public EffectCenter m_EccController{get; private set;}
        public IsolatedStorageManager m_IssController{get; private set;}        
        public Navigator.WigetInterface WigetInterface { get; set; }
        
        /// <summary>
        /// Provides easy access to the root frame of the Phone Application.
        /// </summary>
        /// <returns>The root frame of the Phone Application.</returns>
        public PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// True until the app is deactivated; Activated resumes effects only when the app was
        /// deactivated rather than newly started.
        /// </summary>
        private bool m_bIsPageDestroyed = true;

        /// <summary>
        /// Constructor for the Application object.
        /// </summary>
        public App()
        {
            DebugUtil.Info("[App]::App() + ");

            // Global handler for uncaught exceptions.
            UnhandledException += Application_UnhandledException;

            // Standard Silverlight initialization
            InitializeComponent();

            // Phone-specific initialization
            InitializePhoneApplication();
            
            // The effect center is built before the isolated storage manager, so it exists before
            // any page can run.
            InitEffectCenter();

            m_IssController = new IsolatedStorageManager();
            this.Exit += new EventHandler(App_OnExit);
            DebugUtil.Info("[App]::App() - ");
        }

        void App_OnExit(object sender, EventArgs e)
        {
            DebugUtil.Info("[App]::App_OnExit + ");

            m_bIsPageDestroyed = true;
            // Registry deinit runs before the light is turned off; both happen on every exit.
            DeInitHTCRegistry();

            if (null != m_EccController)
            {
                if (false != m_EccController.IsPlaying)
                {
                    m_EccController.Stop();
                }
                m_EccController.TurnOffLight();
            }

            DebugUtil.Info("[App]::App_OnExit - ");
        }

        void Application_Launching(object sender, LaunchingEventArgs e)
        {
            DebugUtil.Reg("Application_Launching +");
           
            // Device checks only log failures, so the app keeps running on an unsupported device.
            InitHTCRegistry();

            DebugUtil.Reg("Application_Launching -");
        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        void Application_Activated(object sender, ActivatedEventArgs e)
        {
            DebugUtil.Reg("Application_Activated PageDestroyed: {0} +", m_bIsPageDestroyed.ToString());
            InitHTCRegistry();

            // Activated relies on the constructor having created the effect center; there is no
            // null check here.
            m_EccController.HandleWindowsPhoneEvents_Activated(sender, e);
            
            // Ensure that required application state is restored here
            if (false == m_bIsPageDestroyed)
            {
                this.m_EccController.Resume();
            }
            
            DebugUtil.Reg("Application_Activated -");
        }

        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            DebugUtil.Reg("Application_Deactivated");
            m_bIsPageDestroyed = false;
            m_EccController.HandleWindowsPhoneEvents_Deactivated(sender, e);
        }

        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        void Application_Closing(object sender, ClosingEventArgs e)
        {
            DebugUtil.Reg("Application_Closing");
        }

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (System.Diagnostics.Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                System.Diagnostics.Debugger.Break();
            }
        }

        void RootFrame_Obscured(object sender, ObscuredEventArgs e)
        {
            DebugUtil.Reg("RootFrame_Obscured");

            if (m_EccController != null)
            {
                // A covered screen (call, lock) is handled like deactivation; Unobscured mirrors
                // Activated and resumes.
                m_EccController.HandleWindowsPhoneEvents_Deactivated(sender, null);
            }
        }

        void RootFrame_Unobscured(object sender, EventArgs e)
        {
            DebugUtil.Reg("RootFrame_Unobscured");

            if (m_EccController != null)
            {
                m_EccController.HandleWindowsPhoneEvents_Activated(sender, null);
                m_EccController.Resume();
            }
        }

        /// <summary>
        /// Writes UserIdleDetectionMode only when it differs from the requested state.
        /// </summary>
        public static void IdleDetection(bool IsEnable)
        {
            if(null == PhoneApplicationService.Current)
            {
                return;
            }

            bool bIdleEnable = IdleDetectionMode.Enabled == PhoneApplicationService.Current.UserIdleDetectionMode;

            if(IsEnable)
            {
                if(bIdleEnable != IsEnable)
                {
                    PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled;
                    DebugUtil.Reg("[App]::Idle Detection : Enabled");
                }
            }
            else
            {
                if(bIdleEnable != IsEnable)
                {
                    PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
                    DebugUtil.Reg("[App]::Idle Detection : Disbaled");
                }
            }
        }

        /// <summary>
        /// Marks in the page state that a browser was opened, so the return can be recognised; an
        /// earlier mark is replaced.
        /// </summary>
        public void HandleOpenBrowser()
        {
            if (null == m_EccController)
            {
                return;
            }

            this.m_EccController.HandleWindowsPhoneEvents_Deactivated(this, null);

            if (null == PhoneApplicationService.Current)
            {
                return;
            }

            if (true == PhoneApplicationService.Current.State.ContainsKey("OpenUrl"))
            {
                PhoneApplicationService.Current.State.Remove("OpenUrl");
            }

            PhoneApplicationService.Current.State.Add("OpenUrl", 1);
            DebugUtil.Reg("[App]::add OnOpenUrl into State");
        }

        public static bool HadOpenBrowser()
        {
            bool bHadOpenUrl = false;
            if (null != PhoneApplicationService.Current)
            {
                bHadOpenUrl = PhoneApplicationService.Current.State.ContainsKey("OpenUrl");
            }
            return bHadOpenUrl;
        }

        /// <summary>
        /// Consumes the mark: returns true once, then clears it.
        /// </summary>
        public static bool HandleBackFromBrowser()
        {
            bool bHadOpenUrl = App.HadOpenBrowser();

            if (true == bHadOpenUrl)
            {
                DebugUtil.Info("[App]::bHadOpenUrl is true");
                PhoneApplicationService.Current.State.Remove("OpenUrl");
            }
            return bHadOpenUrl;
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            Exception err = e.ExceptionObject;
            DebugUtil.Error("Application_UnhandledException : {0}", err.Message);
            DebugUtil.Error("{0}", err.StackTrace);
            if (System.Diagnostics.Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                System.Diagnostics.Debugger.Break();
            }
        }

        private void InitHTCRegistry()
        {
            try
            {

                if (null == m_htcRegistry)
                {
                    DebugUtil.Reg("HTCRegistry +");
                    m_htcRegistry = new HTCRegistry("Flashlight");
                    DebugUtil.Reg("HTCRegistry -");
                }

                if (null == m_htcRegistry)
                {
                    // Unreachable after construction but caught below like any other failure,
                    // which is only logged.
                    throw new NullReferenceException("Failed to Check HTC Device");
                }

                DebugUtil.Reg("IsHTCDevice +");
                bool bIsHTCDevice = m_htcRegistry.IsHTCDevice(HTCRegistry.ACTION_TYPE.LAUNCH);
                DebugUtil.Reg("IsHTCDevice -");
                if (false == bIsHTCDevice)
                {
                    throw new System.InvalidOperationException("Failed to Check HTC Device");
                }
            }
            catch (System.Exception ex)
            {
                DebugUtil.Fatal("InitHTCRegistry exception : " + ex.ToString());
            }
        }

        private void DeInitHTCRegistry()
        {
            if (null == m_htcRegistry)
            {
                return;
            }
            try
            {
                // A nonzero count returned here is logged as a failed deinit.
                uint htcRegRefCount = m_htcRegistry.Deinit();
                if (0 < htcRegRefCount)
                {
                    DebugUtil.Error("Failed to DeInit HTC Registry RefCount : " + htcRegRefCount);
                }
            }
            catch (System.Exception ex)
            {
                DebugUtil.Fatal("DeInitHTCRegistry exception :" + ex.ToString());
            }
        }

        private void InitEffectCenter()
        {
            m_EccController = new EffectCenter();
            m_EccController.LoadEffects();
        }

        #region Phone application initialization

        // Avoid double-initialization
        private bool phoneApplicationInitialized = false;

        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new PhoneApplicationFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // Flag that phone application initialization is complete
            phoneApplicationInitialized = true;
        }

        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;

            RootFrame.Obscured += RootFrame_Obscured;
            RootFrame.Unobscured += RootFrame_Unobscured;

            DebugUtil.Reg("[App]::ConnectPhoneEvents : Obscured/Unobscured");
        }

        #endregion
    }
}
