/*
 * Declares a COM interface that sets an LED state and reads the LED hardware type. Alongside it
 * are default timeout constants, a switch that enables or disables timeout detection, and a
 * pairing of level with duration.
 */
using System;
using System.Runtime.InteropServices;
using HTC.Debug.Log;

namespace EvroVo
{
    [Guid("D11AD239-B920-432c-A620-4278B9C5A9B4"), ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface ILEDFlashInterface
    {
        void SetLEDState(int LED_LEVEL, int LED_MODE, out int lRet);
        void GetLEDHWType(out int type);
    }

    struct DEFAULTTIMEOUT
    {
        public const int DEF_TIMEOUT_IN_MIN = 10;
        public const int DEF_TIMEOUT_IN_SEC = 30;
    }

    public enum LEDTimeOutDetection
    {
        Enabled,
        Disabled
    }

    public struct LEDOP
    {
        public LEDCOMAdapter.LEDLevel level;
        public TimeSpan Duration;
    }

}
