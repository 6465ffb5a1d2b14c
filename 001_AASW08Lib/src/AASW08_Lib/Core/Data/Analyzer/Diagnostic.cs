namespace AASW08_Lib.Core.Data.Analyzer
{
    public class Diagnostic
    {
        public mV.MIRON.mV.m64 PlowInt { get; set; }
        public mV.MIRON.mV.m64 PlowExt { get; set; }
    }
}
