/*
 * Holds a copy of the K2 H2 settings, taken in once by the constructor and then edited through
 * properties, and flags with IsChanged whether any of them was changed. Every setter goes through
 * Set, which stores the value and raises the flag only when it differs from the one held, so
 * writing back the same value keeps IsChanged false. The eight 4–20 mA outputs sit in one array
 * filled from two lists of four.
 */
using System;
using AASW08_Lib.Core.Data.Analyzer;

namespace AASW08_Lib.Core.Data.Models
{
    /// <summary>
    /// H2 (K2) settings of configuration pages 4 and 6, edited by the user and written back
    /// with KxSessionManager.StartUpdateConfiguration4/6. IsChanged tells whether a value was changed.
    /// </summary>
    public class AnalyzerConfigurationH2
    {
        private GAS_LINE_ENUM probeSwitchMode;
        private ushort probeSwitchTimeMin;
        private byte peltierOn;
        private byte heatedProbeOn;
        private ushort heatedProbeT;
        private bool autoAutozeroOn;
        private ushort autoAutozeroCycleMin;
        private MODBUS_BAUD_ENUM modbusSpeed;
        private byte modbusAddress;
        private ushort modbusDelay;
        /// <summary>
        /// Readonly fixes the array, not its entries: the eight outputs are written in place, slots
        /// 0..3 from the first list and 4..7 from the second.
        /// </summary>
        private readonly ANALYSIS_LIST_ENUM[] out_4_20mA = new ANALYSIS_LIST_ENUM[8];
        private byte autoZeroAfterStandBy;
        private byte inpuStandBy;
        private byte alarmsDuringStandBy;
        private byte autozeroO2WithDilutor;
        private bool autozeroAtStartup;
        private byte autozeroInstant;

        public AnalyzerConfigurationH2(GAS_LINE_ENUM probeSwitchMode, ushort probeSwitchTimeMin, byte peltierOn, byte heatedProbeOn, ushort heatedProbeT,
            bool autoAutozeroOn, ushort autoAutozeroCycleMin, MODBUS_BAUD_ENUM modbusSpeed, byte modbusAddress, ushort modbusDelay,
            ANALYSIS_LIST_ENUM[] out_4_20mA, ANALYSIS_LIST_ENUM[] out_4_20mA_list2,
            byte autoZeroAfterStandBy, byte inpuStandBy, byte alarmsDuringStandBy, byte autozeroO2WithDilutor, bool autozeroAtStartup, byte autozeroInstant)
        {
            this.probeSwitchMode = probeSwitchMode;
            this.probeSwitchTimeMin = probeSwitchTimeMin;
            this.peltierOn = peltierOn;
            this.heatedProbeOn = heatedProbeOn;
            this.heatedProbeT = heatedProbeT;
            this.autoAutozeroOn = autoAutozeroOn;
            this.autoAutozeroCycleMin = autoAutozeroCycleMin;
            this.modbusSpeed = modbusSpeed;
            this.modbusAddress = modbusAddress;
            this.modbusDelay = modbusDelay;
            // At most four entries of each list are taken; a null or shorter list leaves the
            // remaining slots at the enum's default value 0, e.g. a list of two fills slots 0 and
            // 1 and leaves 2 and 3 at 0.
            if (out_4_20mA != null)
                Array.Copy(out_4_20mA, 0, this.out_4_20mA, 0, Math.Min(4, out_4_20mA.Length));
            // The second list lands at offset 4, so it never overwrites the first list's slots,
            // and entries past its fourth are dropped.
            if (out_4_20mA_list2 != null)
                Array.Copy(out_4_20mA_list2, 0, this.out_4_20mA, 4, Math.Min(4, out_4_20mA_list2.Length));
            this.autoZeroAfterStandBy = autoZeroAfterStandBy;
            this.inpuStandBy = inpuStandBy;
            this.alarmsDuringStandBy = alarmsDuringStandBy;
            this.autozeroO2WithDilutor = autozeroO2WithDilutor;
            this.autozeroAtStartup = autozeroAtStartup;
            this.autozeroInstant = autozeroInstant;
        }

