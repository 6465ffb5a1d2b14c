/*
 * Builds XML reports of K1 analyzer data with System.Xml.Linq. One GetBodyFun overload works from
 * stored memories, the other from a live data output. Each builds the whole document at once and
 * returns a function that optionally saves it to a file and returns its text. GetAnalysisXml
 * describes one memory, GetAuxXml writes one sample's "medidas" element, and GetMeasuresXml adds
 * auxiliary measures to both. Tags, labels and units come from one static strings manager, created
 * on the first call and reused on every later one.
 */
using System;
using System.Collections.Generic;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Utils;
using AASW08_Lib.Core.K1.Data.Analyzer;
using MITEVEX.Lang.Core;
using Double = System.Double;
using Int32 = System.Int32;
using String = System.String;

namespace AASW08_Lib.Core.K1.Report
{
	public class K1SdkConsoleXmlSaver
	{
		/// <summary>
		/// Created by whichever GetBodyFun call runs first, using that call's dealer, and never
		/// replaced. A different dealer passed on a later call has no effect.
		/// </summary>
		static K1ReportStringsManager reportStrings;

		/// <summary>
		/// With null or empty memories the document holds only the declaration and no root element.
		/// The count attribute gains a "Beta" suffix in beta builds, so 3 memories give "3" or
		/// "3Beta". Each memory must be a K1Memory and analyzerData a K1AnalyzerData, because both
		/// are cast directly.
		/// </summary>
		internal static Func<string, string> GetBodyFun(AnalyzerData analyzerData, List<MemorySlotLib> memories) {
			reportStrings = reportStrings ?? new K1ReportStringsManager(analyzerData.VComVersionDataT.Dealer);
			var doc = new System.Xml.Linq.XDocument(new System.Xml.Linq.XDeclaration("1.0", "iso-8859-1", null));
			if(memories != null && memories.Count > 0) {
				var data = new System.Xml.Linq.XElement("numberOfMemories", new System.Xml.Linq.XAttribute("numberOfMemories", $"{memories.Count}" + (LibConstants.BETA_VERSION ? "Beta" : "")));
				doc.Add(data);
				foreach(K1Memory memory in memories)
					data.Add(GetAnalysisXml(memory, (K1AnalyzerData)analyzerData));
			}
			// A null or blank file name skips saving. XDocument.ToString leaves out the XML
			// declaration, so the returned text starts at the root element even though a saved
			// file includes it.
			return fileName => {
				if(!string.IsNullOrWhiteSpace(fileName)) {
					doc.Save(fileName);
				}

				return doc.ToString(System.Xml.Linq.SaveOptions.None);
			};
		}

		/// <summary>
		/// dataOutput must be a K1DataOutput; the "as" cast yields null for any other type, and the
		/// loop below reads from that result.
		/// </summary>
		internal static Func<string, string> GetBodyFun(DEALER_ENUM? printerManufacturer, DataOutput dataOutput) {
			reportStrings = reportStrings ?? new K1ReportStringsManager(printerManufacturer);
			var dataOutputWithReserStructure = dataOutput as K1DataOutput;

			var doc = new System.Xml.Linq.XDocument(new System.Xml.Linq.XDeclaration("1.0", "iso-8859-1", null));
			var analysisList =
				new System.Xml.Linq.XElement("analisisReportList", new System.Xml.Linq.XAttribute("deviceVersion", $"1.0" + (LibConstants.BETA_VERSION ? "Beta" : "")));
			doc.Add(analysisList);

			// Wraps the 32 live measures in an ANALYSIS stamped with the current time. This lets
			// GetAuxXml render them exactly as it renders a stored sample numbered 1.
			var middle = new K1DataStructs.ANALYSIS() {
				timeDate = K1DataStructs.TIMEDATE.FromDateTime(DateTime.Now),
				measures = new K1DataStructs.EEREP[32]
			};

			for(var measureNumber = 0; measureNumber < middle.measures.Length; measureNumber++) {
				middle.measures[measureNumber] = dataOutputWithReserStructure.AnalysisMeasures[measureNumber].Instance;
			}

			var midOne = new K1MemorySample(middle, 1);
			var auxData =
				GetAuxXml(dataOutputWithReserStructure.AuxMeasures, midOne, AnalyzerDataProvider.AnalyzerData as K1AnalyzerData, true);

			analysisList.Add(auxData);

			return fileName => {
				if(!string.IsNullOrWhiteSpace(fileName)) {
					doc.Save(fileName);
				}

				return doc.ToString(System.Xml.Linq.SaveOptions.None);
			};
		}

