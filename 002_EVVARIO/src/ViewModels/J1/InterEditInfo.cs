using AASW08.Entities.ApiModels.Customers;
using AASW08.Entities.ApiModels.Sito;
using EVVARIO.Backend;
using EVVARIO.Backend.Abstractions.Models;
using EVVARIO.Backend.Abstractions.Services;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Resources.ThemesUtility;
using EVVARIO.Services;
using Grpc.Core;
using Microsoft.Extensions.Logging;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using SW.ACL.Core.Interfaces;
using MITEVEX.J1Comm.Commands;
using MITEVEX.J1Comm.Commands.Abstractions;
using MITEVEX.J1Comm.Commands.Messages;
using MITEVEX.J1Comm.Commands.Models.Requests;
using MITEVEX.Lang.Core;
using MITEVEX.Lang.Trans.Gen;
using MITEVEX.Lang.Trans.Gen.Defaults;
using MITEVEX.Utility.Core;
using MITEVEX.VCom.Abstractions;
using static EVVARIO.Models.AppModels;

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
