/*
 * Extension methods that change mode bits in a GGDTDParameters value and also pass the new OnOff
 * or Functioning values out through out parameters. Each method writes to pars and returns it, so
 * the caller can rely on the returned value whether the type is a class or a struct.
 */
using static ApiService.Models.DataStructs;
using System;

namespace ApiService.estensions
{
    public static class DtdExtensions
    {
        /// <summary>
        /// Imposta il dispositivo in modalità programmata
        /// </summary>
        public static GGDTDParameters SetScheduleTo(this GGDTDParameters pars, out ushort onOff)
        {
            // 257 is 0x0101, so bit 0 and bit 8 are set and every other bit is cleared.
            pars.OnOff = (ushort)257;
            onOff = pars.OnOff;
            return pars;
        }

        /// <summary>
        /// Imposta il dispositivo in modalità manuale
        /// </summary>
        public static GGDTDParameters SetManualTo(this GGDTDParameters pars, bool permanent, out ushort onOff, out ushort functioning)
        {
            pars.OnOff = (ushort)1;
            onOff = pars.OnOff;
            // A permanent manual mode stores 6; a non-permanent one stores 7.
            pars.Functioning = permanent ? (ushort)6 : (ushort)7;
            functioning = pars.Functioning;
            return pars;
        }

        /// <summary>
        /// Imposta il dispositivo in stato off o defrost
        /// </summary>
        public static GGDTDParameters SetOffOrDefrostTo(this GGDTDParameters pars, out ushort onOff)
        {
            // Only bit 0 is cleared and the other bits are kept. For example, 257 becomes 256.
            pars.OnOff = (ushort)(pars.OnOff & ~1);
            onOff = pars.OnOff;
            return pars;
        }

        public static GGDTDParameters SetPreferenceTo(this GGDTDParameters pars, bool manualPermanent)
        {
            // Only bit 0x20 is set or cleared; the other bits are kept. For example, 0x25 with
            // manualPermanent false becomes 0x05.
            UInt32 p = pars.ThermostatParams;
            if (manualPermanent)
                p |= 0x20;
            else
                p &= ~(UInt32)0x20;
            pars.ThermostatParams = p;
            return pars;
        }
    }
}
