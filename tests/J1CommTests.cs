/*
 * Builds J1 records from hand-made customer, site, intervention and analysis messages, then checks
 * two uses of them: the header and data matrices that J1ReportManager produces, and the rules of
 * IsAdEValid. Measure makes a measure whose numeric value and display text come from one
 * invariant-culture string. Analysis packs measures into a serialized AnalysisStrct, and Record
 * turns each Analysis into a J1Sample field by field. Each analysis is stamped one minute per
 * numero after the intervention, so samples get distinct, ordered times.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Report;
using Google.Protobuf;
using mitevex.j1grpc;
using MITEVEX.J1Comm.Data;
using MITEVEX.J1Comm.Report;
using MITEVEX.Utility.Core;
using Xunit;
using Analysis = mitevex.j1grpc.Analysis;
using Fuel = mitevex.j1grpc.Fuel;

namespace Tests
{
	/// <summary>
	/// 010 (MITEVEX.J1Comm): J1 records and samples built from the J1 database messages, and their report.
	/// </summary>
	public class J1CommTests
	{
		/// <summary>
		/// Analysis numero n is stamped n minutes after this time; for example, numero 2 gives
		/// 10:22.
		/// </summary>
		private static readonly DateTime InterventoDate = new DateTime(2024, 3, 4, 10, 20, 0);

		private static MeasureStrct Measure(MeasureType type, string repr, MeasureStatus status = MeasureStatus.Normal, MeasureUnitType unit = MeasureUnitType.Undefined)
		{
			// Invariant culture makes "3.1" parse as 3.1 on any machine. The same string is kept
			// as DestValueRepr, so the report can show the given text.
			double value = double.Parse(repr, System.Globalization.CultureInfo.InvariantCulture);
			// Value equals DestValue and Unit equals DestUnit, so the measure carries no
			// conversion between the measured value and the shown value.
			return new MeasureStrct { Type = type, Value = value, DestValue = value, DestValueRepr = repr, Status = status, Unit = unit, DestUnit = unit };
		}

		/// <summary>
		/// One analysis as the J1 database keeps it: its measures serialized in strct.
		/// </summary>
		private static Analysis Analysis(uint numero, AnalysisType type, params MeasureStrct[] measures)
		{
			// Only the measures are set, and they are serialized into the Strct bytes of the
			// message below.
			var strct = new AnalysisStrct();
			strct.Measures.AddRange(measures);
			// AnalysisId is 100 plus numero; for example, numero 3 gives 103. Versionestruct is 1
			// for every analysis built here.
			return new Analysis { AnalysisId = 100 + numero, Numero = numero, Dataora = Utility.DateTimeToJ1(InterventoDate.AddMinutes(numero)), Tipo = (uint)type, Versionestruct = 1, Strct = strct.ToByteString() };
		}

		/// <summary>
		/// The record as the program joins it (TabCustomer.GetJ1Record): customer, site, intervention, then one sample per analysis.
		/// </summary>
		private static J1Record Record(params Analysis[] analyses)
		{
			// The ids chain: the site points to customer 7 and the intervention to site 8. The
			// first header row shows intervention id 9.
			var record = new J1Record(1,
				new Cliente { ClienteId = 7, Ragionesociale = "ACME", Telefono = "555 1234", Address = "Main St 1", Postal = "20100", City = "Milano", State = "MI", Country = "IT" },
				new Sito { SitoId = 8, ClienteId = 7, Nomegeneratore = "Boiler 1", SerialEquip = "B-42" },
				new Intervento { InterventoId = 9, SitoId = 8, Dataora = Utility.DateTimeToJ1(InterventoDate), Nomeoperatore = "Bob", Altitude = 0 });
			// Each message field is converted back: the J1 time to a DateTime, Tipo to an
			// AnalysisType, and the strct ByteString to a byte array.
			foreach (Analysis a in analyses)
				record.Samples.Add(new J1Sample(a.Numero, a.AnalysisId, Utility.DateTimeFromJ1(a.Dataora), (int)a.Versionestruct, (AnalysisType)a.Tipo, a.Strct.ToByteArray(), a.Report));
			return record;
		}

		/// <summary>
		/// Turns decimal commas into points, so number assertions hold whatever culture formats the
		/// report. Null passes through as null.
		/// </summary>
		private static string Dot(string s) => s?.Replace(',', '.');

		[Fact]
		public void J1Report_FromInterventoAndAnalyses_HasHeaderAndOneColumnPerCombustionSample()
		{
			// Two combustion analyses and one draft analysis; only the first two should become
			// data columns.
			J1Record record = Record(
				Analysis(1, AnalysisType.Analysis, Measure(MeasureType.O2, "3.1", unit: MeasureUnitType.G), Measure(MeasureType.Co, "12")),
				Analysis(2, AnalysisType.Analysis, Measure(MeasureType.O2, "3.2", unit: MeasureUnitType.G), Measure(MeasureType.Co, "15")),
				Analysis(3, AnalysisType.Draft, Measure(MeasureType.Draft, "0.1")));
			// Only O2 and CO are offered. This is why the data rows are number, date, time, O2, CO
			// and notes.
			var available = new List<AnalysisDataElement>
			{
				new AnalysisDataElement { Id = MeasureType.O2 },
				new AnalysisDataElement { Id = MeasureType.Co },
			};
			var fuel = new J1Fuel(new Fuel { FuelId = 3, Nome = "Natural gas", Phase = 0 });

			ReportData report;
			// The manager is disposed once the report is built. The note dictionary is keyed by
			// sample numero, so only sample 2 gets a note.
			using (var manager = new J1ReportManager(J1Country.Italy))
				report = manager.GetReportData(record, null, "J1 TEST", "SN1", new List<SensorLib>(), null, fuel, 0,
					default(ANALYSIS_AVAIL_ENUM), false, null, null, new Dictionary<uint, string> { { 2, "after service" } }, available);

			// Data columns start right after the unit column, in both the header matrix and the
			// data matrix.
			int col = ReportData.MU_COLUMN_INDEX + 1;
			string[,] header = report.HeaderMatrix;
			Assert.Equal("9", header[0, col]);
			Assert.Equal("J1 TEST", header[ReportData.HEADER_MODEL_ROW_INDEX, col]);
			Assert.Equal("ACME", header[3, col]);
			Assert.Equal("Boiler 1", header[8, col]);
			Assert.Equal("Bob", header[13, col]);
			Assert.Equal("Natural gas", header[16, col]);
			// The address row joins street, postal code, city, state in parentheses, and country.
			Assert.Equal("Main St 1 - 20100, Milano (MI) - IT", header[19, col]);

			// The draft sample is no combustion sample: two data columns, rows number, date, time, O2, CO, notes.
			string[,] data = report.DataMatrix;
			Assert.Equal(col + 2, data.GetLength(1));
			Assert.Equal(6, data.GetLength(0));
			Assert.Equal(new[] { "1", "2" }, new[] { data[0, col], data[0, col + 1] });
			Assert.Equal(new[] { "3.1", "3.2" }, new[] { Dot(data[3, col]), Dot(data[3, col + 1]) });
			Assert.Equal(new[] { "12", "15" }, new[] { data[4, col], data[4, col + 1] });
			Assert.Equal(new[] { "", "after service" }, new[] { data[5, col], data[5, col + 1] });
			Assert.Equal("O2_0", data[3, ReportData.TAG_COLUMN_INDEX]);
			// The unit is the one the sample measured in.
			Assert.Equal(nameof(MeasureUnitType.G), data[3, ReportData.MU_COLUMN_INDEX]);
		}

		[Fact]
		public void AdERecord_ValidOnlyWhenTheChecksOfItsSamplesPass()
		{
			// O2, CO and flue gas temperature together make the full set that a combustion check
			// needs.
			Analysis combustion = Analysis(1, AnalysisType.CombustionAde,
				Measure(MeasureType.O2, "3.1"), Measure(MeasureType.Co, "12"), Measure(MeasureType.Ce1902TempGas, "150"));
			Analysis ambient = Analysis(2, AnalysisType.AmbientCo, Measure(MeasureType.TCpp, "2"));
			// This draft differs from the passing one built below only in its status cast from 1.
			// Any change in validity therefore comes from the status.
			Analysis badDraft = Analysis(3, AnalysisType.Draft, Measure(MeasureType.Draft, "0.1", (MeasureStatus)1));

			// Three samples or more: every check must pass.
			Assert.False(Record(combustion, ambient, badDraft).IsAdEValid(0));
			// The same three samples with a normal draft status pass.
			Assert.True(Record(combustion, ambient, Analysis(3, AnalysisType.Draft, Measure(MeasureType.Draft, "0.1"))).IsAdEValid(0));
			// One or two samples: one passing check is enough.
			Assert.True(Record(combustion, badDraft).IsAdEValid(0));
			// Combustion needs CO, O2 and the flue gas temperature.
			Assert.False(Record(Analysis(1, AnalysisType.CombustionAde, Measure(MeasureType.O2, "3.1"), Measure(MeasureType.Co, "12"))).IsAdEValid(0));
		}
	}
}
