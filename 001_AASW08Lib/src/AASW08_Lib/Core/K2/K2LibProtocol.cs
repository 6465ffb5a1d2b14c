using AASW08_Lib.Core.Communication;

namespace AASW08_Lib.Core.K2
{
    public static class K2LibProtocol
    {
        /// <summary>
        /// Function codes of the K2 H2 commands (byte 1 of the request and of its answer).
        /// </summary>
        public enum _commandCode : byte
        {
            PUMP_SET = CommandConstants.PUMP_FUNCTION,
            AUTOZERO_SET = CommandConstants.AUTOZERO_FUNCTION,
            CLEAN_SET = CommandConstants.CLEAN_FUNCTION,
            SWITCH_SET = CommandConstants.SWITCH_FUNCTION,
        }
    }
}
