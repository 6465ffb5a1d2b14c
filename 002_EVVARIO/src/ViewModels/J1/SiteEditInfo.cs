using EVVARIO.Models;
using System;

namespace EVVARIO.ViewModels.J1
{
    /// <summary>
    /// Navigation state passed between screens when editing a site. Only Sito can be replaced after
    /// construction; the customer, visit and menu flag are fixed once built.
    /// </summary>
    public class SiteEditInfo : AnalysisEditInfo
    {
        #region CONSTRUCTOR
        /// <summary>
        /// The customer must be non-null, since its Id is read for the base class before any field
        /// is set.
        /// </summary>
        public SiteEditInfo(TabCustomer customer, TabSito sito, TabIntervento intervento, Boolean showBack, Boolean gotoArchive, Boolean showNext, Boolean showSiteListButton)
            : base(customer.Id, showBack, gotoArchive, showNext)
        {
            // Reference til customer
            Customer = customer;

            // Reference til sito
            Sito = sito;

            // Reference til intervento
            Intervento = intervento;

            // Flag att visa knapp i menu för att komma tillbaka till site list
            ShowSiteListButton = showSiteListButton;
        }
        #endregion //CONSTRUCTOR

        #region PROPERTIES
        // Reference till customer
        public TabCustomer Customer { get; private set; }

        // Reference till detlajer för ett sito
        public TabSito Sito { get; set; }

        // Reference till intervento
        public TabIntervento Intervento { get; private set; }

        // Visa knapp i menu för att komma tillbaka till site list
        public Boolean ShowSiteListButton { get; private set; }
        #endregion //PROPERTIES
    }
}
