/*
 * Loads the K6 analyzer's stored analysis and report selections into the shared measures list
 * screen, and turns the user's choices back into fixed-size slot lists. The constructor reads raw
 * byte codes from Configuration6 and matches each one against the translated entries offered by
 * AvailableMeasures and AvailableMeasuresReport. GetAnalysesList and GetReportsList do the
 * reverse: each selected entry becomes a (code, -1) pair, and the list is padded to 64 slots with
 * 255 codes.
 */
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.K6.Data.Analyzer;
using AASW08_Lib.Core.K6.Report;
using EVVARIO.Functions;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using Microsoft.Extensions.Logging;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using EVVARIO.Interfaces;
using EVVARIO.Services;

namespace EVVARIO.ViewModels.WPF.K6
{
	public class MeasuresListViewModel : EVVARIO.ViewModels.WPF.MeasuresListViewModel
	{
		public MeasuresListViewModel(ILoggerFactory logP, IUtilInfo util, IMvxMessenger messenger, IPrefService prefs, IUIDialog dialog, IMvxNavigationService navigation, IVComService vcomService)
			: base(logP, util, messenger, prefs, dialog, navigation, vcomService)
		{
			AnalyzerData _data = AnalyzerDataProvider.AnalyzerData;

			// A missing configuration gives an empty array, so nothing is preloaded. Each stored
			// byte is compared with the entry's enum value cast to byte. Codes with no matching
			// entry are dropped, and the stored order is kept.
			foreach (byte measure in _data?.Configuration6?.AnalysisList ?? new byte[0])
			{
				EnumTrans<ANALYSIS_LIST_ENUM> loaded = AvailableMeasures.FirstOrDefault(item =>  (byte) ((EnumTrans<ANALYSIS_LIST_ENUM>) item).Enum == measure) as EnumTrans<ANALYSIS_LIST_ENUM>;
				if (loaded != null)
				{
					_LoadedMeasures.Add(loaded);
				}
			}

			foreach (byte measure in AnalyzerDataProvider.AnalyzerData?.Configuration6?.ReportList ?? new byte[0])
			{
				EnumTrans<REPORT_LIST_ENUM> loaded = AvailableMeasuresReport.FirstOrDefault(item => (byte) ((EnumTrans<REPORT_LIST_ENUM>) item).Enum == measure) as EnumTrans<REPORT_LIST_ENUM>;
				if (loaded != null)
				{
					_LoadedMeasuresReport.Add(loaded);
				}
			}

			// Cleared after both lists are filled, so the state just read from the analyzer starts
			// out as unchanged.
			IsChanged = false;
		}
		#region Overriden

		public override int MaxSizeMeasures => 64;

		public override int MaxSizeReport => 64;

		/// <summary>
		/// This is expression-bodied, so every read builds a new translated list. Each iteration of
		/// the constructor loops rebuilds it.
		/// </summary>
		public override List<object> AvailableMeasures => K6Configuration6.AnalysisListTrans(PrefProvider.Instance.DealerLastRemember, new K6ReportStringsManager(PrefProvider.Instance.DealerLastRemember),
			AnalyzerDataProvider.AnalyzerData.Configuration5, AnalyzerDataProvider.AnalyzerData.Sensors, true).ToList();

		public override List<object> AvailableMeasuresReport => K6Configuration6.ReportsListTrans(PrefProvider.Instance.DealerLastRemember, new K6ReportStringsManager(PrefProvider.Instance.DealerLastRemember),
			AnalyzerDataProvider.AnalyzerData.Configuration2, AnalyzerDataProvider.AnalyzerData.Configuration5, AnalyzerDataProvider.AnalyzerData.Sensors, true).ToList();
		#endregion

		protected override List<(byte, short)> GetAnalysesList()
		{
			List<(byte analysis_id, short analyzerGas)> l = new List<(byte, short)>();

			int i = 0;
			foreach (EnumTrans<ANALYSIS_LIST_ENUM> analysis in LoadedMeasures)
			{
				l.Add(new ValueTuple<byte, short>((byte) analysis.Enum, -1));
				i++;
			}

			// Pads the list up to the slot count. For example, 3 loaded measures give 3 real
			// entries plus 61 entries of (255, -1), which is 64 in total. If 64 or more are
			// already loaded, no padding is added.
			while (i < MaxSizeMeasures)
			{
				l.Add(new ValueTuple<byte, short>(255, -1));
				i++;
			}

			return l;
		}


		protected override List<(byte, short)> GetReportsList()
		{
			List<(byte analysis_id, short analyzerGas)> l = new List<(byte, short)>();

			int i = 0;
			foreach (EnumTrans<REPORT_LIST_ENUM> analysis in LoadedMeasuresReport)
			{
				l.Add(new ValueTuple<byte, short>((byte) analysis.Enum, -1));
				i++;
			}

			// Same padding as the analyses list, using the report slot count.
			while (i < MaxSizeReport)
			{
				l.Add(new ValueTuple<byte, short>(255, -1));
				i++;
			}

			return l;
		}
	}
}
