/*
 * Holds the edit data for an intervention by passing the customer, site, intervention and the
 * three navigation flags straight to SiteEditInfo, with its last constructor argument fixed to
 * false.
 */
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Services;
using Grpc.Core;
using Microsoft.Extensions.Logging;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;

namespace EVVARIO.ViewModels.J1
{
    public class InterEditInfo : SiteEditInfo
    {
        public InterEditInfo(
            TabCustomer customer,
            TabSito sito,
            TabIntervento intervento,
            bool showBack,
            bool gotoArchive,
            bool showNext)
            : base(customer,
                   sito,
                   intervento,
                   showBack,
                   gotoArchive,
                   showNext,
                   false)
        { }
    }
}
