/*
 * Implements the app lifecycle interface with empty Init and KeepAlive, while KeepScreenOn always
 * returns true.
 */
using EVVARIO.Interfaces;
using EVVARIO.Services;

namespace SYBENO.Interfaces
{
    public class AppLifecycle : IAppLifecycle
    {
        public void Init(ISessionService session)
        {   
        }

        public void KeepAlive()
        {
        }

        public bool KeepScreenOn()
        {
            return true;
        }
    }
}
