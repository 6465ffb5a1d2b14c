/*
 * Holds two m64 values, PlowInt and PlowExt, with no behaviour.
 */
namespace AASW08_Lib.Core.Data.Analyzer
{
    public class Diagnostic
    {
        public m64 PlowInt { get; set; }
        public m64 PlowExt { get; set; }
    }
}
