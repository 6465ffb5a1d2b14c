/*
 * Holds state passed to an analysis view model: public progress and saving flags, a uint-keyed
 * notes dictionary, and customer and site objects.
 */
using EVVARIO.Models;
using System.Collections.Generic;

namespace EVVARIO.ViewModels
{
    public class AnalysisViewModelParameter
    {
        public bool AutomaticAnalysisStarted;
        public bool Disappearing;
        public bool AutomaticAnalysisFinished;
        public bool Saving;
        public bool Saved;
        public Dictionary<uint, string> SampleNotes1Based;
        public bool ManualAnalysisSaved;
        public bool FirstStart;

        /// <summary>
        /// Saved and FirstStart start true here, other flags start false, and Customer and Sito
        /// stay null.
        /// </summary>
        public AnalysisViewModelParameter()
        {
            Saved = true;
            FirstStart = true;
        }

        /// <summary>
        /// This constructor leaves Saved and FirstStart false.
        /// </summary>
        public AnalysisViewModelParameter(TabCustomer customer, TabSito sito)
        {
            Customer = customer;
            Sito = sito;
        }

        public TabCustomer Customer
        {
            get;
            private set;
        }

        public TabSito Sito
        {
            get;
            private set;
        }

        public bool Recovering
        {
            get;
            // Recovering can be set only from within this assembly.
            internal set;
        }
    }
}
