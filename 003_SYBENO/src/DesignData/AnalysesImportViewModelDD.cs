/*
 * Provides fixed sample values for an analyses import view. The constructor builds a record
 * collection, and the other properties return constants, so the view always shows two selected
 * items, a busy state and 33 progress.
 */
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Analyzer.DataStructs;
using EVVARIO.Functions;
using System.Collections.ObjectModel;

namespace SYBENO.DesignData
{
    public class AnalysesImportViewModelDD
    {
        private ObservableCollection<Record> recs;

        public AnalysesImportViewModelDD()
        {
            // Recs returns this same instance for the object's whole life.
            recs = new ObservableCollection<Record>();
            for (ushort i = 1; i < 6; i++)
            {
                // i runs from 1 to 5, and each record gets a client text ending in its number, for
                // example i = 2 gives Consts.TEXT_CLIENT followed by "2".
                Record rec = Record.FromEmpty(e_AnalyzerType.E_AT_EFLUTRON, i);
                rec.Client = Consts.TEXT_CLIENT + i.ToString();
                rec.RecordingDate = new DATE() { day = 22, hrs = 12, min = 45, mth = 6, sec = 59, yer = 19 };
            }
        }

        public string HeaderText => Consts.TEXT_HEADER;

        public ObservableCollection<Record> Recs => recs;

        public int AnalysesSelectedCount => 2;

        public bool SomethingSelected => true;

        public bool IsBusy => true;

        public int Progress => 33;

        /// <summary>
        /// Kx passes the library constant through unchanged.
        /// </summary>
        public string Kx => EVVARIO.Functions.Constants.Kx;
    }
}
