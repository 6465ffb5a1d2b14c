/*
 * Exposes probe settings where only SwitchProbes is computed, by delegating to
 * K2Configuration4.SwitchProbes(). The selected probe, minimum switch time and heated-probe unit
 * are fixed values, and the setters ignore writes.
 */
using AASW08_Lib.Core.K2.Data.Analyzer;
using MITEVEX.Lang;
using System.Collections.Generic;

namespace SYBENO.DesignData
{
    public class H2ConfigViewModelDD : BaseViewModelDD
    {
        public H2ConfigViewModelDD()
        {

        }

        public List<EnumTrans<GAS_LINE_ENUM>> SwitchProbes
        {
            get
            {
                return K2Configuration4.SwitchProbes();
            }
        }

        public GAS_LINE_ENUM SwitchProbeSelected
        {
            get
            {
                return GAS_LINE_ENUM.EXTERNAL_PROBE_PUMP;
            }
            set
            {

            }
        }

        /// <summary>
        /// Returns 9999 on every read; the setter discards its value.
        /// </summary>
        public ushort SwitchProbeTimeMin
        {
            get
            {
                return 9999;
            }
            set
            {

            }
        }

        public string HeatedProbeMU 
        {
            get
            {
                return "degreesCelcius";
            }
        }
    }
}
