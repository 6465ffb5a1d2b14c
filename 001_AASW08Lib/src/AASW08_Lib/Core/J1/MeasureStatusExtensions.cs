using mitevex.j1grpc;

namespace AASW08_Lib.Core.J1
{
    /// <summary>
    /// State of a J1 measure (J1Extensions.GetValue): only a normal measure has a value to show.
    /// </summary>
    public static class MeasureStatusExtensions
    {
        public static bool IsOk(this MeasureStatus status) => status == MeasureStatus.Normal;
    }
}
