using System;
using mitevex.j1grpc;
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Report;
using static AASW08_Lib.Core.J1.J1Extensions;
using static AASW08_Lib.Core.J1.MeasureStatusExtensions;
using static MITEVEX.Utility.Core.Utility;
using AASW08_Lib.Core.Data;
using MITEVEX.J1Comm.Report;
using MITEVEX.Utility.Core;

namespace MITEVEX.J1Comm.Data
{
	/// <summary>
	/// Supporting a k1 Memory Record.
	/// </summary>
	public class J1Record : MemorySlotLib
	{
		#region Model

		private List<MemorySlotSampleLib> _samples;			//Le analisi dello stesso grupo (MemorySlot)
		private byte _version;								//Versione di questo Record
		#endregion Model

		#region Properties
		public Cliente Customer { get; set; }
		public Sito Site { get; set; }
		public Intervento Intervento { get; set; }
		/// <summary>
		/// Picks the sample that keeps the most available measures. On a tie the earlier sample
		/// wins. With no samples the result is empty.
		/// </summary>
		public List<J1MeasLabel> FilterMeasuresAndMUsReallyPresent(IEnumerable<AnalysisDataElement> measuresListAvailable)
		{
			var result = new List<J1MeasLabel>();
			// This cast throws if Samples holds anything other than J1Sample.
			foreach (J1Sample sample in Samples)
			{
				var sampleFiltered = sample.FilterMeasuresPresentInSample(measuresListAvailable);
				// Strict greater-than keeps the first of equally full samples. A null result from
				// a sample throws here.
				if (sampleFiltered.Count > result.Count) result = sampleFiltered; //Tengo solo una sola serie di Measure, la prima più piena!!
			}
			return result;
		}
		#endregion Properties

		#region Constructors

		private J1Record(byte version)
		{
			Customer		= new Cliente();
			Site			= new Sito();
			Intervento		= new Intervento();
			_samples		= new List<MemorySlotSampleLib>();
			_version		= version;
		}

		/// <summary>
		/// Costruttore Usato per creare record da scrivere dal J1Comm
		/// </summary>
		public J1Record(byte version, uint recordNumber, DateTime date, List<FuelLib> fuels, byte altitudeMu) : this(version)
		{
			//Salvo l'index in memoria
			Intervento.InterventoId	= recordNumber;
			//Aggiorno la data nell'header doko
			Intervento.Dataora		= DateTimeToJ1(date);

			Fuels = fuels;
			//Altitude Unit Of Measure
			AltitudeMu				= altitudeMu;
		}

		/// <summary>
		/// Costruttore Usato per leggere record dal J1Comm
		/// </summary>
		public J1Record(byte version, Cliente c, Sito s, Intervento i) : this(version)
		{
			Customer = c;
			Site = s;
			Intervento = i;
		}
		#endregion Constructors

		#region Overrides

		public override uint Number { get => Intervento.InterventoId; set => Intervento.InterventoId = value; }

		public override DateTime Datetime => DateTimeFromJ1(Intervento.Dataora);

		public override List<MemorySlotSampleLib> Samples => _samples;

		public override byte FuelIndex { get => (byte)(FuelCurrent?.Number ?? 0); set => throw new Exception("Don't set ID ofr J1 fuel!!!"); }

		/// <summary>
		/// Ritorna la versione della struttura, cioè il tipo di Today utilizzato.
		/// </summary>
		public byte VersionStruct { get => _version; }

		/// <summary>
		/// Ritorna il combustibile 
		/// </summary>
		public FuelLib FuelCurrent { get; set; }

		/// <summary>
		/// The get-only Fuels can only be set in a constructor, so it stays null for records built
		/// from Cliente, Sito and Intervento.
		/// </summary>
		public List<FuelLib> Fuels { get; }

		public byte AltitudeMu { get; set; }

		public override bool Compatible(e_AnalyzerType family, byte recordVersion, byte plantVersion = 0)
		{
			// Matching needs both the J1 family and the same structure version that the record was
			// built with.
			return family == e_AnalyzerType.J1 && recordVersion == _version;
		}

