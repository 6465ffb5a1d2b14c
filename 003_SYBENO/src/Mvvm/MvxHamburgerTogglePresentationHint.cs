/*
 * Puts five MvvmExtension hint keys, each mapped to null, into the MvxBundle of an
 * MvxPresentationHint, so the hint carries only which keys are present and no values.
 */
using EVVARIO.Functions;
using MvvmCross.ViewModels;
using System.Collections.Generic;

namespace SYBENO.Mvvm
{
    public class MvxHamburgerTogglePresentationHint : MvxPresentationHint
    {
        /// <summary>
        /// A dictionary initializer calls Add, which throws on a repeated key, so these five
        /// constants must stay distinct or construction fails.
        /// </summary>
        public MvxHamburgerTogglePresentationHint() : base(new MvxBundle(new Dictionary<string, string>()
        {
            { MvvmExtension.MVVM_MASTER_ENABLE_HINT_KEY, null },
            { MvvmExtension.MVVM_GO_BACK_FULLSCREEN_HINT_KEY, null },
            { MvvmExtension.MVVM_POP_TO_ROOT, null },
            { MvvmExtension.MVVM_GO_BACK_CONTENTPAGE_HINT_KEY, null },
            { MvvmExtension.MVVM_GO_BACK_CONTENTPAGE_DEPTH_HINT_KEY, null },
        }))
        { }
    }
}
