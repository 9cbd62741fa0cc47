/*
 * Drives a flashlight page where a power button cycles the LED through off and three brightness
 * levels, and menu items start or stop flash effects such as auto flash and SOS. The constructor
 * reads LED support and the sound setting and builds a hidden application bar. OnLoaded then sets
 * up the storyboard, the marker list and the power button handler, and applies the start level by
 * replaying a power press. The shared cur_level ties the LED level, the animation markers and the
 * level images together, and every LED change goes through the ECController reached via the App's
 * WigetInterface. The menu items are rebuilt from the effect state after each change, and a bubble
 * hint stays up until it is dismissed, which is stored in isolated storage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using Microsoft.Phone.Shell;
using HTC.Shell.Registry;
using HTC.BubbleHint;
using WigetInterface = EvroVo.Navigator.WigetInterface;
using LEDLevel = EvroVo.LEDCOMAdapter.LEDLevel;



namespace EvroVo
{
    public partial class MainPage : UserControl
    {
        /// <summary>
        /// The values double as positions in the application bar menu (Normal 0, Auto flash 1, SOS
        /// 2, Sound 3). MENUITEM_LAST is both the About item's position and the value that
        /// EnableAutoFlash and UpdateApplicationMenuText treat as no effect mode.
        /// </summary>
        public enum FLASHLIGHTMENU
        {
            MENUITEM_NORMAL = 0,
            MENUITEM_AUTOFLASH,
            MENUITEM_SOSFLASH,
            MENUITEM_SOUNDSWITCH,
            MENUITEM_LAST
        }

        /// <summary>
        /// Start level used when the registry read fails or gives an out-of-range value; 1 is the
        /// lowest lit level, since 0 means off.
        /// </summary>
        private const uint DEF_LED_LEVEL = 1;

        /// <summary>
        /// Created by the constructor only when the LED is supported; it starts hidden and OnLoaded
        /// makes it visible.
        /// </summary>
        public ApplicationBar m_ApplicationBar;
        /// <summary>
        /// Wraps MainStoryboard; it is created once in OnLoaded and driven between named markers by
        /// PlayLightLevel.
        /// </summary>
        private StoryboardWrapper m_MainStory;
        /// <summary>
        /// Marker names indexed by level: index n is where the animation for level n starts, and
        /// the last entry only ends the Hi segment. The count minus one (4) is therefore the number
        /// of power button states.
        /// </summary>
        private List<string> m_ThemeMarker;
        /// <summary>
        /// Level images indexed like cur_level: None (0), Low, Mid, Hi; filled lazily by
        /// InitLightLevelTheme.
        /// </summary>
        private List<FrameworkElement> m_LightLevelTheme;

        // Current led level viewing
        private int cur_level;
        /// <summary>
        /// True while PowerButtonHint is in LayoutRoot; keeps ShowToolTip from adding or removing
        /// it twice.
        /// </summary>
        private bool IsToolTipShow;
        /// <summary>
        /// Set once the power button handler is hooked, so a later OnLoaded neither adds another
        /// handler nor reapplies the start level.
        /// </summary>
        private bool bConnectPowerButton;
        /// <summary>
        /// Not-supported notice created by InitBubbleHintNotSupport and shown over DisableMask.
        /// </summary>
        private HTCBubbleHint Notification;
        private HTCBubbleHint PowerButtonHint;
        /// <summary>
        /// False while InitDefaultLight replays the power press, so the start level is applied
        /// without a click sound.
        /// </summary>
        private bool m_bIsInitLevel;
        /// <summary>
        /// Set when an effect lifted the light from off to high, so stopping that effect through
        /// its menu item returns the light to off instead of leaving it lit.
        /// </summary>
        private bool m_bResetNormalModeFlag;

        // Widget member value.
        private WigetInterface WigetInterface
        {
            // Resolved from the running App on every access; it is null when the App is missing,
            // and the three properties below then return null as well.
            get
            {
                App app = Application.Current as App;
                if (app != null)
                    return app.WigetInterface;
                return null;
            }
        }
        private EffectCenter ECController
        {
            get
            {
                if (WigetInterface != null)
                    return WigetInterface.ECController;
                return null;
            }
        }

        private IsolatedStorageManager ISSManager
        {
            get
            {
                if (WigetInterface != null)
                    return WigetInterface.ISSManager;
                return null;
            }
        }
        private Navigator NavController
        {
            get
            {
                if (WigetInterface != null)
                    return WigetInterface.Navigator;
                return null;
            }
        }

        /// <summary>
        /// Stays true when WigetInterface is null; OnLoaded checks both conditions before using the
        /// LED.
        /// </summary>
        private bool m_bIsSupported = true;

        /// <summary>
        /// Runs before OnLoaded and only reads settings and builds the menu; storyboard, handler
        /// and start level are left to OnLoaded.
        /// </summary>
        public MainPage()
        {
            DebugUtil.Info("MainPage + ");

            InitializeComponent();

            if (WigetInterface != null)
            {
                m_bIsSupported = WigetInterface.IsLEDCompatible;
            }

            if (ISSManager != null)
            {
                // Without isolated storage the sound defaults to on.
                SoundManager.IsEnableSound = ISSManager.QuerySoundSetting();
            }
            else
            {
                SoundManager.IsEnableSound = true;
            }

            // Unsupported devices get no application bar at all; ShowApplicationBar and
            // SetMenuItemText return early on the null bar.
            if (m_bIsSupported)
            {
                // Widget is supported, display full function state.
                InitialApplicationBar();
            }

            DebugUtil.Info("MainPage - ");
        }

        /// <summary>
        /// The finalizer clears both lists and unhooks the power button handler if the button still
        /// exists.
        /// </summary>
        ~MainPage()
        {
            DebugUtil.Info("[MainPage] Destructor + ");

            if (m_ThemeMarker != null)
            {
                m_ThemeMarker.Clear();
            }

            if (m_LightLevelTheme != null)
            {
                m_LightLevelTheme.Clear();
            }

            if (btn_Power_button_comp != null)
            {
                btn_Power_button_comp.Click -= OnPowerButtonClick;
                DebugUtil.Info("[MainPage] Disconnect OnPowerButtonClick event");
            }

            DebugUtil.Info("[MainPage] Destructor - ");
        }

        public void OnLoaded(object sender, RoutedEventArgs e)
        {            
            DebugUtil.Info("OnLoaded + ");


            // With no widget or no LED support, only the notice and mask are shown; the menu, the
            // handler and the start level are never set up.
            if (WigetInterface == null || m_bIsSupported == false)
            {
                // Flashlight is not supported, diaply bubbleHint only.
                InitBubbleHintNotSupport();
                DebugUtil.Info("OnLoaded - ");
                return;
            }

            try
            {


            // 1. Init the animation
            if (MainStoryboard != null && m_MainStory == null)
            {
                // Init the Storyboard controller after page is ready.
                m_MainStory = new StoryboardWrapper();
                // Created only once, so repeated loads reuse the same wrapper.
                m_MainStory.Init(MainStoryboard);
                DebugUtil.Info("[MainPage]::init m_MainStory end");
            }

            // 2. Init the theme marker
            // Indicate the corresponding marker in the animation timeline
            // "BEGIN" is the stopped marker (nil)
            m_ThemeMarker = new List<string>();
            // The list is rebuilt on every load; its order must match the storyboard markers and
            // the level numbering, because PlayLightLevel indexes it by cur_level.
            m_ThemeMarker.Clear();
            m_ThemeMarker.Add("BEGIN");
            m_ThemeMarker.Add("Low");
            m_ThemeMarker.Add("Mid");
            m_ThemeMarker.Add("Hi");
            m_ThemeMarker.Add("None");

            // The bConnectPowerButton guard makes steps 3 to 5 run only on the first load.
            if (btn_Power_button_comp != null && bConnectPowerButton == false)
            {
                // 3. Connect the power handler to indicate the tranition routine
                btn_Power_button_comp.Click += OnPowerButtonClick;
                DebugUtil.Info("[MainPage] Connect OnPowerButtonClick event");
                bConnectPowerButton = true;

                // 4. Show the application bar
                if (m_ApplicationBar != null)
                {
                    m_ApplicationBar.Opacity = .8;
                    m_ApplicationBar.IsVisible = true;
                    m_ApplicationBar.IsMenuEnabled = true;
                }

                // 5. Set the default level after all initialization is ready
                InitDefaultLight();
                // Set only after InitDefaultLight, so the press it replays plays no sound.
                m_bIsInitLevel = true;
                }   

            // 6. Init the bubble hint animation for power button.
            // then show it when page is attached.
            if (ISSManager != null)
            {
                // The hint is shown only while the stored setting reports it not yet dismissed. On
                // first load PowerButtonHint is still null during InitDefaultLight, so the
                // replayed press does not hide it.
                if (ISSManager.QueryBubbleHintSetting() == false)
                {
                    InitBubbleHintStoryBoard();
                    ShowToolTip(true);
                }
            }
           }
        catch (Exception exOnloade)
           {
            // Any failure in the setup is only logged, and the page may be left partly set up.
            DebugUtil.Fatal("[OnLoaded] " + exOnloade.ToString());
           }
            DebugUtil.Info("OnLoaded - ");
        }



        /// <summary>
        /// Chooses the start level and applies it by simulating a power press. After a resume the
        /// level comes from ECController.DefaultLevel; otherwise it comes from the DefaultLEDLevel
        /// registry value, and DEF_LED_LEVEL is used when the read fails.
        /// </summary>
        private void InitDefaultLight()
        {
            uint iDefaultLevel = DEF_LED_LEVEL;
            // The "Resume" state key is removed once read, so only the first load after a resume
            // uses the saved level.
            bool Resume = Microsoft.Phone.Shell.PhoneApplicationService.Current.State.ContainsKey("Resume");

            //when app resumed, use app LEDLevel instead of 
            if (Resume) 
            {
                Microsoft.Phone.Shell.PhoneApplicationService.Current.State.Remove("Resume");
                // This is the level stored by the last power press or effect start whose
                // SetLEDState succeeded.
                iDefaultLevel = (uint)ECController.DefaultLevel;  
            }
            else{ 

                // Read the default light level from registry
                App app = Application.Current as App;
                if (app == null)
                {
                    DebugUtil.Reg("Failed to Init Registry App : Null");
                }
                else
                {
                    HTCRegistry htcRegistry = app.m_htcRegistry;
                    if (htcRegistry == null)
                    {
                        DebugUtil.Reg("Failed to Init Registry App : Null");
                    }
                    else
                    {
                        uint uiValue = 0;
                        try
                        {
                            // A nonzero return from Init, logged as the reference count, is needed
                            // before the value is read; on 0 the default level is kept.
                            uiValue = htcRegistry.Init();
                            if (uiValue != 0)
                            {
                                bool bSuccess = htcRegistry.RegistryGetDWORD(HTCRegistry.E_HKEY.E_HKEY_LOCAL_MACHINE, "Software\\HTC\\ElteDor", "DefaultLEDLevel", out iDefaultLevel);
                                if (!bSuccess)
                                {
                                    DebugUtil.Error("[MainPage]::InitDefaultLight failed to Get Registry : DefaultLEDLevel");
                                    iDefaultLevel = DEF_LED_LEVEL;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            DebugUtil.Fatal("[MainPage]::InitDefaultLight exception : " + e.ToString());
                            iDefaultLevel = DEF_LED_LEVEL;
                        }
                        finally
                        {
                            // Deinit runs only when Init gave a nonzero count, including when the
                            // read threw after Init succeeded.
                            if (uiValue > 0)
                            {
                                uiValue = htcRegistry.Deinit();
                            }
                            DebugUtil.Info("[MainPage]::htcRegistry RefCount : {0}", uiValue.ToString());
                        }
                    }
                }
            }

            DebugUtil.Reg("[MainPage]::InitDefaultLight level : " + iDefaultLevel.ToString());

            // The uint is compared as an int, so very large values such as 0xFFFFFFFF turn
            // negative and fall back to DEF_LED_LEVEL, the same as values above the high level.
            if ((int)iDefaultLevel < 0 || (int)iDefaultLevel > (int)LEDLevel.CURRENT_HIGH_VALUE)
            {
                iDefaultLevel = DEF_LED_LEVEL;
            }

            // cur_level is set one below the target because OnPowerButtonClick increments before
            // applying: a stored 3 gives cur_level 2, and the simulated click moves it to 3. A
            // level of 0 skips the click and leaves the light and UI untouched.
            if (iDefaultLevel != 0)
            {
                // 0: off, 1~3: low, mid, high
                cur_level = (int)iDefaultLevel - 1;
                // Start transition
                OnPowerButtonClick(this, null);
            }

        }

        /// <summary>
        /// Removes its own completion subscription from m_MainStory first, then fills
        /// m_LightLevelTheme for ShowFlashLightOffState.
        /// </summary>
        private void PlayDefaultLevelComplete(object sender, EventArgs e)
        {
            // Important, remember to remove event handler
            m_MainStory.RemoveCompletedEventHandler();

            // Since animation in timeline at other light level is not defined.
            // use this to control UI instead.
            InitLightLevelTheme();
        }

        /// <summary>
        /// Builds the level image list only once; a second call keeps the existing list. The order
        /// None, Low, Mid, Hi matches cur_level 0 to 3.
        /// </summary>
        private void InitLightLevelTheme()
        {
            if (m_LightLevelTheme == null)
            {

                // Init by "Current light level" name
                m_LightLevelTheme = new List<FrameworkElement>();
                m_LightLevelTheme.Clear();
                m_LightLevelTheme.Add(None);
                m_LightLevelTheme.Add(Low);
                m_LightLevelTheme.Add(Mid);
                m_LightLevelTheme.Add(Hi);
                DebugUtil.Info("[MainPage]::init m_LightLevelTheme end");
            }

        }

        /// <summary>
        /// Stops any running effect first, which restores cur_level on the LED, and then turns the
        /// light off. Setting Cancel to false lets the back navigation proceed.
        /// </summary>
        public void HandleBackKeyPressed(object sender, CancelEventArgs e)
        {
            // When click on Back key to stop the app, turn off the flash if necessary.
            if (ECController != null)
            {
                if (ECController.IsPlaying)
                {
                    EnableAutoFlash(false, FLASHLIGHTMENU.MENUITEM_LAST);
                }
                ECController.TurnOffLight();                
            }

            if ( e != null )
            {
                DebugUtil.Info("[MainPage]::HandleBackKeyPressed");

                e.Cancel = false;
            }
        }

        /// <summary>
        /// Builds the menu in position order, because each Set*Text call replaces or inserts at its
        /// enum index. Normal, Auto flash and SOS therefore come before Sound (3) and About (4).
        /// Normal starts active, so its item is disabled and the two effect items are enabled.
        /// </summary>
        private void InitialApplicationBar()
        {
            DebugUtil.Info("InitialApplicationBar + ");
            if ((m_ApplicationBar = new ApplicationBar()) != null)
            {
                m_ApplicationBar.IsVisible = false;
                m_ApplicationBar.IsMenuEnabled = false;

                // First item
                SetNormalText(true);
                // Second item
                SetAutoFlashText(false);
                // Third item
                SetSOSFlashText(false);

                // Sound On/Off toggle item
                string string_Sound;
                // The sound item names the action it will perform: with sound on it shows the
                // sound-off text, and MenuItemSoundOnOff_Click keeps this pattern after each
                // toggle.
                if (SoundManager.IsEnableSound)
                {
                    string_Sound = LocalizedStrings.GetResourceString("AutoTranslated_IDS_MENU_SOUND_OFF");
                }
                else
                {
                    string_Sound = LocalizedStrings.GetResourceString("AutoTranslated_IDS_MENU_SOUND_ON");
                }

				// An item whose localized string is empty or missing is left out of the menu.
				if (string_Sound != null && string_Sound.Length > 0)
				{
					ApplicationBarMenuItem menuSound = new ApplicationBarMenuItem( string_Sound );
					menuSound.Click += MenuItemSoundOnOff_Click;
					m_ApplicationBar.MenuItems.Insert((int)FLASHLIGHTMENU.MENUITEM_SOUNDSWITCH, menuSound);
				}

                // About menu
                string string_About = LocalizedStrings.GetResourceString("AutoTranslated_IDS_MENU_ABOUT");
                if (string_About != null && string_About.Length > 0)
                {
                    ApplicationBarMenuItem menuAbout = new ApplicationBarMenuItem(string_About);
                    menuAbout.Click += MenuItemAbout_Click;
                    m_ApplicationBar.MenuItems.Insert((int)FLASHLIGHTMENU.MENUITEM_LAST, menuAbout);
                }
            }

            DebugUtil.Info("InitialApplicationBar - ");
        }

        /// <summary>
        /// Created only once; pressing the bubble hides it through OnBubbleHintPressed, and
        /// ShowToolTip attaches it to LayoutRoot.
        /// </summary>
        private void InitBubbleHintStoryBoard()
        {
            // Init power button Bubble hint.
            if (PowerButtonHint != null)
                return;

            PowerButtonHint = new HTCBubbleHint(OnBubbleHintPressed);
            PowerButtonHint.SetContent(LocalizedStrings.GetResourceString("AutoTranslated_IDS_TOOLTIP_BUTTON_HINT"));
            PowerButtonHint.SetPosition(385d, HTCBubbleHint.ePostion.E_BOTTOM, 396d);
            PowerButtonHint.SetIndexPosition(60d);
        }

        /// <summary>
        /// Used only when the LED can't be used: it shows a two-line notice with no press handler
        /// and makes DisableMask visible over the page.
        /// </summary>
        private void InitBubbleHintNotSupport()
        {
            // Init notification if flashlight is not supported.
            Notification = new HTCBubbleHint(null);

            // Show notification in 2 lines
            string string_NotSupport = LocalizedStrings.GetResourceString("AutoTranslated_IDS_TOOLTIP_NOTSUPPORT");
		// The resource holds the line break as a backslash, an n and a space, which is turned into
		// a real newline; a missing string is passed on as null.
		if (string_NotSupport != null)
         string_NotSupport = string_NotSupport.Replace("\\n ", "\n");
            Notification.SetContent(string_NotSupport);
            Notification.SetPosition(400d, HTCBubbleHint.ePostion.E_TOP, 396d);

            LayoutRoot.Children.Add(Notification);
            if (DisableMask != null)
            {
                DisableMask.Visibility = Visibility.Visible;
            }
            Notification.Show(true);
        }

        /// <summary>
        /// Shows or hides the bar and its menu together; it does nothing on unsupported devices,
        /// where no bar was built.
        /// </summary>
        private void ShowApplicationBar(bool bShow)
        {
            if (m_ApplicationBar == null)
                return;

            if (bShow)
            {
                m_ApplicationBar.IsVisible = true;
                m_ApplicationBar.IsMenuEnabled = true;
            }
            else
            {
                m_ApplicationBar.IsVisible = false;
                m_ApplicationBar.IsMenuEnabled = false;
            }
        }

        /// <summary>
        /// Rebuilds the three mode items from the effect state. When no effect is playing the mode
        /// stays MENUITEM_LAST and the default branch marks Normal active. Otherwise
        /// CurrentEffectMode picks which effect item is disabled and named on the mode label. For
        /// example, SOS playing leaves Normal and Auto flash enabled, disables SOS, and shows the
        /// SOS text on the label.
        /// </summary>
        public void UpdateApplicationMenuText()
        {
            FLASHLIGHTMENU mode = FLASHLIGHTMENU.MENUITEM_LAST;

            if (ECController != null)
            {
                if (ECController.IsPlaying)
                {
                    mode = ECController.CurrentEffectMode;
                }
            }

            if (m_ApplicationBar == null)
                return;

            switch (mode)
            {
                case FLASHLIGHTMENU.MENUITEM_AUTOFLASH:
				
                    SetNormalText(false);
                    SetAutoFlashText(ECController.IsPlaying);
                    SetSOSFlashText(false);
                    SetDiscoModeText(false);
                    break;
                case FLASHLIGHTMENU.MENUITEM_SOSFLASH:
                    SetNormalText(false);
                    SetAutoFlashText(false);
                    SetSOSFlashText(ECController.IsPlaying);
                    SetDiscoModeText(false);
                    break;          
                default:
                    SetNormalText(true);
                    SetAutoFlashText(false);
                    SetSOSFlashText(false);
                    SetDiscoModeText(false);
                    break;
            }
        }

        /// <summary>
        /// Starts or stops a flash effect and returns true only when ECController exists; the menu
        /// text is updated in either case. The running effect is always stopped first, so switching
        /// from Auto flash to SOS goes through Stop, a mode change and Play.
        /// </summary>
        public bool EnableAutoFlash(bool bEnable, FLASHLIGHTMENU mode)
        {
            bool bResult = false; if (ECController != null)
            {
                ECController.Stop();
                if (bEnable == true)
                {
                    // MENUITEM_LAST keeps whatever mode ECController already holds.
                    if (FLASHLIGHTMENU.MENUITEM_LAST != mode)
                    {
                        ECController.CurrentEffectMode = mode;
                    }

                    // Before Play Disco, Force Pause animation effect.
                    // To prevent conflict with Pattern Timer.
                    if (m_MainStory != null && m_MainStory.IsPlaying == true)
                    {
                        // At level 0 the storyboard is stopped outright; at a lit level it is
                        // paused instead.
                        if (cur_level == 0)
                        {
                            m_MainStory.Stop();
                        }
                        else
                        {
                            m_MainStory.Pause();
                        }
                        DebugUtil.Info("[MainPage]::EnableAutoFlash Force to Pause animation before effect");
                    }

                    // Any mode setting require LED ON at HIGH level
                    if (cur_level == 0)
                    {
                        // From off, the effect runs at the high level: cur_level becomes
                        // CURRENT_HIGH_VALUE, the matching level image is shown, and the LED and
                        // saved DefaultLevel follow. A failed SetLEDState leaves DefaultLevel
                        // unchanged, but the effect still plays.
                        cur_level = (int)LEDLevel.CURRENT_HIGH_VALUE;
                        ShowFlashLightOffState(false, cur_level);
                        bool bSetOn = ECController.SetLEDState((LEDLevel)cur_level);
                        if (bSetOn == false)
                        {
                            DebugUtil.Error("[MainPage]::HandleSOSFlashMenu_Click Failed to Set LED State : " + cur_level.ToString());
                        }
                        else
                        {
                            ECController.DefaultLevel = (LEDLevel)cur_level;
                        }

                        // Reset  OFF -> SOS(or Disco) -> OFF -> NORMAL, OFF at cur_level.
                        m_bResetNormalModeFlag = true;
                    }

                    ECController.Play();
                }
                else
                {
                    // Stopping restores the LED to cur_level through DisableAutoFlashMode.
                    DisableAutoFlashMode();
                }
                bResult = true;
            }

            UpdateApplicationMenuText();

            return bResult;
        }

        /// <summary>
        /// Puts the LED back at cur_level after an effect ends and shows the matching image, or the
        /// off image when cur_level is 0. If SetLEDState fails, the UI is left as it was.
        /// </summary>
        private void DisableAutoFlashMode()
        {
            if (ECController == null)
                return;
                
            // Restore the flag to indicate current level.
            bool bOnSuccess = ECController.SetLEDState((LEDLevel)cur_level);
            if (bOnSuccess == false)
            {
                DebugUtil.Error("[LEDFlashController]::DisableAutoFlashMode Reset failed");
                return;
            }
            bool bOff = (cur_level == 0);

            DebugUtil.Info("[MainPage]::DisableAutoFlashMode Reset Theme after stop timer");
            // Show the light off state
            ShowFlashLightOffState(bOff, cur_level);
            DebugUtil.Info("[MainPage]::DisableAutoFlashMode Disable Auto Flag : " + cur_level.ToString() + ", off:" + bOff.ToString());
        }

        #region Applicaiton Bar option related
        /// <summary>
        /// Returning to normal only stops a running effect, which restores cur_level on the LED;
        /// the clicked item is then disabled because normal is now active.
        /// </summary>
        private void HandleNormalMode_Click(object sender, EventArgs e)
        {
            ApplicationBarMenuItem item = sender as ApplicationBarMenuItem;

            if (ECController == null)
                return;

            if (ECController.IsPlaying)
            {
                EnableAutoFlash(false, FLASHLIGHTMENU.MENUITEM_LAST);
            }

            if (item != null)
            {
                item.IsEnabled = false;
            }

            return;
        }

        /// <summary>
        /// Toggles SOS: if SOS is already playing it is stopped; otherwise it is started and its
        /// item disabled. If the effect had lifted the light from off (m_bResetNormalModeFlag),
        /// cur_level and DefaultLevel go back to 0 before stopping, so DisableAutoFlashMode turns
        /// the LED off and shows the off image.
        /// </summary>
        private void HandleSOSFlashMenu_Click(object sender, EventArgs e)
        {
            ApplicationBarMenuItem item = sender as ApplicationBarMenuItem;

            if (ECController == null)
                return;

            if (ECController.IsPlaying && ECController.CurrentEffectMode == FLASHLIGHTMENU.MENUITEM_SOSFLASH)
            {
                if (m_bResetNormalModeFlag == true)
                {
                    cur_level = 0;
                    ECController.DefaultLevel = (LEDLevel)cur_level;
                    m_bResetNormalModeFlag = false;
                }
                EnableAutoFlash(false, FLASHLIGHTMENU.MENUITEM_LAST);
                if (item != null)
                {
                    item.IsEnabled = true;
                }
                return;
            }

            EnableAutoFlash(true, FLASHLIGHTMENU.MENUITEM_SOSFLASH);
            if (item != null)
            {
                item.IsEnabled = false;
            }

            // App.IdleDetection is called with false, the same call OnPowerButtonClick makes for
            // any lit level.
            App.IdleDetection(false);

        }

        /// <summary>
        /// The same toggle as HandleSOSFlashMenu_Click, applied to the auto flash mode.
        /// </summary>
        private void HandleAutoFlashMenu_Click(object sender, EventArgs e)
        {

            ApplicationBarMenuItem item = sender as ApplicationBarMenuItem;

            if (ECController == null)
                return;

            if (ECController.IsPlaying && ECController.CurrentEffectMode == FLASHLIGHTMENU.MENUITEM_AUTOFLASH)
            {
                if (m_bResetNormalModeFlag == true)
                {
                    cur_level = 0;
                    ECController.DefaultLevel = (LEDLevel)cur_level;
                    m_bResetNormalModeFlag = false;
                }
                EnableAutoFlash(false, FLASHLIGHTMENU.MENUITEM_LAST);
                if (item != null)
                {
                    item.IsEnabled = true;
                }
                return;
            }

            EnableAutoFlash(true, FLASHLIGHTMENU.MENUITEM_AUTOFLASH);
            if (item != null)
            {
                item.IsEnabled = false;
            }

            App.IdleDetection(false); 
            
        }

        /// <summary>
        /// Flips the global sound flag, stores it when storage is available, and relabels the item
        /// with the opposite action. A sender that is not a menu item changes nothing.
        /// </summary>
        private void MenuItemSoundOnOff_Click(object sender, EventArgs e)
        {
            ApplicationBarMenuItem item = sender as ApplicationBarMenuItem; 
            if (item == null)
                return;

            SoundManager.IsEnableSound = !SoundManager.IsEnableSound; 

            if (ISSManager != null)
            { 
                ISSManager.SetSoundSetting(SoundManager.IsEnableSound);  
            } 

            if (SoundManager.IsEnableSound)
            {
                item.Text = LocalizedStrings.GetResourceString("AutoTranslated_IDS_MENU_SOUND_OFF");
            }
            else
            {
                item.Text = LocalizedStrings.GetResourceString("AutoTranslated_IDS_MENU_SOUND_ON");
            }
        }

        /// <summary>
        /// Opens the About page through the Navigator; a missing Navigator counts as a failure and
        /// is only logged.
        /// </summary>
        private void MenuItemAbout_Click(object sender, EventArgs e)
        {
            bool bResult = false;

            if (NavController != null)
            {
                bResult = NavController.NavigateAboutBox();
            }

            if (bResult == false)
            {
                DebugUtil.Error("[MainPage]::MenuItemAbout_Click Failed to launch vendor About Box");
            }

        }
        #endregion

        #region Application Menu change related

        /// <summary>
        /// Replaces the menu item at the enum's index with a fresh item. The old item is removed if
        /// present, and the new one gets the handler only when enabled, so a disabled item carries
        /// no handler and repeated calls never stack handlers. Example: with five items, index 2 is
        /// removed (four left) and the new item is inserted back at 2. If the menu is shorter than
        /// the index the item is appended instead, and an empty text leaves the menu unchanged.
        /// </summary>
        private void SetMenuItemText(FLASHLIGHTMENU item, string MenuText, EventHandler handler, bool bEnable)
        {
            if (m_ApplicationBar == null)
                return;

            if (MenuText != null && MenuText.Length > 0)
            {
                int index = (int)item;

                if (index < m_ApplicationBar.MenuItems.Count ) 
                    m_ApplicationBar.MenuItems.RemoveAt(index);

                ApplicationBarMenuItem newMenuItem = new ApplicationBarMenuItem(MenuText);
                if (newMenuItem == null)
                {
                    DebugUtil.Fatal("[MainPage]::SetMenuItemText Failed to init menuItem");
                    return;
                }
                if (bEnable && handler != null)
                {
                    newMenuItem.Click += handler;
                }
                newMenuItem.IsEnabled = bEnable;

                if (index <= m_ApplicationBar.MenuItems.Count)
                {
                    m_ApplicationBar.MenuItems.Insert(index, newMenuItem);
                }
                else
                {
                    DebugUtil.Info("[MainPage]::Invalid Range: {0}, add menu item {1} instead", m_ApplicationBar.MenuItems.Count.ToString(), MenuText);
                    m_ApplicationBar.MenuItems.Add(newMenuItem);
                }
            }
        }

        /// <summary>
        /// Writes the mode name into both label texts, keeping the old text when the name is empty.
        /// It shows or hides Mode_Label and Mode_Label_None together, setting visibility only when
        /// one of the two, used as the check, differs.
        /// </summary>
        private void UpdateModeLabel(string Label, bool bShow)
        {
            if(!string.IsNullOrEmpty(Label))
            {
                Mode_Text.Text = Label;
                Mode_Text_None.Text = Label;

            }
            if (bShow == false)
            {
                if (Visibility.Collapsed != Mode_Label_None.Visibility)
                {
                    Mode_Label_None.Visibility =  Visibility.Collapsed;
                    Mode_Label.Visibility =  Visibility.Collapsed;
                }
            }
            else
            {
                if (Mode_Label.Visibility != Visibility.Visible)
                {
                    Mode_Label.Visibility = Visibility.Visible;
                    Mode_Label_None.Visibility = Visibility.Visible;
                }
            }
        }
        /// <summary>
        /// The Normal item is enabled only while normal mode is not active; entering normal mode
        /// also hides the mode label.
        /// </summary>
        internal void SetNormalText(bool bNormalOn)
        {

            string string_ManualOn = LocalizedStrings.GetResourceString("AutoTranslated_IDS_MENU_MANUAL_ON");
            if (string_ManualOn != null && string_ManualOn.Length > 0)
            {
                SetMenuItemText(FLASHLIGHTMENU.MENUITEM_NORMAL, string_ManualOn, HandleNormalMode_Click, !bNormalOn);
            }

            if (bNormalOn)
            {
                UpdateModeLabel(string_ManualOn, false);
            }

        }

        /// <summary>
        /// The auto flash item is disabled while auto flash runs, and its name is then shown on the
        /// mode label. Turning the effect off leaves hiding the label to SetNormalText.
        /// </summary>
        internal void SetAutoFlashText(bool bAutoFlashOn)
        {
            string string_AutoFlashOn = LocalizedStrings.GetResourceString("AutoTranslated_IDS_MENU_AUTO_FLASH_ON");
		if (string_AutoFlashOn != null && string_AutoFlashOn.Length > 0)
            {
                SetMenuItemText(FLASHLIGHTMENU.MENUITEM_AUTOFLASH, string_AutoFlashOn, HandleAutoFlashMenu_Click, !bAutoFlashOn);

                if (bAutoFlashOn)
                {
                    UpdateModeLabel(string_AutoFlashOn, true);
                }
                
            }
        }

        /// <summary>
        /// Works like SetAutoFlashText, for the SOS item.
        /// </summary>
        internal void SetSOSFlashText(bool bSOSFlashOn)
        {
            string string_SOSOn = LocalizedStrings.GetResourceString("AutoTranslated_IDS_MENU_SOS_ON");
		if (string_SOSOn != null && string_SOSOn.Length > 0)
            {
                SetMenuItemText(FLASHLIGHTMENU.MENUITEM_SOSFLASH, string_SOSOn, HandleSOSFlashMenu_Click, !bSOSFlashOn);
                if (bSOSFlashOn)
                {
                    UpdateModeLabel(string_SOSOn, true);
                }
            }
        }

        internal void SetDiscoModeText(bool bDiscoOn)
        {
        }
        #endregion
        /// <summary>
        /// With bShow true it shows the off image (None) and hides every level image and
        /// Mode_Label; with false it shows only the image at nlevel. Example: nlevel 2 with bShow
        /// false makes Mid visible at full opacity and collapses Low, Hi and None. The list is
        /// built on demand if it is empty.
        /// </summary>
        internal void ShowFlashLightOffState(bool bShow, int nlevel)
        {
            if (m_LightLevelTheme == null || m_LightLevelTheme.Count <= 0)
            {
                DebugUtil.Info("[MainPage]::m_LightLevelTheme is nil");
                InitLightLevelTheme();
            }
            DebugUtil.Tickcount("[MainPage]::ShowFlashLightOffState : " + nlevel.ToString() + "/" + m_LightLevelTheme.Count.ToString());

            // Update other items
            for (int i = 1; i < m_LightLevelTheme.Count; i++)
            {
                // Index 0 (None) is handled after the loop; a level of 0 matches no index here, so
                // all three level images collapse.
                if (nlevel == i && bShow == false)
                {
                    m_LightLevelTheme.ElementAt(i).Visibility = Visibility.Visible;
                    m_LightLevelTheme.ElementAt(i).Opacity = 1.0;

                    // Not to update UI when touch down, It may cause flicking
                    if (Mode_Label_None.Visibility == Visibility.Visible)
                    {
                        Mode_Label.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    m_LightLevelTheme.ElementAt(i).Visibility = Visibility.Collapsed;
                }
            }

            // Update None
            if (bShow == true)
            {
                None.Visibility = Visibility.Visible;
                Mode_Label.Visibility = Visibility.Collapsed;
                None.Opacity = 1.0;
            }
            else
            {
                None.Visibility = Visibility.Collapsed;
            }
        }

        #region UI Event Handler
        /// <summary>
        /// Advances the light one step and applies it: the animation, click sound, LED level, saved
        /// DefaultLevel and idle detection all follow the new cur_level. With four states the cycle
        /// is 0, 1, 2, 3, 0: from 3 the increment reaches 4, which equals the marker count minus
        /// one, so it wraps to 0. A press while an effect plays stops the effect and forces the
        /// light off.
        /// </summary>
        private void OnPowerButtonClick(object sender, RoutedEventArgs e)
        {
            if (ECController != null)
            {
                DebugUtil.Info("[MainPage]::OnPowerButtonClick On Click : " + cur_level.ToString() + "/" + m_ThemeMarker.Count.ToString());
                //Indicate the next state
                if (++cur_level >= (m_ThemeMarker.Count - 1))
                {
                    // 0 : off, 1~3: level
                    cur_level = 0;
                }
                // Indicate current state
                bool bPlaying = ECController.IsPlaying;

                // Stopping the effect restores the old level first; cur_level is then forced to 0,
                // so the press always ends in off.
                if (bPlaying)
                {
                    EnableAutoFlash(false, FLASHLIGHTMENU.MENUITEM_LAST);
                    cur_level = 0;
                }

                // No sound plays during InitDefaultLight's replayed press; the level value is cast
                // to pick the sound effect.
                if ( m_bIsInitLevel )
                    SoundManager.GetInstance().PlaySound((SoundManager.EffectType)cur_level);

                // The animation runs from marker cur_level to the next one; for example, level 1
                // plays "Low" to "Mid" and off plays "BEGIN" to "Low".
                if (cur_level == 0 || bPlaying == false)
                {
                    PlayLightLevel(cur_level, cur_level + 1);
                }
                else if ( bPlaying == true && cur_level == 0)
                {
                    ShowFlashLightOffState(true, cur_level);
                    SetAutoFlashText(bPlaying);
                }

                // InitDefaultLight reads this saved DefaultLevel back after a resume; it is
                // updated only when the LED accepted the level.
                bool bSetOn = ECController.SetLEDState((LEDLevel)cur_level);
                if (bSetOn == false)
                {
                    DebugUtil.Error("[MainPage]::OnPowerButtonClick Failed to Set LED State : " + cur_level.ToString());
                }
                else
                {
                    ECController.DefaultLevel = (LEDLevel)cur_level;

                    DebugUtil.Info("[MainPage]::OnPowerButtonClick set ECController default level : " + cur_level.ToString());
                }
            }
            // This also runs without ECController, using the unchanged level.
            if (cur_level != 0){ 
                App.IdleDetection(false);
            }
            else App.IdleDetection(true);


            // Any press dismisses the hint and, through ShowToolTip, stores that it was seen.
            if ( PowerButtonHint != null)
                ShowToolTip(false);
        }

        /// <summary>
        /// Attaches and shows PowerButtonHint, or hides and detaches it; IsToolTipShow makes
        /// repeated calls with the same value do nothing. Hiding also saves the dismissal, and
        /// OnLoaded shows the hint only while QueryBubbleHintSetting returns false.
        /// </summary>
        private void ShowToolTip(bool bShow)
        {
            if (PowerButtonHint == null)
            {
                DebugUtil.Error("[MainPage]::Power button Bubble was not attached");
                return;
            }
            if (bShow == true && IsToolTipShow == false)
            {
                DebugUtil.Info("[MainPage]::ShowToolTip " + bShow.ToString());
                IsToolTipShow = true;
                LayoutRoot.Children.Add(PowerButtonHint);
                PowerButtonHint.Show(true);
            }
            else if (bShow == false && IsToolTipShow == true)
            {
                DebugUtil.Info("[MainPage]::ShowToolTip " + bShow.ToString());
                IsToolTipShow = false;
                PowerButtonHint.Show(false);
                LayoutRoot.Children.Remove(PowerButtonHint);


                // Remember setting to isolated storage.
                if (ISSManager != null)
                {
                    ISSManager.SavePowerButtonHintSetting();
                }
            }
        }

        /// <summary>
        /// Plays the storyboard between two markers chosen by index and requires 0 &lt;= from &lt;
        /// to &lt; marker count. With the five markers, every power level from 0 to 3 gives a valid
        /// pair. Bad input and any exception are logged, and nothing plays.
        /// </summary>
        private void PlayLightLevel(int from, int to)
        {
            try
            {
                if (m_MainStory != null && m_MainStory.IsAttached == false)
                {
                    DebugUtil.Error("[MainPage]::PlayLightLevel m_MainStory not attached");
                    return;
                }

                if (m_ThemeMarker != null && m_ThemeMarker.Count <= 0)
                {
                    DebugUtil.Error("[MainPage]::PlayLightLevel m_ThemeMarker is empty");
                    return;
                }

                if (from < 0 || from >= m_ThemeMarker.Count
                    || to <= from || to >= m_ThemeMarker.Count)
                {
                    DebugUtil.Error("[MainPage]::PlayLightLevel invalid arugument : " + from.ToString() + "," + to.ToString());
                    return;
                }

                DebugUtil.Info("[MainPage]::PlayLightLevel from : " + m_ThemeMarker.ElementAt(from) + " to: " + m_ThemeMarker.ElementAt(to));
                m_MainStory.Play(m_ThemeMarker.ElementAt(from), m_ThemeMarker.ElementAt(to));

            }
            catch (Exception e)
            {
                DebugUtil.Fatal("[MainPage]::PlayLightLevel " + e.ToString());
            }
        }

        /// <summary>
        /// Pressing the bubble hides it the same way a power press does.
        /// </summary>
        private void OnBubbleHintPressed(object sender, EventArgs e)
        {
            ShowToolTip(false);
        }

        /// <summary>
        /// Sets the page to off: cur_level becomes 0, the off image is shown, and the menu is
        /// rebuilt from the effect state. It does not call SetLEDState, so the next power press
        /// starts again at level 1.
        /// </summary>
        public void NotifyLEDOffTimeOut()
        {
            cur_level = 0;
            ShowFlashLightOffState(true, cur_level);
            UpdateApplicationMenuText();
        }
        #endregion

    }
}
