/*
 * Carries a customer, a sample, a show-next flag and optionally a sito and intervento as one
 * parameter object, whose properties can be set only inside the class, here by its two
 * constructors.
 */
using EVVARIO.Models;

namespace EVVARIO.ViewModels
{
    public class AnalysisEditSampleViewModelParameter
    {
        /// <summary>
        /// This overload leaves Sito and Intervento null, so readers of them must handle that case.
        /// </summary>
        public AnalysisEditSampleViewModelParameter(TabCustomer customer, TabSample sample, bool showNext)
        {
            Customer = customer;
            Sample = sample;
            ShowNext = showNext;
        }

        public AnalysisEditSampleViewModelParameter(TabCustomer customer, TabSito sito, TabIntervento intervento, TabSample sample, bool showNext)
        {
            Customer = customer;
            Sito = sito;
            Intervento = intervento;
            Sample = sample;
            ShowNext = showNext;
        }

        public TabCustomer Customer { get; private set; }
        public TabSito Sito { get; private set; }
        public TabIntervento Intervento { get; private set; }
        public TabSample Sample { get; private set; }
        public bool ShowNext { get; private set; }
    }
}
