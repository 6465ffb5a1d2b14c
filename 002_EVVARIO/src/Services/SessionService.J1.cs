using AASW08_Lib.Core.Communication.J1;

namespace EVVARIO.Services
{
    public sealed partial class SessionService
    {
        /// <summary>
        /// The J1 analyzer of the session (set by the J1 analyzer service it runs): the handler its J1 commands go through.
        /// </summary>
        public J1Analyzer Analyzer { get; internal set; }
    }
}