		public override MemorySlotLib Copy()
		{
			//Alcune parti non sono valorizzate, quindi non è un copia completa: Campionamenti e combustibili.
			return new J1Record(VersionStruct, Customer, Site, Intervento);
		}

		/// <summary>
		/// Ritorna la struttura dati in formato RAW.
		/// </summary>
		/// <returns></returns>
		public override byte[] ToRawByte()
		{
			return null;
		}

		/// <summary>
		/// Ritorna il tipo di campionamento richiesto dall'utente.
		/// </summary>
		public override MemorySlotSampleLib GetSampleByType(AnalysisType analysisType)
		{
			return Samples.FirstOrDefault(s => ((J1Sample)s).Type == analysisType);
		}

		/// <summary>
		/// The sample number passed in is ignored. Validity depends only on the status of key
		/// measures in the samples present.
		/// </summary>
		public override bool IsAdEValid(uint sampleNumberNotUsedForJ1)
		{
			bool isSampleAmbOk = false;
			bool isSampleDraftOk = false;
			bool isSampleCombOk = false;
			// Every sample must be a J1Sample, or the cast throws.
			foreach (J1Sample sample in Samples)
			{
				switch (sample.Type)
				{
					case AnalysisType.AmbientCo:
						if (sample.Strct is AnalysisStrct amb) {
							foreach (var measure in amb.Measures) {
								if (measure.Type == MeasureType.TCpp) {
									//Check
									if (measure.Status.IsOk()) {
										isSampleAmbOk = true;
										break;
									}
								}
							}
						}
						break;
					case AnalysisType.Draft:
						if (sample.Strct is AnalysisStrct draft) {
							foreach (var measure in draft.Measures) {
								// The enum value is cast across to MeasureType, so both enums must
								// share numbering.
								if (measure.Type == (MeasureType)JAnalysisMeasure.M34_Draft) {
									//Check
									if (measure.Status.IsOk()) {
										isSampleDraftOk = true;
										break;
									}
								}
							}
						}
						break;
					case AnalysisType.CombustionAde:
						if (sample.Strct is AnalysisStrct comb) {
							var measure23_co = comb.Measures.FirstOrDefault(m => m.Type == (MeasureType)JAnalysisMeasure.M23_CO);
							var measure14_o2 = comb.Measures.FirstOrDefault(m => m.Type == (MeasureType)JAnalysisMeasure.M14_O2);
							var measure49_Tgas = comb.Measures.FirstOrDefault(m => m.Type == (MeasureType)JAnalysisMeasure.M49_CE1902_Temp_Gas);

							// Combustion counts only when CO, O2 and flue-gas temperature are all
							// present and OK.
							isSampleCombOk = measure23_co != null && measure23_co.Status.IsOk()
										  && measure14_o2 != null && measure14_o2.Status.IsOk()
										  && measure49_Tgas != null && measure49_Tgas.Status.IsOk();
						}
						break;
				}
			}

			Logger.I($"J1Record.IsAdeValid: Samples: {Samples?.Count}. Comb:{isSampleCombOk}, COAmb:{isSampleAmbOk}, Draft:{isSampleDraftOk}");
			bool AdEok = false;
			// With three or more samples every check must pass. With one or two, any single
			// passing check is enough, and none gives false.
			if (Samples.Count > 2)
			{
				// The non-short-circuit & and | are fine because the operands are plain bools.
				AdEok = isSampleCombOk & isSampleAmbOk & isSampleDraftOk;
			}
			else
			{
				AdEok = isSampleCombOk | isSampleAmbOk | isSampleDraftOk;
			}

			return AdEok;
		}

		public override string Client
		{
			get => Customer.Ragionesociale; set => Customer.Ragionesociale = value;
		}

		public override string ClientAddress => Customer.Address;

		public override string Burner
		{
			get => Site.Nomegeneratore; set => Site.Nomegeneratore = value;
		}
		#endregion Overrides

	}
}
