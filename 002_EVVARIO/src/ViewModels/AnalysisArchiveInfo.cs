/*
 * Carries one settable boolean, FromQrMenu, stored in a plain backing field.
 */
namespace EVVARIO.ViewModels
{
    public class AnalysisArchiveInfo
    {
        private bool _fromQrMenu;

        public bool FromQrMenu
        {
            get { return _fromQrMenu; }
            set { _fromQrMenu = value; }
        }
    }
}
