/*
 * Lists four stages as byte values, numbered 0 to 3 in declared order.
 */
namespace MITEVEX.WPF.Converter
{
    /// <summary>
    /// Reordering members changes each stage's number.
    /// </summary>
    public enum e_Acimb2Stage : byte
    {
        Off,
        Disconnected,
        Pinging,
        Writing
    }
}
