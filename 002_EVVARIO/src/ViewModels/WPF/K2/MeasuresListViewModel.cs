/*
 * Builds the K2 variant of the measures-list screen from K2Configuration6 data, using the
 * remembered dealer preference, the analyzer data and H2AnyKind. The analysis list is translated
 * once in the constructor and cached, while the report list is rebuilt on every read. The
 * constructor then loads the ids from the analyzer's Configuration6 lists by matching them against
 * enum values and resets IsChanged. GetAnalysesList and GetReportsList emit byte ids with position
 * -1, padded with (255, -1) to 64 slots each.
 */
using EVVARIO.Functions;
using AASW08_Lib.Core.K2.Report;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.K2.Data.Analyzer;
using EVVARIO.Interfaces;
using EVVARIO.Messages;
using EVVARIO.Services;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MITEVEX.Lang;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EVVARIO.ViewModels.WPF.K2
{
	public class MeasuresListViewModel : EVVARIO.ViewModels.WPF.MeasuresListViewModel
	{
        public override int MaxSizeMeasures => 0x40;
		public override int MaxSizeReport => 0x40;

        /// <summary>
        /// Set once in the constructor, so later changes to the analyzer data do not reach the
        /// analysis list, whereas the report list is recomputed on each read.
        /// </summary>
        private List<object> _availableMeasures;

        public override List<object> AvailableMeasures
        {
            get
            {
                return _availableMeasures;
            }
        }

        public override List<object> AvailableMeasuresReport
        {
            get
            {
                return K2Configuration6.ReportsListTrans(
                    PrefProvider.Instance.DealerLastRemember
                    , new K2ReportStringsManager(PrefProvider.Instance.DealerLastRemember)

                    , AnalyzerDataProvider.AnalyzerData
                    , true
                    , false
                    , H2AnyKind).ToList();
            }
        }

        public MeasuresListViewModel(
            Microsoft.Extensions.Logging.ILoggerFactory logP
            , IUtilInfo util
            , IMvxMessenger messenger
            , IPrefService prefs
            , IUIDialog dialog
            , IMvxNavigationService navigation
            , IVComService vcomService)
            : base(logP, util, messenger, prefs, dialog, navigation, vcomService)
        {
            // This must run before the loading loop below, because AvailableMeasures returns this
            // field and FirstOrDefault on a null list would throw.
            _availableMeasures = K2Configuration6.AnalysisListTrans(
                PrefProvider.Instance.DealerLastRemember
                , new K2ReportStringsManager(PrefProvider.Instance.DealerLastRemember)

                , AnalyzerDataProvider.AnalyzerData
                , true
                , false
                , H2AnyKind).ToList();

            var analyzer = AnalyzerDataProvider.AnalyzerData;
            var analyzerConfiguration6AnalysisList = analyzer?.Configuration6?.AnalysisList;
            if (analyzerConfiguration6AnalysisList != null && analyzerConfiguration6AnalysisList.Length != 0)
            {
                foreach (var kov in analyzerConfiguration6AnalysisList)
                {
                    // The enum is compared as int, not narrowed to byte as in the report match.
                    // The direct cast passes a null result through when there is no match.
                    var ko = (EnumTrans<ANALYSIS_LIST_ENUM>)AvailableMeasures
                        .FirstOrDefault(item => (int)((EnumTrans<ANALYSIS_LIST_ENUM>)item).Enum == kov);
                    if (ko != null)
                    {
                        _LoadedMeasures.Add(ko);
                    }
                }
            }

            var analyzerConfiguration6ReportList = AnalyzerDataProvider.AnalyzerData?.Configuration6?.ReportList;
            if (analyzerConfiguration6ReportList != null && analyzerConfiguration6ReportList.Length != 0)
            {
                foreach (var kov in analyzerConfiguration6ReportList)
                {
                    // Matches on the byte value of the enum. The report list is retranslated on
                    // each pass.
                    var ko = AvailableMeasuresReport
                        .FirstOrDefault(item => (byte)(int)((EnumTrans<REPORT_LIST_ENUM>)item).Enum == kov) as EnumTrans<REPORT_LIST_ENUM>;
                    if (ko != null)
                    {
                        _LoadedMeasuresReport.Add(ko);
                    }
                }
            }

            // Reset after loading, so the populated lists do not count as a user change.
            IsChanged = false;
        }

        protected override List<(byte, short)> GetAnalysesList()
        {
            var measures = new List<(byte, short)>();

            int i = 0;

            foreach (EnumTrans<ANALYSIS_LIST_ENUM> item in LoadedMeasures)
            {
                // Each loaded analysis becomes its byte id with position -1.
                measures.Add(new ValueTuple<byte, short>((byte)(int)item.Enum, -1));
                ++i;
            }
            // Pads to 64 slots; for example, 20 loaded analyses get 44 fillers of (255, -1).
            while (i < MaxSizeMeasures)
            {
                measures.Add(new ValueTuple<byte, short>((byte)255, -1));
                ++i;
            }

            return measures;
        }

        protected override List<(byte, short)> GetReportsList()
        {
            var measures = new List<(byte, short)>();

            int i = 0;

            foreach (EnumTrans<REPORT_LIST_ENUM> item in LoadedMeasuresReport)
            {
                measures.Add(new ValueTuple<byte, short>((byte)(int)item.Enum, -1));
                ++i;
            }
            // Reports are padded to 64 in the same way, and the loop does not run when 64 or more
            // are loaded.
            while (i < MaxSizeReport)
            {
                measures.Add(new ValueTuple<byte, short>((byte)255, -1));
                ++i;
            }

            return measures;
        }
    }
}
