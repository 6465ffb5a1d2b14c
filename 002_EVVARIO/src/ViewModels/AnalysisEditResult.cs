/*
 * Carries one settable boolean, Result, kept in a plain backing field.
 */
namespace EVVARIO.ViewModels
{
    public class AnalysisEditResult
    {
        private bool _result;

        public bool Result
        {
            get { return _result; }
            set { _result = value; }
        }
    }
}