        /// <summary>
        /// Stays false after construction, since the constructor writes the fields directly;
        /// nothing in this class clears it once set, so it goes back to false only through this
        /// setter.
        /// </summary>
        public bool IsChanged { get; set; }

        private void Set<T>(ref T field, T value)
        {
            // Uses object.Equals on boxed values, so e.g. setting HeatedProbeT from 180 to 180
            // stores nothing and leaves IsChanged as it was, while 180 to 185 stores and raises
            // it.
            if (!Equals(field, value))
            {
                field = value;
                IsChanged = true;
            }
        }

        /// <summary>
        /// Each setter hands Set a reference to its own backing field, so the comparison and the
        /// store hit the same storage the getter reads.
        /// </summary>
        public GAS_LINE_ENUM ProbeSwitchMode { get => probeSwitchMode; set => Set(ref probeSwitchMode, value); }
        public ushort ProbeSwitchTimeMin { get => probeSwitchTimeMin; set => Set(ref probeSwitchTimeMin, value); }
        public byte PeltierOn { get => peltierOn; set => Set(ref peltierOn, value); }
        public byte HeatedProbeOn { get => heatedProbeOn; set => Set(ref heatedProbeOn, value); }
        public ushort HeatedProbeT { get => heatedProbeT; set => Set(ref heatedProbeT, value); }
        public bool AutoAutozeroOn { get => autoAutozeroOn; set => Set(ref autoAutozeroOn, value); }
        public ushort AutoAutozeroCycleMin { get => autoAutozeroCycleMin; set => Set(ref autoAutozeroCycleMin, value); }
        public MODBUS_BAUD_ENUM ModbusSpeed { get => modbusSpeed; set => Set(ref modbusSpeed, value); }
        public byte ModbusAddress { get => modbusAddress; set => Set(ref modbusAddress, value); }
        public ushort ModbusDelay { get => modbusDelay; set => Set(ref modbusDelay, value); }
        /// <summary>
        /// Passes a reference to the array entry itself, so Set updates the output array in place
        /// and the change shows through the other accessors of that slot.
        /// </summary>
        public ANALYSIS_LIST_ENUM Out_4_20mA_1 { get => out_4_20mA[0]; set => Set(ref out_4_20mA[0], value); }
        public ANALYSIS_LIST_ENUM Out_4_20mA_2 { get => out_4_20mA[1]; set => Set(ref out_4_20mA[1], value); }
        public ANALYSIS_LIST_ENUM Out_4_20mA_3 { get => out_4_20mA[2]; set => Set(ref out_4_20mA[2], value); }
        public ANALYSIS_LIST_ENUM Out_4_20mA_4 { get => out_4_20mA[3]; set => Set(ref out_4_20mA[3], value); }
        public ANALYSIS_LIST_ENUM Out_4_20mA_5 { get => out_4_20mA[4]; set => Set(ref out_4_20mA[4], value); }
        public ANALYSIS_LIST_ENUM Out_4_20mA_6 { get => out_4_20mA[5]; set => Set(ref out_4_20mA[5], value); }
        public ANALYSIS_LIST_ENUM Out_4_20mA_7 { get => out_4_20mA[6]; set => Set(ref out_4_20mA[6], value); }
        public ANALYSIS_LIST_ENUM Out_4_20mA_8 { get => out_4_20mA[7]; set => Set(ref out_4_20mA[7], value); }
        public byte AutoZeroAfterStandBy { get => autoZeroAfterStandBy; set => Set(ref autoZeroAfterStandBy, value); }
        public byte InpuStandBy { get => inpuStandBy; set => Set(ref inpuStandBy, value); }
        public byte AlarmsDuringStandBy { get => alarmsDuringStandBy; set => Set(ref alarmsDuringStandBy, value); }
        public byte AutozeroO2WithDilutor { get => autozeroO2WithDilutor; set => Set(ref autozeroO2WithDilutor, value); }
        public bool AutozeroAtStartup { get => autozeroAtStartup; set => Set(ref autozeroAtStartup, value); }
        public byte AutozeroInstant { get => autozeroInstant; set => Set(ref autozeroInstant, value); }
    }
}
