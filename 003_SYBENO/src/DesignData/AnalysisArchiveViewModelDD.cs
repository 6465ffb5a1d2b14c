/*
 * Builds fixed sample archive entries for a customer list. The constructor adds five numbered
 * entries of the first analyzer type, then three entries of the second type stamped relative to
 * the current time, and sets a default search term. All other properties return constants. The
 * setters of Uploading and UploadProgress discard assigned values, so bindings always read true
 * and 45.
 */
using AASW08_Lib.Core.Data.Analyzer;
using EVVARIO.Functions;
using EVVARIO.Models;
using MITEVEX.Lang.Core;
using System;
using System.Collections.ObjectModel;

namespace SYBENO.DesignData
{
    public class AnalysisArchiveViewModelDD
    {
        private ObservableCollection<TabCustomer> analyses;
        private string searchTerm;

        /// <summary>
        /// Connected is a public field rather than a property, starts true and is never changed in
        /// this class.
        /// </summary>
        public bool Connected = true;

        public AnalysisArchiveViewModelDD()
        {
            analyses = new ObservableCollection<TabCustomer>();

            // i runs from 1 to 5. The argument after the first null joins a localized string, a
            // space, the number, a space and Consts.TEXT_FROM. For example, i = 3 gives the
            // looked-up text, " 3 ", then Consts.TEXT_FROM.
            for (int i = 1; i < 6; i++)
            {
                analyses.Add(
                    new TabCustomer(e_AnalyzerType.E_AT_EFLUTRON, Consts.TEXT_CLIENT_NAME_FILE,
                    Consts.TEXT_CLIENT_STREET, null, LanguageManager.Instance[500, false] + " "
                    + i.ToString() + " " + Consts.TEXT_FROM, Consts.TEXT_MANAGER, Consts.TEXT_TEL, Consts.TEXT_REQ_COM,
                    null, Consts.TEXT_ANALYZER, Consts.TEXT_TYPE_FILE, Consts.TEXT_SERIAL, Consts.TEXT_INFO_FILE,
                    null, null, null, null, null, null, null, null)
                );
            }
            // These three entries take their Date from DateTime.Now at construction, so they fall
            // one day, one hour and one minute before that moment. The five loop entries get no
            // Date here.
            analyses.Add(new TabCustomer(e_AnalyzerType.E_AT_JSENSOR, Consts.TEXT_CLIENT_NAME,
                Consts.TEXT_CLIENT_STREET, null, Consts.TEXT_CLIENT_LOC, Consts.TEXT_REQ_FIRST,
                Consts.TEXT_REQ_LAST, Consts.TEXT_REQ_COM, null, Consts.TEXT_ANALYZER, Consts.TEXT_TYPE,
                Consts.TEXT_SERIAL, Consts.TEXT_INFO, null, null, null, null, null, null, null, null)
            {
                Date = DateTime.Now.AddDays(-1)
            });
            analyses.Add(new TabCustomer(e_AnalyzerType.E_AT_JSENSOR, Consts.TEXT_DEMO,
                Consts.TEXT_DEMO_STREET, null, Consts.TEXT_CLIENT_LOC, Consts.TEXT_DEMO_FIRST,
                Consts.TEXT_DEMO_LAST, Consts.TEXT_REQ_COM, null, Consts.TEXT_ANALYZER, Consts.TEXT_DEMO_TYPE,
                Consts.TEXT_DEMO_SERIAL, Consts.TEXT_DEMO_INFO, null, null, null, null, null, null, null, null)
            {
                Date =DateTime.Now.AddHours(-1)
            });
            analyses.Add(new TabCustomer(e_AnalyzerType.E_AT_JSENSOR, Consts.TEXT_UPLOAD,
                Consts.TEXT_DEMO_STREET, null, Consts.TEXT_CLIENT_LOC, Consts.TEXT_UPLOAD_FIRST,
                Consts.TEXT_UPLOAD_LAST, Consts.TEXT_REQ_COM, null, Consts.TEXT_ANALYZER, Consts.TEXT_UPLOAD_TYPE,
                Consts.TEXT_UPLOAD_SERIAL, Consts.TEXT_UPLOAD_INFO, null, null, null, null, null, null, null, null)
            {
                Date = DateTime.Now.AddMinutes(-1)
            });
            // SearchTerm starts with this text and afterwards keeps whatever a binding assigns.
            searchTerm = Consts.TEXT_SEARCH_TERM;
        }

        public string HeaderText => Consts.TEXT_CUSTOMER_TAB_TEXT;

        public ObservableCollection<TabCustomer> Analyses => analyses;

        public string SearchTerm { get => searchTerm; set => searchTerm = value; }

        public int AnalysesSelectedCount => 2;

        public bool SomethingSelected => true;

        public int Progress => 33;

        public string Kx => EVVARIO.Functions.Constants.Kx;

        public bool Uploading { get => true; set { } }

        public int UploadProgress { get => 45; set { } }

        public string UploadDetail => Consts.TEXT_UPLOAD_PROGRESS;
    }
}
