
/*
 * Holds the context for a customer edit page: the base class takes either header text or a memory
 * id with back, archive and next flags, and this class adds optional SitoId and InterventoId plus
 * the customer-list button flag.
 */
namespace EVVARIO.ViewModels.J1
{
    public class CustomerEditInfo : AnalysisEditInfo
    {
        /// <summary>
        /// With this constructor SitoId and InterventoId stay null and ShowCustomerListbutton stays
        /// false.
        /// </summary>
        public CustomerEditInfo(string pageHeaderText)
            : base(pageHeaderText)
        {
        }

        public CustomerEditInfo(uint? memoryId, uint? sitoId, uint? interventoId, bool showBack, bool gotoArchive, bool showNext, bool showCustomerListbutton)
            : base(memoryId, showBack, gotoArchive, showNext)
        {
            SitoId = sitoId;
            InterventoId = interventoId;
            ShowCustomerListbutton = showCustomerListbutton;
        }

        public uint? SitoId { get; private set; }

        public uint? InterventoId { get; private set; }

        public bool ShowCustomerListbutton { get; private set; }

    }
}
