/*
 * Builds the J1 variant of the measures-list screen: it offers translated analysis and report
 * entries taken from the session's analyzer service and keeps the user's chosen entries in the
 * loaded lists. The constructor fills those lists from the service's selected entries by matching
 * each entry's id and position against the available lists, then resets IsChanged. The two add
 * commands append the current selection only when it is a J1EnumTrans that is not already loaded
 * and the list is below its cap. GetAnalysesList and GetReportsList turn the loaded entries into
 * (byte, short) pairs of enum value and position, without padding.
 */
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Messages;
using EVVARIO.Services;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MITEVEX.J1Comm.Data;
using MITEVEX.J1Comm.Report;
using MITEVEX.Lang;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using mitevex.j1grpc;
using MITEVEX.J1Comm.Extensions;

namespace EVVARIO.ViewModels.WPF.J1
{
	public class MeasuresListViewModel : EVVARIO.ViewModels.WPF.MeasuresListViewModel
	{
		public override int MaxSizeMeasures => 100;
		public override int MaxSizeReport => 100;

		/// <summary>
		/// Builds a new translated list on every read, using the session's J1 country for the
		/// strings, so each access repeats the translation.
		/// </summary>
		public override List<object> AvailableMeasures
		{
			get
			{
				return J1TranslateManager.AnalysisListTrans(
						new J1ReportStringsManager(_SessionService.AnaSrv.J1Country)
						, _SessionService.AnaSrv.J1MeasuresListAvailable).ToList();
			}
		}

		public override List<object> AvailableMeasuresReport
		{
			get
			{
				return J1TranslateManager.AnalysisListTrans(
						new J1ReportStringsManager(_SessionService.AnaSrv.J1Country)
						, _SessionService.AnaSrv.J1ReportsListAvailable).ToList();
			}
		}

		public MeasuresListViewModel(
			ILoggerFactory logP
			, IUtilInfo util
			, IMvxMessenger messenger
			, IPrefService prefs
			, IUIDialog dialog
			, IMvxNavigationService navigation
			, IVComService vcomService)
			: base(logP, util, messenger, prefs, dialog, navigation, vcomService)
		{
			// The null-conditional covers a missing AnaSrv. A null or empty selection leaves
			// _LoadedMeasures untouched, and selected entries with no match in the available list
			// are skipped.
			IEnumerable<AnalysisDataElement> analyzerConfiguration6AnalysisList = _SessionService.AnaSrv?.J1MeasuresListSelected;
			if (analyzerConfiguration6AnalysisList != null && analyzerConfiguration6AnalysisList.Count() > 0)
			{
				foreach (var m in analyzerConfiguration6AnalysisList)
				{
					// AvailableMeasures is rebuilt on each pass, so loading n selected entries
					// translates the whole list n times.
					var measure = AvailableMeasures
						.J1EnumFind(m.Id, (short)m.Pos);
					if (measure != null)
					{
						_LoadedMeasures.Add(measure);
					}
				}
			}

			IEnumerable<AnalysisDataElement> analyzerConfiguration6ReportList = _SessionService.AnaSrv?.J1ReportsListSelected;
			if (analyzerConfiguration6ReportList != null && analyzerConfiguration6ReportList.Count() > 0)
			{
				foreach (var m in analyzerConfiguration6ReportList)
				{
					var measure = AvailableMeasuresReport
						.J1EnumFind(m.Id, (short)m.Pos);
					if (measure != null)
					{
						_LoadedMeasuresReport.Add(measure);
					}
				}
			}

			// Reset after both lists are filled, so the screen opens in an unchanged state.
			IsChanged = false;
		}

		protected override List<(byte, short)> GetAnalysesList()
		{
			var measures = new List<(byte, short)>();

			foreach (J1EnumTrans item in LoadedMeasures)
			{
				// Casting through int to byte keeps only the low 8 bits, so an enum value of 300
				// would be sent as 44. The position is passed on as stored.
				measures.Add(new ValueTuple<byte, short>((byte)(int)item.Enum, item.Pos));
			}

			return measures;
		}

		protected override List<(byte, short)> GetReportsList()
		{
			var measures = new List<(byte, short)>();

			foreach (J1EnumTrans item in LoadedMeasuresReport)
			{
				measures.Add(new ValueTuple<byte, short>((byte)(int)item.Enum, item.Pos));
			}

			return measures;
		}

		/// <summary>
		/// The getter creates a new MvxCommand on every read.
		/// </summary>
		public override IMvxCommand AddMeasureCommand => new MvxCommand(() =>
		{
			try
			{
				var selected = AvailableMeasureSelected as J1EnumTrans;
				switch (selected)
				{
					// A selection that is not a J1EnumTrans becomes null through the as cast, and
					// the switch then does nothing.
					case J1EnumTrans j1trans when j1trans != null:
						// Duplicates are detected with J1EnumAny. Once 100 entries are loaded,
						// further adds are skipped without notice.
						if (!LoadedMeasures.J1EnumAny(j1trans) && LoadedMeasures.Count < MaxSizeMeasures)
						{
							LoadedMeasures.Add(AvailableMeasureSelected);
						}
						break;
				}
			}
			catch (Exception ex)
			{
				// Exceptions are logged and not rethrown, so a failed add leaves the list as it
				// was.
				Logger.E("add measure failure", ex, "Add measure command");
			}
		});

		public override IMvxCommand AddMeasureReportCommand => new MvxCommand(() =>
		{
			try
			{
				var selected = AvailableMeasureReportSelected as J1EnumTrans;
				switch (selected)
				{
					case J1EnumTrans j1trans when j1trans != null:
						// Same rules as the analysis add: no duplicate by J1EnumAny and at most
						// MaxSizeReport (100) entries.
						if (!LoadedMeasuresReport.J1EnumAny(j1trans) && LoadedMeasuresReport.Count < MaxSizeReport)
						{
							LoadedMeasuresReport.Add(AvailableMeasureReportSelected);
						}
						break;
				}
			}
			catch (Exception ex)
			{
				Logger.E("add report failure", ex, "Add report list command");
			}
		});

	}
}
