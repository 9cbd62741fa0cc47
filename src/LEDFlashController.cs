/*
 * Drives the LED as a torch and turns it off automatically when a timer runs out. SetLEDState is
 * the only method here that calls the adapter's SetLEDState. It records the current level and on
 * flag, and it starts, extends or stops the off-timer. When the timer fires,
 * ProcessDispatchLEDOffEvent stops any playing EffectCenter effect, turns the LED off, re-enables
 * idle detection and notifies the EffectCenter. The shared EffectCenter, read through
 * IsAuto_Flash, decides whether a level change extends or stops the timer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace EvroVo
{
    public class LEDFlashController : FrameworkElement
    {
        /// <summary>
        /// Every hardware call uses torch mode, so only the level changes between calls.
        /// </summary>
        private const LEDCOMAdapter.FlashMode cur_mode = LEDCOMAdapter.FlashMode.TORCH;
        private LEDCOMAdapter LEDComAdapter;
        private LEDCOMAdapter.LEDLevel cur_level;
        private bool led_on = false;

        /// <summary>
        /// Counts down to automatic switch-off, with LEDTimeOutPeriod as its period; turning the
        /// LED on starts or extends it.
        /// </summary>
        private ClsDispatchTimer LEDOffTimer;

        private bool bApplyLEDTimeOut = true;
        private TimeSpan LEDTimeOutPeriod = new TimeSpan(0, DEFAULTTIMEOUT.DEF_TIMEOUT_IN_MIN, 0);

        /// <summary>
        /// When true, a change from one lit level straight to another goes through off first (see
        /// SetLEDState).
        /// </summary>
        private bool m_bApplyHardwareProcted = true;

        EffectCenter ECController;

        public int LightLevel
        {
            get { return (int)cur_level; }
        }

        public bool LedOn
        {
            get
            {
                return this.led_on;
            }
        }

        /// <summary>
        /// Reports Enabled only while the off-timer exists and is counting; setting it starts or
        /// stops that timer, and does nothing if the timer is null.
        /// </summary>
        public LEDTimeOutDetection LEDTIMEOUT 
        {
            get {

                if (null != LEDOffTimer && true == LEDOffTimer.IsCounting)
                {
                    return LEDTimeOutDetection.Enabled;
                }
                else
                {
                    return LEDTimeOutDetection.Disabled;
                }
            }
            set
            {
                if (null != LEDOffTimer)
                {
                    if (LEDTimeOutDetection.Enabled == value)
                    {
                        LEDOffTimer.Start();
                    }
                    else
                    {
                        LEDOffTimer.Stop();
                    }
                }
            }
        }

        /// <summary>
        /// True while the EffectCenter is playing an effect; during that time SetLEDState neither
        /// extends nor stops a running timer.
        /// </summary>
        public bool IsAuto_Flash 
        {
            get {
                return (null != ECController && true == ECController.IsPlaying);
            }
        }

        public LEDFlashController(EffectCenter ecc)
        {
            this.LEDComAdapter = new LEDCOMAdapter();

            this.LEDOffTimer = new ClsDispatchTimer(new EventHandler(ProcessDispatchLEDOffEvent), LEDTimeOutPeriod);
            ECController = ecc;
        }

        /// <summary>
        /// When the controller is collected, turns the LED off through SetLEDState and then stops
        /// the timer.
        /// </summary>
        ~LEDFlashController()
        {
            DebugUtil.Info("[LEDFlashController] Destructor + ");
            SetLEDState(LEDCOMAdapter.LEDLevel.CURRENT_OFF_VALUE);
            LEDOffTimer.Stop();
            DebugUtil.Info("[LEDFlashController]::StopTimer LED Off End");
            DebugUtil.Info("[LEDFlashController] Destructor - ");
        }

        /// <summary>
        /// Applies a new timeout: a counting timer is restarted with it, while an idle one only
        /// takes it as the period for its next Start.
        /// </summary>
        private void SetLEDOffTimOut(TimeSpan timeout) 
        {
            if (true == LEDOffTimer.IsCounting)
            {
                LEDOffTimer.Start(timeout);
                DebugUtil.Info("[LEDFlashController]::Start LED Off End");
            }
            else
            {
                LEDOffTimer.SetPeriod(timeout);
                DebugUtil.Info("[LEDFlashController]::SetPeriod LED Off End");
            }
        }

        /// <summary>
        /// Returns true at once, without touching hardware, when nLevel is already the current
        /// level; otherwise returns false if a hardware write fails. Example: with protection on,
        /// going from one lit level straight to another first writes CURRENT_OFF_VALUE and only
        /// then the new level. If that off write fails, the new level is never written and the
        /// stored level stays unchanged.
        /// </summary>
        public bool SetLEDState(LEDCOMAdapter.LEDLevel nLevel)
        {
            bool bRet = false;

            if (this.cur_level == nLevel)
            {
                bRet = true;
            }
            else
            {
                bool bTurnedOffFirst = true;

                if (m_bApplyHardwareProcted &&
                    this.cur_level != LEDCOMAdapter.LEDLevel.CURRENT_OFF_VALUE &&
                    nLevel != LEDCOMAdapter.LEDLevel.CURRENT_OFF_VALUE)
                {
                    bRet = LEDComAdapter.SetLEDState(LEDCOMAdapter.LEDLevel.CURRENT_OFF_VALUE, cur_mode);
                    if (false == bRet)
                    {
                        DebugUtil.Error("[LEDFlashController]::SetLEDState Failed to turn off light first");
                        bTurnedOffFirst = false;
                    }
                }

                if (false != bTurnedOffFirst)
                {
                    bRet = LEDComAdapter.SetLEDState(nLevel, cur_mode);
                
                    if (false == bRet)
                    {
                        DebugUtil.Error("[LEDFlashController]::SetLEDState failed");
                    }
                    if (nLevel != LEDCOMAdapter.LEDLevel.CURRENT_OFF_VALUE)
                    {
                        this.led_on = true;
                        this.cur_level = nLevel;

                        // Turning on starts an idle timer. While the timer counts and no effect is
                        // playing, each change extends it and restarts it if extending left it
                        // stopped, so every manual change pushes the switch-off back.
                        if (false != bApplyLEDTimeOut)
                        {
                            if (false == LEDOffTimer.IsCounting)
                            {
                                LEDOffTimer.Start();
                            }
                            else if (false == IsAuto_Flash)
                            {
                                LEDOffTimer.Extend(LEDTimeOutPeriod);

                                if (false == LEDOffTimer.IsCounting)
                                {
                                    LEDOffTimer.Start();
                                }

                                DebugUtil.Info("[LEDFlashController]::Extend LED Off End : " + LEDOffTimer.IsCounting);
                            }
                        }

                    }
                    else if (nLevel == LEDCOMAdapter.LEDLevel.CURRENT_OFF_VALUE)
                    {
                        this.led_on = false;
                        this.cur_level = LEDCOMAdapter.LEDLevel.CURRENT_OFF_VALUE;
                    }
                }
            }
            
            // This runs even when the level did not change: with the LED off and no effect
            // playing, any pending timeout is cancelled.
            if (false != bApplyLEDTimeOut && 
                false == IsAuto_Flash && 
                LEDCOMAdapter.LEDLevel.CURRENT_OFF_VALUE == this.cur_level)
            {
                LEDOffTimer.Stop();
                DebugUtil.Info("[LEDFlashController]::Stop LED Off End");
            }

            return bRet;
        }

        public bool IsLEDCompatible()
        {
            bool bRet = false;
            if (LEDComAdapter != null)
            {
                bRet = this.LEDComAdapter.IsLEDCompatible;
            }
            return bRet;
        }

        /// <summary>
        /// Timer callback. The effect is stopped before the LED is turned off. The timer is also
        /// stopped here explicitly, because SetLEDState is skipped when the LED is already off and
        /// stops the timer only when no effect is playing.
        /// </summary>
        void ProcessDispatchLEDOffEvent(object sender, EventArgs e)
        {
            
            if (null  != ECController && false != IsAuto_Flash)
            {
                ECController.Stop();
            }

            // Check current led state
            if (led_on != false)
            {
                SetLEDState(LEDCOMAdapter.LEDLevel.CURRENT_OFF_VALUE);
            }

            DebugUtil.Info("[LEDFlashController]::ProcessDispatchLEDOffEvent Reset LED status : " + led_on + "/" + IsAuto_Flash);
            LEDOffTimer.Stop();
            DebugUtil.Info("[LEDFlashController]::Stop LED Off End");
            // Re-enables user idle detection; App.IdleDetection changes the mode only when it
            // differs from the current one.
            App.IdleDetection(true);

            if (null != ECController)
            {
                ECController.NotifyLEDOffTimeOut();
            }
        }
    }
}
