using System;
using System.Collections.Generic;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.K1.Data.Analyzer;
using AASW08_Lib.Core.Report;
using MITEVEX.J1Comm.Data;
using mitevex.j1grpc;

namespace MITEVEX.J1Comm.Report
{
	/// <summary>
	/// Report strings of the J1 analyzers: a report row is a J1 measure (J1MeasLabel: type, position, unit,
	/// suffix) and its value is read from the J1Sample. The J1 has no dealer: the report is made for a country.
	/// </summary>
	public class J1ReportStringsManager : ReportStringsManager
	{
		public J1Country Country { get; }

		public J1ReportStringsManager(J1Country country) : base(null)
		{
			Country = country;
		}

		// The J1 keeps every measure, auxiliary ones too, in the sample's measure list: the J1 report lists
		// them as rows, there are no analysis parts to bind.
		protected override void bindDraft(MemorySlotSampleLib sample, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas) { }
		protected override void bindTemperature(MemorySlotSampleLib sample, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas) { }
		protected override void bindPressure(MemorySlotSampleLib sample, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas) { }
		protected override void bindVelocity(MemorySlotSampleLib sample, ReportData rd, Configuration5 cfg5, byte altitudeMu, List<J1MeasLabel> j1Meas) { }
		protected override void bindTightness(MemorySlotSampleLib sample, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas) { }
		protected override void bindVentilation(MemorySlotSampleLib sample, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas) { }
		protected override void bindPGas(MemorySlotSampleLib sample, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas) { }

		/// <summary>
		/// One tag per measure and position (the same measure type may stand at several positions).
		/// </summary>
		public override string GetTag(byte rpt, J1MeasLabel j1Meas = null)
		{
			if (j1Meas == null)
				return ((MeasureType)rpt).ToString();
			return j1Meas.Measure + "_" + j1Meas.Position + j1Meas.Suffix;
		}

		public override string GetLabel(byte reportListEnum, Configuration5 cfg5, List<SensorLib> sensors, K1AnalyzerData k1AData = null, J1MeasLabel j1Meas = null)
		{
			if (j1Meas == null)
				return ((MeasureType)reportListEnum).ToString();
			return string.IsNullOrEmpty(j1Meas.Suffix) ? j1Meas.Measure.ToString() : j1Meas.Measure + " " + j1Meas.Suffix;
		}

		public override string GetMU(byte rpt, Configuration5 cfg5, byte? analysesMUForJ1 = null, K1AnalyzerData k1AData = null)
		{
			return ((MeasureUnitType)(analysesMUForJ1 ?? 0)).ToString();
		}

		public override string GetValue(byte rpt, MemorySlotSampleLib sample, FuelLib fuel, Configuration5 cfg5, J1MeasLabel j1Meas, out bool alarmed)
		{
			alarmed = sample.GetMeasureAlarm(rpt);
			return ((J1Sample)sample).GetMeasureValue(j1Meas, AdE);
		}

		/// <summary>
		/// A J1 snapshot comes with its report data already bound (DataOutput.PrintReportData): there is no memory to make.
		/// </summary>
		public override MemorySlotLib ConvertSnapToMemory(DataOutput dt, DateTime sampleDate, ushort? sampleNumber, AnalyzerData aData, string notes = null)
		{
			throw new NotSupportedException();
		}
	}
}
