/*
 * Sets mode fields on a GGDTDParameters value and returns it so calls can be chained, also
 * reporting the new OnOff or Functioning value through out parameters. Callers should keep using
 * the returned value.
 */
using static ApiService.Models.DataStructs;

namespace ApiService.Extensions
{
    public static class DtdExtensions
    {
        public static ushort DtdOnAndSchedule()
        {
            // Sets bit 0, the same bit SetManualTo sets and SetOffOrDefrostTo clears, plus bit 8
            // on top of it.
            return 0x101;
        }

        public static GGDTDParameters SetScheduleTo(this GGDTDParameters pars, out ushort onOff)
        {
            ushort target = DtdOnAndSchedule();

            pars.OnOff = target;

            onOff = pars.OnOff;

            return pars;
        }

        public static GGDTDParameters SetManualTo(this GGDTDParameters pars, bool permanent, out ushort onOff, out ushort functioning)
        {
            ushort target = 1;      //  manual, no schedule

            pars.OnOff = target;

            onOff = pars.OnOff;

            // Permanent manual mode writes 0x06, otherwise 0x07, replacing the whole Functioning
            // field.
            pars.Functioning = permanent ? (ushort)0x06 : (ushort)0x07;

            functioning = pars.Functioning;

            return pars;
        }

        public static GGDTDParameters SetOffOrDefrostTo(this GGDTDParameters pars, out ushort onOff)
        {
            // Clears only bit 0 and keeps the rest: from 0x101 the result is 0x100, from 1 it is
            // 0.
            ushort target = (ushort)(pars.OnOff & ~1);  //  remove manual bit to go off or defrost

            pars.OnOff = target;

            onOff = pars.OnOff;

            return pars;
        }

        public static GGDTDParameters SetPreferenceTo(this GGDTDParameters pars, bool manualPermanent )
        {
            uint target = pars.ThermostatParams;

            // Bit 0x20 is set for permanent manual and cleared otherwise; every other
            // ThermostatParams bit is kept.
            target = manualPermanent ? target | 0x20u : target & ~0x20u;

            pars.ThermostatParams = target;

            return pars;
        }
    }
}
