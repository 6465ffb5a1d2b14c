namespace AASW08_Lib.Core.J1
{
    // Value types of the J1 sensor structs (DataStructs, ModbusDataStructs) that were not shipped. No code names a member:
    // the structs only store them and show them with ToString(), so each keeps just the width its struct layout gives
    // (the fields add up to the structs' fixed sizes only with these widths).

    public enum e_GAS : ushort
    {
    }

    public enum e_UNIT : ushort
    {
    }

    public enum e_MEASURE_STATUS : ushort
    {
    }

    // CALPROG.calibCmd (DataStructs: 1 apply baseline, 2 apply sensitivity, 3 save, 4 reset calibration).
    public enum e_CALIBCMD : ushort
    {
    }

    public enum e_ERROR_STATUS : uint
    {
    }

    public enum e_FLASH_E_W_R_ERROR : uint
    {
    }

    public enum e_HwRev : byte
    {
    }
}
