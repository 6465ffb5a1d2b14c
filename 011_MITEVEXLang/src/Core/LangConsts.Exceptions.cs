namespace MITEVEX.Lang.Core
{
    public partial class LangConsts
    {
        // Log texts of a page's appearing/appeared/disappearing errors
        public const string EXC_VDC_VIEW_APP_ING = "Appearing Error! ..";
        public const string EXC_VDC_VIEW_APPED = "Appeared Error! ..";
        public const string EXC_VDC_VIEW_APP_ING_AUTO_CANCEL = "Disappearing Error! ..";
    }
}
