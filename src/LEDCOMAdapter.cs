/*
 * Wraps a native LED flash component reached through COM, so managed code can set the flash level
 * and ask whether the hardware supports it. Each public call registers the native DLL with
 * ComBridge, creates a new CLEDFlashClass and calls one method on its ILEDFlashInterface, so no
 * COM object is kept between calls. Failures are logged through DebugUtil and reported as false
 * rather than thrown. When _EmulatorDebugMode is set, both paths skip the native calls and report
 * success.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Microsoft.Phone.InteropServices;
using System.Windows;

namespace EvroVo
{
    public class LEDCOMAdapter
    {
        /// <summary>
        /// Values are cast to int and passed unchanged to the native SetLEDState, so their order
        /// fixes the numbers sent: OFF is 0, LOW 1, MEDIUM 2 and HIGH 3.
        /// </summary>
        public enum LEDLevel
        {
            DEFAULT_VALUE = -1,
            CURRENT_OFF_VALUE = 0,
            CURRENT_LOW_VALUE,
            CURRENT_MEDIUM_VALUE,
            CURRENT_HIGH_VALUE,
            LEVEL_LAST
        }

        /// <summary>
        /// Matched against the integer from GetLEDHWType, so member order fixes the values, from
        /// NONE at 0 to BOTH at 3.
        /// </summary>
        private enum LEDHWType
        {
            NONE,
            LED_FLASH,
            XENON_FLASH,
            BOTH
        }

        public enum FlashMode
        {
            TORCH,
            FLASH
        }

        public const uint S_OK = 0;
        public const uint E_FAIL = 0x80004005;
        public const uint E_HANDLE = 0x80070006;
        public const uint E_INVALIDARG = 0x80070057;

        private bool _EmulatorDebugMode; 
        /// <summary>
        /// When false, CheckLEDCompatible reports compatible without querying the hardware.
        /// </summary>
        private bool _DetectHW = true;           
        
        public LEDCOMAdapter()
        {
        }

        ~LEDCOMAdapter()
        {
        }       

        /// <summary>
        /// Returns true only when the native call writes 0 into hr. Any nonzero code, or an
        /// exception during registration, creation or the call, yields false. For example,
        /// CURRENT_HIGH_VALUE with TORCH sends 3 and 0.
        /// </summary>
        public bool SetLEDState( LEDLevel nLevel, FlashMode cur_mode )
        {
            bool bRet = true;

            if (!_EmulatorDebugMode)
            {
                try
                {
                    ComBridge.RegisterComDll("LEDFlashCOMDLL.dll", new Guid("52046590-D0C8-4176-9B81-F9B6289FEBCE"));

                    // Registration runs first so this creation can find the class in the native
                    // DLL.
                    ILEDFlashInterface ledflashclass = (ILEDFlashInterface)new CLEDFlashClass();
                    int hr = 0;
                    ledflashclass.SetLEDState((int)nLevel, (int)cur_mode, out hr);
                    if (0 != hr)
                    {
                        DebugUtil.Error("[LEDCOMAdapter]::SetLEDState return failed, error code: " + hr.ToString());
                        bRet = false;
                    }
                }
                catch (Exception e)
                {
                    DebugUtil.Fatal("[LEDCOMAdapter]::SetLEDState exception: " + e.ToString());
                    bRet = false;
                }
            }

            return bRet;
        }

        private bool CheckLEDCompatible()
        {
            bool bCompatible = true;

            if (_EmulatorDebugMode || !_DetectHW)
            {
                bCompatible = true;
            }
            else
            {
                try
                {
                    ComBridge.RegisterComDll("LEDFlashCOMDLL.dll", new Guid("52046590-D0C8-4176-9B81-F9B6289FEBCE"));

                    ILEDFlashInterface ledflashclass = (ILEDFlashInterface)new CLEDFlashClass();
                    int LEDType = 0;

                    ledflashclass.GetLEDHWType(out LEDType);
                    DebugUtil.Reg("[LEDCOMAdapter]::CheckLEDCompatible return LEDType:" + LEDType);

                    // Only LED_FLASH (1) and BOTH (3) count as compatible. No flash, a xenon-only
                    // flash or any value outside 0 to 3 gives false, and an unknown value is also
                    // logged as an error.
                    switch (LEDType)
                    {
                        case (int)LEDHWType.NONE:
                            {
                                bCompatible = false;
                            }
                            break;
                        case (int)LEDHWType.LED_FLASH:
                            {
                                bCompatible = true;
                            }
                            break;
                        case (int)LEDHWType.XENON_FLASH:
                            {
                                bCompatible = false;
                            }
                            break;
                        case (int)LEDHWType.BOTH:
                            {
                                bCompatible = true;
                            }
                            break;
                        default:
                            bCompatible = false;
                            DebugUtil.Error("[LEDCOMAdapter]::CheckLEDCompatible return unknown LEDType:" + LEDType);
                            break;
                    }
                }
                catch (Exception e)
                {
                    DebugUtil.Fatal("[LEDCOMAdapter]::CheckLEDCompatible exception:" + e.ToString());
                    bCompatible = false;
                }
            }

            return bCompatible;
        }

        /// <summary>
        /// Each read repeats the COM registration and hardware query rather than reusing an earlier
        /// result.
        /// </summary>
        public bool IsLEDCompatible
        {
            get { return CheckLEDCompatible(); }
        }
    }
}
