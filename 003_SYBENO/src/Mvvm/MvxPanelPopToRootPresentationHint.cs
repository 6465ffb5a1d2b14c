/*
 * Presentation hint with no bundle; the presenter pops its root view to root on receiving it.
 */
using MvvmCross.ViewModels;

namespace SYBENO.Mvvm
{
    public class MvxPanelPopToRootPresentationHint : MvxPresentationHint
    {
        public MvxPanelPopToRootPresentationHint() : base((MvxBundle)null)
        {
        }
    }
}