		/// <summary>
		/// The analyzer's configuration must already be loaded, because model, serial number and
		/// altitude unit are read from it without null checks.
		/// </summary>
		static System.Xml.Linq.XElement GetAnalysisXml(K1Memory memory, K1AnalyzerData analyzerData) {
			var configurationInfo = analyzerData.K1Configuration.Instance;
			var analysisInfo = new System.Xml.Linq.XElement("paqueteInformacionAnalisis");
			analysisInfo.Add(new System.Xml.Linq.XElement("numeroMemoria", memory.Number, new System.Xml.Linq.XAttribute("description", LanguageManager.Instance[260])));
			analysisInfo.Add(new System.Xml.Linq.XElement("modelo", HexUtils.GetString4Class(configurationInfo.dealr.model), new System.Xml.Linq.XAttribute("description", LanguageManager.Instance[487])));
			analysisInfo.Add(new System.Xml.Linq.XElement("numeroSerieEquipo", configurationInfo.dealr.snInstrument, new System.Xml.Linq.XAttribute("description", LanguageManager.Instance[123])));
			analysisInfo.Add(new System.Xml.Linq.XElement("altitud", memory.Conditions.Altitude, new System.Xml.Linq.XAttribute("description", LanguageManager.Instance[266]), new System.Xml.Linq.XAttribute("units", K1DataStructsFunctions.MU(configurationInfo.analysisUser.unit[13]))));
			analysisInfo.Add(new System.Xml.Linq.XElement("humedadRelativa", memory.Conditions.RHair, new System.Xml.Linq.XAttribute("description", LanguageManager.Instance[267]), new System.Xml.Linq.XAttribute("units", "%")));

			// The fuel element is written only when the memory's fuel number resolves to a known
			// fuel.
			var fuel = analyzerData.FuelByNumber((byte)memory.Conditions.combustible);
			if(fuel != null) {
				analysisInfo.Add(new System.Xml.Linq.XElement("tipoCombustible", fuel.Name, new System.Xml.Linq.XAttribute("description", LanguageManager.Instance[264])));
			}

			foreach(var measureXml in GetMeasuresXml(memory.Instance.analysisAux, analyzerData)) {
				analysisInfo.Add(measureXml);
			}

			// The sample list is added only when at least one sample exists. The average, when
			// present, is appended after the individual samples.
			var sampleCount = memory.Samples.Count;
			if(sampleCount > 0) {
				var samples = new System.Xml.Linq.XElement("listaMuestras");
				analysisInfo.Add(samples);
				foreach(K1MemorySample sampleData in memory.Samples) {
					var sample = GetAuxXml(memory.AuxiliaryMeasures, sampleData, analyzerData, true);
					if(sample != null) {
						samples.Add(sample);
					}
				}

				if(memory.SampleAvg != null) {
					var mean = GetAuxXml(memory.AuxiliaryMeasures, memory.SampleAvg, analyzerData, true);
					if(mean != null) {
						samples.Add(mean);
					}
				}
			}

			return analysisInfo;
		}

		/// <summary>
		/// withUnitsAndDescr decides whether the sample number and auxiliary measures are written;
		/// each call shown passes true. An average sample gets "avg" instead of a number.
		/// </summary>
		static System.Xml.Linq.XElement GetAuxXml(K1DataStructs.EEREP[] auxMeasures, K1MemorySample sampleData, K1AnalyzerData analyzerData, Boolean withUnitsAndDescr) {
			var measures = new System.Xml.Linq.XElement("medidas");
			if(withUnitsAndDescr) {
				if(sampleData.IsAverage) {
					measures.Add(new System.Xml.Linq.XElement("numeroMuestra", "avg", new System.Xml.Linq.XAttribute("description", LanguageManager.Instance[273])));
				} else {
					measures.Add(new System.Xml.Linq.XElement("numeroMuestra", sampleData.Number.ToString(), new System.Xml.Linq.XAttribute("description", LanguageManager.Instance[273])));
				}
			}

			measures.Add(new System.Xml.Linq.XElement("fecha", sampleData.Date, new System.Xml.Linq.XAttribute("description", LanguageManager.Instance[261])));
			measures.Add(new System.Xml.Linq.XElement("hora", sampleData.Time, new System.Xml.Linq.XAttribute("description",
				LanguageManager.Instance[272])));

			// Covers indices 0 through 25, which is 26 of the 32 measure slots, so Measures must
			// hold at least 26 entries. Entries of type NN are left out.
			for(byte measureIndex = 0; measureIndex <= 25; measureIndex++) {
				var measure = new EERep(ref sampleData.Measures[measureIndex]);
				switch(measure.Type) {
					case MeasureType.NN:
						break;
					default:
						measures.Add(new System.Xml.Linq.XElement(reportStrings.GetTag(measureIndex), measure.ToString(),
							new System.Xml.Linq.XAttribute("description", reportStrings.GetLabel(measureIndex, null, analyzerData.Sensors, analyzerData, null)),
							new System.Xml.Linq.XAttribute("mu", reportStrings.GetMU(measureIndex, null, null, analyzerData))
						));
						break;
				}
			}

			if(withUnitsAndDescr) {
				foreach(var auxMeasureXml in GetMeasuresXml(auxMeasures, analyzerData)) {
					measures.Add(auxMeasureXml);
				}
			}
			return measures;
		}

		static System.Collections.Generic.List<System.Xml.Linq.XElement> GetMeasuresXml(K1DataStructs.EEREP[] auxMeasures, AnalyzerData analyzerData) {
			var listOfMeasures = new System.Collections.Generic.List<System.Xml.Linq.XElement>();

			// Reads the first 17 auxiliary entries, so auxMeasures must hold at least that many.
			// An entry is skipped when its type is NN or when the strings manager has no tag for
			// its index.
			for(int measureIndex = 0; measureIndex < 17; measureIndex++) {
				var measure = new EERep(ref auxMeasures[measureIndex]);
				switch(measure.Type) {
					case MeasureType.NN:
						continue;
					default:
						var tag = reportStrings.getTag((AuxiliaryIndex)(byte)measureIndex);
						if(string.IsNullOrEmpty(tag)) {
							continue;
						}
						var descr = reportStrings.getLabel((AuxiliaryIndex)(byte)measureIndex);
						var mu = reportStrings.getMU((AuxiliaryIndex)(byte)measureIndex, analyzerData);
						var xml = new System.Xml.Linq.XElement(tag, measure.ToString(),
							new System.Xml.Linq.XAttribute("description", descr),
							new System.Xml.Linq.XAttribute("mu", mu)
						);
						listOfMeasures.Add(xml);
						break;
				}
			}

			return listOfMeasures;
		}
	}
}
