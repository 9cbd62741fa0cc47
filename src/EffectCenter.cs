/*
 * Plays light patterns on the LED. Each Pattern holds a looping list of level-and-duration steps.
 * EffectCenter applies the current step and then arms a dispatcher timer for that step's duration;
 * the timer's tick calls Play again for the next step. Converter builds the two built-in
 * sequences, and LoadEffects registers them by menu item; a mode must be selected through
 * CurrentEffectMode before Play does anything. Phone deactivation and activation save and restore
 * the default level and the selected mode in PhoneApplicationService state, and the "Resume" flag
 * set on restore tells pages to relight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Phone.Shell;


namespace EvroVo
{
    public class Converter
    {
        /// <summary>
        /// Builds a two-step blink: on, then off, each step AutoFlashPeriod (500 ms) long, which
        /// gives a one-second cycle.
        /// </summary>
        public static List<LEDOP> LoadPeriodicalEffect(string XMLConfig)
        {
            LEDOP onUnit;
            // DEFAULT_VALUE is a marker that Play replaces with EffectCenter's DefaultLevel when
            // it applies the step, so the blink follows the chosen brightness.
            onUnit.level = LEDCOMAdapter.LEDLevel.DEFAULT_VALUE;
            onUnit.Duration = new TimeSpan(0, 0, 0, 0, EffectCenter.AutoFlashPeriod);

            LEDOP offUnit;
            offUnit.level = LEDCOMAdapter.LEDLevel.CURRENT_OFF_VALUE;
            offUnit.Duration = new TimeSpan(0, 0, 0, 0, EffectCenter.AutoFlashPeriod);

            List<LEDOP> PeriodSeq = new List<LEDOP>();
            PeriodSeq.Add(onUnit);
            PeriodSeq.Add(offUnit);

            return PeriodSeq;
        }


        /// <summary>
        /// Builds one SOS cycle of 18 steps in three groups: three 500 ms flashes, three 1500 ms
        /// flashes, then three 500 ms flashes. Gaps inside a group are 500 ms, each of the first
        /// two groups ends with 1500 ms off, and the cycle ends with a 4000 ms pause. The groups
        /// take 4000 + 7000 + 6500 = 17500 ms per cycle.
        /// </summary>
        public static List<LEDOP> LoadSOSEffect(string XMLConfig)
        {
            LEDOP OnShortUnit, OffShortUnit, OffWhiteSpaceUnit, OffLongUnit, OnLongUnit;

            OffShortUnit.level = LEDCOMAdapter.LEDLevel.CURRENT_OFF_VALUE;
            OffShortUnit.Duration = new TimeSpan(0, 0, 0, 0, 500);

            OffLongUnit.level = LEDCOMAdapter.LEDLevel.CURRENT_OFF_VALUE;
            OffLongUnit.Duration = new TimeSpan(0, 0, 0, 0, 1500);

            OffWhiteSpaceUnit.level = LEDCOMAdapter.LEDLevel.CURRENT_OFF_VALUE;
            OffWhiteSpaceUnit.Duration = new TimeSpan(0, 0, 0, 0, 4000);

            OnShortUnit.level = LEDCOMAdapter.LEDLevel.DEFAULT_VALUE;
            OnShortUnit.Duration = new TimeSpan(0, 0, 0, 0, 500);

            List<LEDOP> SOSSeq = new List<LEDOP>();

            OnLongUnit.level = LEDCOMAdapter.LEDLevel.DEFAULT_VALUE;
            OnLongUnit.Duration = new TimeSpan(0, 0, 0, 0, 1500);

            SOSSeq.Add(OnShortUnit);
            SOSSeq.Add(OffShortUnit);
            SOSSeq.Add(OnShortUnit);
            SOSSeq.Add(OffShortUnit);
            SOSSeq.Add(OnShortUnit);
            SOSSeq.Add(OffLongUnit);

            SOSSeq.Add(OnLongUnit);
            SOSSeq.Add(OffShortUnit);
            SOSSeq.Add(OnLongUnit);
            SOSSeq.Add(OffShortUnit);
            SOSSeq.Add(OnLongUnit);
            SOSSeq.Add(OffLongUnit);

            SOSSeq.Add(OnShortUnit);
            SOSSeq.Add(OffShortUnit);
            SOSSeq.Add(OnShortUnit);
            SOSSeq.Add(OffShortUnit);
            SOSSeq.Add(OnShortUnit);
            SOSSeq.Add(OffWhiteSpaceUnit);

            return SOSSeq;
        }

    }


    /// <summary>
    /// Acts as both the collection and its own enumerator. GetEnumerator returns this object, so
    /// every caller shares one position and one repeat counter. Unlike a standard enumerator, it
    /// starts on the first step (index 0), which is why Play reads Current before it calls
    /// MoveNext.
    /// </summary>
    public class Pattern : System.Collections.IEnumerable, System.Collections.Generic.IEnumerator<LEDOP>
    {
        /// <summary>
        /// Repeat count meaning "loop forever"; MoveNext never decrements a counter that holds this
        /// value.
        /// </summary>
        public const uint INF_LOOP = 0xffffffff;

        public LEDTimeOutDetection LEDTimeOut
        {
            get
            {
                return TimeOutDetection;
            }

            set
            {
                TimeOutDetection = value;
            }
        }

        public EvroVo.MainPage.FLASHLIGHTMENU Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        /// <summary>
        /// Write-only. It sets both the configured count and the live counter, so a new count takes
        /// effect at once instead of only after Reset.
        /// </summary>
        public UInt32 REPEAT
        {
            set
            {
                Repeat = value;
                Remain = value;
            }
        }

        protected EvroVo.MainPage.FLASHLIGHTMENU name = EvroVo.MainPage.FLASHLIGHTMENU.MENUITEM_LAST;
        protected UInt32 Repeat = INF_LOOP;
        /// <summary>
        /// Number of wraps back to the first step still allowed; MoveNext counts it down and Reset
        /// refills it from Repeat.
        /// </summary>
        private UInt32 Remain = INF_LOOP;

        protected List<LEDOP> Sequence;

        protected int CurrentOPIdx;



        protected LEDTimeOutDetection TimeOutDetection;

        public Pattern(EvroVo.MainPage.FLASHLIGHTMENU PatternName, IList<LEDOP> PatternSeq)
        {
            name = PatternName;
            // Copies the incoming list, so later changes to the caller's list do not alter the
            // pattern.
            Sequence = new List<LEDOP>(PatternSeq);
        }

        #region IEnumerator implementation

        object System.Collections.IEnumerator.Current
        {
            get
            {
                EvroVo.DebugUtil.Info("Current 2");
                return Current;
            }
        }

        public LEDOP Current
        {
            get
            {
                // Index 0 is valid from construction. Once the index is past the last step, for
                // example after MoveNext has returned false, List indexing throws.
                return Sequence[CurrentOPIdx];
            }
        }


        public void Reset()
        {
            CurrentOPIdx = 0;
            Remain = Repeat;
        }

        /// <summary>
        /// Advances one step. Stepping past the last step wraps back to 0 while Remain is above
        /// zero, and each wrap uses up one repeat unless Remain is INF_LOOP. Example with REPEAT =
        /// 1 and a two-step list: the index goes 0, 1, then wraps to 0 (Remain 1 to 0), then 1, and
        /// the next call returns false.
        /// </summary>
        public bool MoveNext()
        {
            ++CurrentOPIdx;

            if (CurrentOPIdx < 0 || Sequence.Count <= CurrentOPIdx)
            {
                if (Sequence.Count == CurrentOPIdx && Remain > 0)
                {
                    CurrentOPIdx = 0;

                    if (INF_LOOP != Remain)
                    {
                        --Remain;
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }


        #endregion


        #region System.Collections.Generic.IEnumerable<LEDOP> Members

        public IEnumerator<LEDOP> GetEnumerator()
        {
            // Returns this same instance rather than a fresh enumerator, so enumerating a Pattern
            // never rewinds it; Reset must be called explicitly.
            return this;
        }

        #endregion




        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion


        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }



    public class EffectCenter
    {
        /// <summary>
        /// Length in milliseconds of each auto-flash step; it is also the timer's starting
        /// interval.
        /// </summary>
        internal const int AutoFlashPeriod = 500;


        private Navigator.WigetInterface WigetInterface
        {
            get
            {
                // Resolved on every access from the running application, so it is null when
                // Application.Current is not an App.
                App cApp = System.Windows.Application.Current as App;

                if (null != cApp)
                {
                    return cApp.WigetInterface;
                }

                return null;
            }

        }

        private MainPage CurrentLayout
        {
            get
            {
                if (null != WigetInterface && null != WigetInterface.Navigator)
                {
                    return WigetInterface.Navigator.MainPage;
                }

                return null;
            }
        }

        public bool IsPlaying
        {
            get
            {
                // True only while the step timer is armed; after Stop it stays false until Play
                // starts the timer again.
                return null != AutoFlashTimer && AutoFlashTimer.IsCounting;
            }
        }


        public bool IsLEDCompatible
        {
            get
            {
                bool bRet = false;

                if (null != WigetInterface && null != ledController)
                {
                    int nCompatible = 0;
                    // The result is cached in the "LEDCompatible" setting, but only a positive
                    // probe is stored. An incompatible device is therefore probed again on every
                    // read, while a stored nonzero value skips the probe.
                    bool bKeyExisted = WigetInterface.ISSManager.QueryIntSetting("LEDCompatible", out nCompatible);

                    if (false == bKeyExisted)
                    {
                        bRet = ledController.IsLEDCompatible();

                        if (true == bRet)
                        {
                            WigetInterface.ISSManager.SetIntSetting("LEDCompatible", 1);
                        }
                    }
                    else if (0 != nCompatible)
                    {
                        bRet = true;
                    }
                }

                return bRet;
            }
        }


        public LEDCOMAdapter.LEDLevel DefaultLevel
        {
            get
            {
                return default_level;
            }

            set
            {
                default_level = value;
            }
        }

        /// <summary>
        /// Brightness used for steps marked DEFAULT_VALUE and by Resume; it starts low and becomes
        /// off after an LED timeout.
        /// </summary>
        private LEDCOMAdapter.LEDLevel default_level = LEDCOMAdapter.LEDLevel.CURRENT_LOW_VALUE;


        public EffectCenter()
        {
            InitializedLEDController();

            Effects = new System.Collections.Generic.Dictionary<EvroVo.MainPage.FLASHLIGHTMENU, Pattern>();

            // The timer's Tick runs ProcessDispatchTimerEvent, which re-enters Play; the timer
            // stays stopped until Play starts it.
            AutoFlashTimer = new ClsDispatchTimer(ProcessDispatchTimerEvent, new TimeSpan(0, 0, 0, 0, AutoFlashPeriod));

        }


        private void InitializedLEDController()
        {
            ledController = new LEDFlashController(this );
        }


        /// <summary>
        /// Registers the two built-in patterns, keyed by their menu items. A second call throws,
        /// because AddEffectMode uses Dictionary.Add and the keys repeat.
        /// </summary>
        public void LoadEffects()
        {
            List<LEDOP> xPeriodSeq = Converter.LoadPeriodicalEffect("");
            Pattern xPeriodPattrn = new Pattern(EvroVo.MainPage.FLASHLIGHTMENU.MENUITEM_AUTOFLASH, xPeriodSeq);

            AddEffectMode(xPeriodPattrn);

            List<LEDOP> xSOSSeq = Converter.LoadSOSEffect("");
            Pattern xSOSPattrn = new Pattern(EvroVo.MainPage.FLASHLIGHTMENU.MENUITEM_SOSFLASH, xSOSSeq);
            // Only the SOS pattern turns LED timeout detection off. Play passes this setting to
            // the controller, and Stop restores Enabled.
            xSOSPattrn.LEDTimeOut = LEDTimeOutDetection.Disabled;

            AddEffectMode(xSOSPattrn);
        }


		/// <summary>
		/// Returns false for null. A pattern whose Name is already registered makes Dictionary.Add
		/// throw ArgumentException instead of returning false.
		/// </summary>
		public bool AddEffectMode(Pattern p)
        {
            bool bAdded = true;

            if (null == p)
            {
                bAdded = false;
            }
            else
            {
                Effects.Add(p.Name, p);
            }


            return bAdded;
        }

        public MainPage.FLASHLIGHTMENU CurrentEffectMode
        {
            get
            {
                if (null == CurrentPattern)
                {
                    return MainPage.FLASHLIGHTMENU.MENUITEM_LAST;
                }

                return CurrentPattern.Name;

            }
            set
            {
                // TryGetValue writes directly into CurrentPattern, so an unknown mode sets it to
                // null. The getter then reports MENUITEM_LAST, and Play refuses to start.
                if (true == Effects.TryGetValue(value, out CurrentPattern))
                {
                    if (null != CurrentPattern)
                    {
                        // The iterator is the pattern object itself and is not rewound here, so
                        // reselecting a pattern continues from its current position unless Stop
                        // has reset it.
                        OPIterator = CurrentPattern.GetEnumerator();
                        DebugUtil.Info("[EffectCenter]:: Pattern Name: [" + CurrentPattern.Name + "] is selected Default: " + default_level );

                    }

                }
            }
        }



        public System.Collections.Generic.List<MainPage.FLASHLIGHTMENU> ListAllEffects()
        {
            // The result stays null only when the dictionary is missing; otherwise the keys come
            // in the dictionary's enumeration order.
            System.Collections.Generic.List<MainPage.FLASHLIGHTMENU> ListEff = null;

            if (null != Effects)
            {
                ListEff = new System.Collections.Generic.List<MainPage.FLASHLIGHTMENU>();
                foreach (KeyValuePair<MainPage.FLASHLIGHTMENU, Pattern> PatternEntry in Effects)
                {
                    ListEff.Add(PatternEntry.Key);
                }
            }

            return ListEff;
        }


        /// <summary>
        /// Applies one step and schedules the next. It sets the LED to the current step's level,
        /// reports the new state to the page, advances the iterator, and restarts the timer with
        /// the applied step's duration; the timer's tick then calls Play again. For the blink
        /// pattern this gives on for 500 ms, off for 500 ms, repeating. Returns false when there is
        /// no controller, no selected mode, or a failed LED call; after a failure the iterator
        /// stays on the same step.
        /// </summary>
        public bool Play()
        {
            bool bOpFinish = true;

            if (null == ledController)
            {
                bOpFinish = false;
            }
            else if (MainPage.FLASHLIGHTMENU.MENUITEM_LAST == CurrentEffectMode)
            {
                bOpFinish = false;
                DebugUtil.Error("[EffectCenter]::Play() didn't specify effect pattern yet");
            }
            else
            {

                // Only a Disabled setting is pushed to the controller; for other patterns the
                // controller keeps whatever setting it already has.
                if (null != CurrentPattern && LEDTimeOutDetection.Disabled == CurrentPattern.LEDTimeOut)
                {
                    ledController.LEDTIMEOUT = CurrentPattern.LEDTimeOut;
                }

                if (null != OPIterator)
                {
                    LEDOP Unit = OPIterator.Current;

                    // Steps marked DEFAULT_VALUE take the current DefaultLevel, so a brightness
                    // change made while a pattern plays affects its later on-steps.
                    if (LEDCOMAdapter.LEDLevel.DEFAULT_VALUE == Unit.level)
                    {
                        bOpFinish = ledController.SetLEDState(default_level);
                    }
                    else
                    {
                        bOpFinish = ledController.SetLEDState(Unit.level);
                    }

                    if (true == bOpFinish)
                    {
                        NotifyUILightState(ledController.LedOn, ledController.LightLevel);

                        // The built-in patterns keep the default INF_LOOP repeat, so after the
                        // last step MoveNext keeps wrapping to the first one.
                        OPIterator.MoveNext();

                        // Start(period) stops the timer, sets its interval to this step's duration
                        // and starts it again, so the step just applied lasts that long before the
                        // next tick.
                        AutoFlashTimer.Start(Unit.Duration);
                        DebugUtil.Info("[EffectCenter]::StartTimer AutoFlash Start");
                    }
                }
            }

            return bOpFinish;

        }



        public void Stop()
        {
            // Stops the step timer, rewinds the pattern to its first step with its repeat count
            // refilled, and restores LED timeout detection. The light itself is not switched off
            // here.
            if (null != AutoFlashTimer  &&  true == AutoFlashTimer.IsCounting)
            {
                AutoFlashTimer.Stop();
                DebugUtil.Info("[EffectCenter]::StopTimer AutoFlash End");
            }

            if (null != OPIterator)
            {
                OPIterator.Reset();
            }

            if (LEDTimeOutDetection.Enabled != ledController.LEDTIMEOUT)
            {
                ledController.LEDTIMEOUT = LEDTimeOutDetection.Enabled;
            }
        }


        public void Resume()
        {
            // When the app has opened a browser, the light is not switched back on.
            if (true == App.HadOpenBrowser())
            {
                DebugUtil.Reg("[EffectCenter]::Resume is skiped");
            }
            else
            {
                // A DefaultLevel of off, as set after an LED timeout, leaves the light dark on
                // resume.
                if (LEDCOMAdapter.LEDLevel.CURRENT_OFF_VALUE != DefaultLevel)
                {
                    bool success = SetLEDState(DefaultLevel);

                    if (false == success)
                    {
                        DebugUtil.Error("[EffectCenter]::Resume failed to recover light");
                    }
                    else
                    {
                        // Idle detection is turned off only after the light has come back on; the
                        // deactivation handler turns it on again.
                        App.IdleDetection(false);
                    }
                }
            }
        }


        /// <summary>
        /// Stores DefaultLevel and the selected mode for RestoreStatus. Each entry is removed
        /// before it is added, because adding a key that already exists to the state dictionary
        /// throws.
        /// </summary>
        private void SaveStatus()
        {
            if (true == PhoneApplicationService.Current.State.ContainsKey("ResumeLevel"))
            {
                PhoneApplicationService.Current.State.Remove("ResumeLevel");
            }
            PhoneApplicationService.Current.State.Add("ResumeLevel", DefaultLevel);


            if (true == PhoneApplicationService.Current.State.ContainsKey("ResumeEffect"))
            {
                PhoneApplicationService.Current.State.Remove("ResumeEffect");
            }
            PhoneApplicationService.Current.State.Add("ResumeEffect", CurrentEffectMode);

            DebugUtil.Reg("[EffectCenter]::RestoreStatus, level : {0}, pattern:  {1}", ((int)DefaultLevel).ToString(), ((int)CurrentEffectMode).ToString());
        }


        /// <summary>
        /// Runs on activation. It raises the "Resume" flag that AboutBox.OnNavigatedTo checks, then
        /// reloads the level and the mode. When a key is missing it falls back to CURRENT_LOW_VALUE
        /// and MENUITEM_LAST. LoadEffects never registers MENUITEM_LAST, so that fallback clears
        /// the selected pattern.
        /// </summary>
        private void RestoreStatus()
        {
            if (true == PhoneApplicationService.Current.State.ContainsKey("Resume"))
            {
                PhoneApplicationService.Current.State.Remove("Resume");
            }
            PhoneApplicationService.Current.State.Add("Resume", 1);


            if (true == PhoneApplicationService.Current.State.ContainsKey("ResumeLevel"))
            {
                DefaultLevel = (LEDCOMAdapter.LEDLevel)PhoneApplicationService.Current.State["ResumeLevel"];
            }
            else
            {
                DebugUtil.Info("[EffectCenter]::ResumeLevel not found set as Default value : CURRENT_LOW_VALUE");
                DefaultLevel = LEDCOMAdapter.LEDLevel.CURRENT_LOW_VALUE;
            }



            if (true == PhoneApplicationService.Current.State.ContainsKey("ResumeEffect"))
            {
                // Assigns through the CurrentEffectMode setter, so the pattern is looked up again
                // and its iterator is reassigned.
                CurrentEffectMode = (MainPage.FLASHLIGHTMENU)PhoneApplicationService.Current.State["ResumeEffect"];

            }
            else
            {
                DebugUtil.Info("[EffectCenter]::ResumeEffect not found set as Default value : MENUITEM_LAST");
                CurrentEffectMode = MainPage.FLASHLIGHTMENU.MENUITEM_LAST;
            }


            DebugUtil.Reg("[EffectCenter]::RestoreStatus, level : {0}, pattern: {1}", DefaultLevel.ToString(), CurrentEffectMode.ToString());
        }


        public void ResetLEDLevel(LEDCOMAdapter.LEDLevel level)
        {
            // Unlike calling SetLEDState directly, this also updates the page when the change
            // succeeds.
            bool success = SetLEDState(level);

            if (true == success)
            {
                NotifyUILightState(ledController.LedOn, ledController.LightLevel);
            }

        }




        #region EventHandler
        private void ProcessDispatchTimerEvent(object sender, EventArgs e)
        {
            Play();
        }

        #endregion

        #region LEDInterface
        public bool TurnOffLight()
        {
            bool success = false;
            if (null != ledController)
            {
                success = ledController.SetLEDState(LEDCOMAdapter.LEDLevel.CURRENT_OFF_VALUE);
            }


            return success;
        }

        public bool SetLEDState(LEDCOMAdapter.LEDLevel nLevel)
        {
            bool success = false;
            if (null != ledController)
            {
                success = ledController.SetLEDState(nLevel);
            }

            return success;
        }
        #endregion

        /// <summary>
        /// The page method takes an "off" flag, so the on state is inverted before it is passed;
        /// nothing happens when no page can be reached.
        /// </summary>
        private void NotifyUILightState(bool bLightOn, int cur_level)
        {
            if (null == CurrentLayout)
            {
                return;
            }

            if (true == bLightOn)
            {
                CurrentLayout.ShowFlashLightOffState( false, cur_level );
            }
            else
            {
                CurrentLayout.ShowFlashLightOffState(true, cur_level);
            }

        }




        #region Call back funtion
        public void NotifyLEDOffTimeOut()
        {

            if (null != CurrentLayout)
            {
                CurrentLayout.NotifyLEDOffTimeOut();
            }

            // Setting off here means that neither Resume nor steps marked DEFAULT_VALUE light the
            // LED after a timeout.
            DefaultLevel = LEDCOMAdapter.LEDLevel.CURRENT_OFF_VALUE;

        }


        #endregion

        #region DeActivate HandlerIndeedLock

        /// <summary>
        /// Saves the level and mode, turns idle detection back on, tells the page that auto-flash
        /// ended if a pattern is playing, and then switches the LED off. DefaultLevel is left
        /// unchanged, so a later Resume can relight at the same level.
        /// </summary>
        internal void HandleWindowsPhoneEvents_Deactivated(object sender, DeactivatedEventArgs e)
        {
            DebugUtil.Reg("[EffectCenter]::HandleWindowsPhoneEvents_Deactivated");
            SaveStatus();

            App.IdleDetection( true );

            if (true == IsPlaying && null != CurrentLayout)
            {
                CurrentLayout.EnableAutoFlash(false, MainPage.FLASHLIGHTMENU.MENUITEM_LAST);
                CurrentLayout.ShowFlashLightOffState(false, (int)DefaultLevel);
            }

            bool success = TurnOffLight();

            if (false == success)
            {
                DebugUtil.Error("[EffectCenter]::HandleWindowsPhoneEvents_Pause Failed to turn off light");
            }

        }

        internal void HandleWindowsPhoneEvents_Activated(object sender, ActivatedEventArgs e)
        {
            DebugUtil.Reg("[EffectCenter]::HandleWindowsPhoneEvents_Activated cur_level: " + DefaultLevel);
            // Only restores the saved state; the light is switched back on later through Resume,
            // for example from AboutBox once its page has loaded.
            RestoreStatus();
        }

        #endregion


        private LEDFlashController ledController;
        private System.Collections.Generic.Dictionary<EvroVo.MainPage.FLASHLIGHTMENU, Pattern> Effects;
        /// <summary>
        /// Public, and also written by the CurrentEffectMode setter; it is null when no registered
        /// mode is selected.
        /// </summary>
        public Pattern CurrentPattern;
        /// <summary>
        /// Enumerator of CurrentPattern, which is the pattern object itself.
        /// </summary>
        private IEnumerator<LEDOP> OPIterator;

        private ClsDispatchTimer AutoFlashTimer;
    }
}
