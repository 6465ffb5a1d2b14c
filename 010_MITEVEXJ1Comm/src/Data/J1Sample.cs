using System;
using System.Collections.Generic;
using System.Linq;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Report;
using Google.Protobuf;
using MITEVEX.J1Comm.Extensions;
using mitevex.j1grpc;
using static AASW08_Lib.Core.J1.J1Extensions;
using static AASW08_Lib.Core.J1.MeasureStatusExtensions;
using MITEVEX.Lang.Core;

namespace MITEVEX.J1Comm.Data
{
	/// <summary>
	/// Supporting a k1 Memory Analysis.
	/// </summary>
	public class J1Sample : MemorySlotSampleLib
	{
		#region Model

		/// <summary>
		/// Number, Datetime and Version come from the constructor arguments, not from the parsed
		/// structure.
		/// </summary>
		private uint _number;					//numero di analisi (indice progressivo)
		private DateTime _date;					//solo per l'estrazione del datetime dell'Analisi
		private int _version;					//Struttura Analisi Versione

		/// <summary>
		/// Il parseFrom() lanvia la conversione della struttura... ci vuole un GrpcAnalysisType per effettuare la scelta.
		/// </summary>
		private AnalysisType _type;
		private List<AnalysisDataElement> _measuresElements;
		#endregion Model

		#region Properties
		public uint IdTabAnalysis { get; }
		public string J1ReportStringone { get; }
		/// <summary>
		/// Ritorna la struttura dati dell'analisi.
		/// </summary>
		public IMessage Strct
		{
			get; private set;
		} 
		#endregion Properties

		#region Constructors

		private J1Sample(uint number, uint idTabAnalysis, DateTime date, int version, AnalysisType type, string j1ReportStringone)
		{
			_number = number;
			IdTabAnalysis = idTabAnalysis;
			_date = date;
			_version = version;
			_type = type;
			J1ReportStringone = j1ReportStringone;
		}

		/// <summary>
		/// Costruttore Usato dal J1TCP.
		/// </summary>
		public J1Sample(uint number, uint idTabAnalysis, DateTime date, int version, AnalysisType type, List<AnalysisDataElement> anaElems, string j1ReportStringone) : this(number, idTabAnalysis, date, version, type, j1ReportStringone)
		{
			_measuresElements = anaElems;
		}

		/// <summary>
		/// Costruttore Usato da data MemoryStorage.
		/// </summary>
		public J1Sample(uint number, uint idTabAnalysis, DateTime date, int version, AnalysisType type, byte[] rawStrct, string j1ReportStringone) : this(number, idTabAnalysis, date, version, type, j1ReportStringone)
		{
			// The sample type picks the protobuf message to parse. The wrong type throws or
			// misreads the bytes. Types not listed are parsed as AnalysisStrct.
			switch (type)
			{
				case AnalysisType.Tightness:
				case AnalysisType.TightnessUni7129:
				case AnalysisType.TightnessUni11137:
					Strct = TightnessMeasure.Parser.ParseFrom(rawStrct);
					break;
				case AnalysisType.Ventilation:
					Strct = VentilationMeasure.Parser.ParseFrom(rawStrct);
					break;
				default:
					Strct = AnalysisStrct.Parser.ParseFrom(rawStrct);
					break;
			}
		} 
		#endregion Constructors

		public override uint Number { get => _number; set => _number = value; }

		public override DateTime Datetime => _date;

		public override byte Version => (byte)_version;

		public string GetMeasureValue(J1MeasLabel j1Meas, bool AdE)
		{
			if (Strct is AnalysisStrct anaStrc)
			{
				// A measure is first matched on type and position.
				var Measure = anaStrc.Measures?.FirstOrDefault(m => m.Type == j1Meas.Measure && m.Position == j1Meas.Position);
				//il fw20220318 può restituire misure collegate ad un sensore ripetuto N volte in istanze multiple (IncrementalCounter)
				if (j1Meas.IncrementalCounter > 0)
				{
					for (int i = 0; i < (anaStrc.Measures?.Count ?? 0); i++)
					{
						if (i + 1 == j1Meas.IncrementalCounter)
						{
							Measure = anaStrc.Measures[i];
							break;
						}
					}
				}

				// A missing measure gives the default placeholder text instead of null.
				if (Measure == null) return LangConsts.DEFAULT_VALUE;
				return Measure.GetValue(AdE, LangConsts.DEFAULT_VALUE);
			}
			else
			{
				// Without a parsed AnalysisStrct, the value comes from the gRPC elements. Both
				// being null yields the default.
				var Measure = _measuresElements?.FirstOrDefault(m => m.Id == j1Meas.Measure && m.Pos == j1Meas.Position);
				if (Measure == null) return LangConsts.DEFAULT_VALUE;
				else return Measure.Value;
			}
		}

		public MeasureUnitType GetMeasureMU(J1MeasLabel j1Meas, bool AdE)
		{
			// Unlike GetMeasureValue, IncrementalCounter is ignored here, so units follow the
			// type-and-position match.
			if (Strct is AnalysisStrct anaStrc) {
				var measure = anaStrc.Measures?.FirstOrDefault(m => m.Type == j1Meas.Measure && m.Position == j1Meas.Position);
				// A missing measure gives unit 0.
				if (measure == null) return 0;
				else return measure.GetMU(AdE);
			}
			else
			{
				var Measure = _measuresElements?.FirstOrDefault(m => m.Id == j1Meas.Measure && m.Pos == j1Meas.Position);
				if (Measure == null) return 0;
				else return Measure.Unit;
			}
		}

		public List<J1MeasLabel> FilterMeasuresPresentInSample(IEnumerable<AnalysisDataElement> measListAvailable)
		{
			List<J1MeasLabel> result = new List<J1MeasLabel>();

			if (Strct != null)
			{
				if (Strct is AnalysisStrct data) {
					// Keeps only measures whose type and position also appear in the available
					// list. A null Measures yields null, not an empty list.
					result = data?.Measures?.Where(m => 
						measListAvailable.Any(ml => ml.Id == m.Type && ml.Pos == m.Position)
						)?.Select(m => m.ToMeasLabel())?.ToList();
				}
				else if (Strct is TightnessMeasure tmp) //PSN
				{
					//Non supportato da questo tipo di Misure
				}
				else if (Strct is VentilationMeasure vme) //ReactOX
				{
					//Non supportato da questo tipo di Misure
				}
			}
			else
			{
				// Elements are not filtered against the available list, and a null list yields
				// null.
				result = _measuresElements?.Select(m => m.ToMeasLabel())?.ToList();
			}
			return result;
		}

		public override bool GetMeasureAlarm(byte reportListEnumValue)
		{
			// Alarms are never reported for these samples.
			return false;
		}

		public override AnalysisType Type => _type;

		#region Overrides

		public override byte[] ToRawByte()
		{
			// Returns null when the sample was built from elements and has no parsed structure.
			return Strct?.ToByteArray();
		}

		public override MemorySlotSampleLib Copy()
		{
			// The structure is copied through its bytes, parsed again for the same analysis type.
			if (Strct != null)
				return new J1Sample(_number, IdTabAnalysis, _date, _version, _type, Strct.ToByteArray(), J1ReportStringone);
			return new J1Sample(_number, IdTabAnalysis, _date, _version, _type, _measuresElements, J1ReportStringone);
		}
		#endregion Overrides
	}
}
