/*
 * Specializes the shared analyzer data model for the K0 family. It fixes family constants such as
 * the four sensors and the data-logger limits, and holds K0-typed configuration blocks 0, 2, 4, 5
 * and 6, which the Update methods replace by rebuilding them from raw bytes. Serialization writes
 * configurations, alarms, headers, operators and service info under string keys that the
 * deserializing constructor reads back by the same names, and both end with
 * SerializationFlavourAddition. Copy duplicates the instance, GetSerializationHash strips several
 * parts from that copy before hashing, and SensorEnabled and the report-list methods take their
 * answers from configurations 2, 5 and 6.
 */
using AASW08_Lib.Core.Data.Analyzer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace AASW08_Lib.Core.K0.Data.Analyzer
{
	/// <summary>
	/// Marked serializable and implementing ISerializable, so .NET serialization goes through
	/// GetObjectData and the (SerializationInfo, StreamingContext) constructor rather than copying
	/// fields one by one.
	/// </summary>
	[Serializable]
	public class K0AnalyzerData : AnalyzerData, ISerializable
	{
		/// <summary>
		/// Numero di sensori che caratterizza la famiglia
		/// </summary>
		public new static int SENSORS_COUNT = 4;

		/// <summary>
		/// Parameterless constructor used by Copy, which then fills the fields through an object
		/// initializer; the base gets 1, as in the deserializing constructor.
		/// </summary>
		public K0AnalyzerData()
			: base(1)
		{ }

		/// <summary>
		/// Constructor from serial data
		/// </summary>
		/// <param name="info"></param>
		/// <param name="ctxt"></param>
		public K0AnalyzerData(SerializationInfo info, StreamingContext ctxt)
			: base(1)
		{
			// Each key must match the name GetObjectData writes, and each cast expects the K0
			// variant of the block; configuration blocks 1, 3 and 7 are not read here and stay as
			// the base constructor leaves them.
			vComDataVersionT = (K0VComVersionDataT)info.GetValue("vComDataVersionT", typeof(K0VComVersionDataT));
			vComVersionSystemT = (VComVersionSystemT)info.GetValue("vComVersionSystemT", typeof(VComVersionSystemT));
			configuration0 = (K0Configuration0)info.GetValue("configuration0", typeof(K0Configuration0));
			configuration2 = (K0Configuration2)info.GetValue("configuration2", typeof(K0Configuration2));
			configuration4 = (K0Configuration4)info.GetValue("configuration4", typeof(K0Configuration4));
			configuration5 = (K0Configuration5)info.GetValue("configuration5", typeof(K0Configuration5));
			configuration6 = (K0Configuration6)info.GetValue("configuration6", typeof(K0Configuration6));
			_Alarms = (Alarms)info.GetValue("_Alarms", typeof(Alarms));
			headers = (Headers)info.GetValue("headers", typeof(Headers));
			operators = (Operators)info.GetValue("operators", typeof(Operators));
			infoService = (InfoService)info.GetValue("infoService", typeof(InfoService));
			// Fuels are appended to the list the base already holds rather than replacing it.
			this._Fuels.AddRange((List<FuelLib>)info.GetValue("Fuels", typeof(List<FuelLib>)));

			// Runs after every field above is set, matching its place at the end of GetObjectData.
			SerializationFlavourAddition(info);
		}

		//////////////////////////////////////////////////////////////////////
		// Attributi che caratterizzano la famiglia

        /// <summary>
        /// Quantità di sensori presenti nella famiglia
        /// </summary>
		public override int SensorsCount
		{
			// Reads the public static SENSORS_COUNT, so assigning that field changes this count
			// for every instance and also the index bound used by K0Calculation.
			get
			{
				return SENSORS_COUNT;
			}
		}

        /// <summary>
        /// Famiglia alla quale è legato l'analizzatore
        /// </summary>
		public override e_AnalyzerType Family
		{
			get
			{
				return e_AnalyzerType.K0;
			}
		}

		/// <summary>
		/// Indica se l'analizzatore è in una configurazione Green Edition
		/// </summary>
		public override bool BeGreenEdition
		{
			get
			{
				int? val = null;
                if (configuration2 is K0Configuration2)
                    val = ((K0Configuration2)configuration2).InternalPrinterOff;
                else
                    val = null;

                // A null val, from a missing or non-K0 configuration2, becomes 0, so the result is
                // true only when InternalPrinterOff equals 1.
                return (val.GetValueOrDefault() == 1);
			}
		}

		//////////////////////////////////////////////////////////////////////
		// proprietà estese di classe

		public override List<Alarm> AlarmsToList
		{
			get
			{
				List<Alarm> ret = new List<Alarm>();

				// Alarm numbers start at 1 and follow the enumeration order of _Alarms.Number, so
				// the third entry becomes alarm 3.
				int i = 1;
				foreach (DataStructs.SINGLE_ALARM item in _Alarms.Number)
					ret.Add(new K0Alarm(i++, item));

				return ret;
			}
		}

		public override int MaxRecordNumber
		{
			get
			{
				return K0Record.MAX_RECORD_NUMBER;
			}
		}

		/// <summary>
		/// Fixed upper limits for the data logger: 1000 for the seconds, minutes and samples
		/// settings, 100 for hours.
		/// </summary>
		public override ushort DataLoggerPeriodMax_s
		{
			get
			{
				return 1000;
			}
		}

		public override ushort DataLoggerPeriodMax_m
		{
			get
			{
				return 1000;
			}
		}

		public override ushort DataLoggerPeriodMax_h
		{
			get
			{
				return 100;
			}
		}

		public override ushort DataLoggerSamplesMax
		{
			get
			{
				return 1000;
			}
		}

		//////////////////////////////////////////////////////////////////////
		// metodi

		/// <summary>
		/// Reset di tutte le configurazioni
		/// </summary>
		public override void Reset()
		{
			// The base reset runs first; then the K0 blocks 0, 2, 4, 5 and 6 and maintenance are
			// cleared.
			base.Reset();

			this.configuration0 = null;
			this.configuration2 = null;
			this.configuration4 = null;
			this.configuration5 = null;
			this.configuration6 = null;

			maintenance = null;
		}

		/// <summary>
		/// Metodo di serializzazione (uso specifico per serialize)
		/// </summary>
		/// <param name="info"></param>
		/// <param name="ctxt"></param>
		public override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			// These keys are the names the deserializing constructor reads; renaming one side
			// alone breaks restoring. Configurations 1, 3 and 7 and maintenance are not written
			// here.
			info.AddValue("vComDataVersionT", vComDataVersionT);
			info.AddValue("vComVersionSystemT", vComVersionSystemT);
			info.AddValue("configuration0", configuration0);
			info.AddValue("configuration2", configuration2);
			info.AddValue("configuration4", configuration4);
			info.AddValue("configuration5", configuration5);
			info.AddValue("configuration6", configuration6);
			info.AddValue("_Alarms", _Alarms);
			info.AddValue("headers", headers);
			info.AddValue("operators", operators);
			info.AddValue("infoService", infoService);

			SerializationFlavourAddition(info, ctxt);
		}

		/// <summary>
		/// Get hashcode dell'oggetto serializzato
		/// </summary>
		/// <returns></returns>
		public override int GetSerializationHash()
		{
			// Works on a copy so this instance keeps the parts cleared below; the hash then covers
			// only what remains.
			K0AnalyzerData tmp = this.Copy();
			tmp.Configuration1 = null;
			tmp.Configuration3 = null;
			tmp.Configuration7 = null;
			tmp.Calibration = null;
			tmp.Maintenance = null;
			tmp.RTC = null;

			return tmp.GetHashCode();
		}

		/// <summary>
		/// Copia tutto l'oggetto
		/// </summary>
		/// <returns></returns>
		public K0AnalyzerData Copy()
		{
			// Each block is duplicated through its own Copy, and a null block stays null thanks to
			// the null-conditional operator.
			K0AnalyzerData ret = new K0AnalyzerData()
			{
				configuration0 = this.configuration0?.Copy(),
				configuration1 = this.configuration1?.Copy(),
				configuration2 = this.configuration2?.Copy(),
				configuration3 = this.configuration3?.Copy(),
				configuration4 = this.configuration4?.Copy(),
                configuration5 = this.configuration5?.Copy(),
                configuration6 = this.configuration6?.Copy(),
                configuration7 = this.configuration7?.Copy(),

				_Alarms = this._Alarms?.Copy(),
				headers = this.headers?.Copy(),
				operators = ((Operators)this.operators)?.Copy(),
				infoService = this.infoService?.Copy(),

				maintenance = this.maintenance?.Copy()
			};

			// Fuel entries are added directly, without calling Copy on them as is done for the
			// blocks above.
			ret._Fuels.AddRange(this._Fuels);

			// Sensors and languages get fresh lists; a null source list yields an empty list
			// rather than null.
			ret.sensors = new List<SensorLib>();
			ret.sensors.AddRange(this.sensors?.ToArray() ?? new SensorLib[0]);
			ret.languages = new List<AnalyzerLanguage>();
			ret.languages.AddRange(this.languages?.ToArray() ?? new AnalyzerLanguage[0]);

			return ret;
		}

		/// <summary>
		/// Indica se la i-esima misura è attiva o meno secondo configurazione
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public override bool SensorEnabled(int id, bool excludeO2 = false)
		{
			// Without configuration5 no measure counts as enabled. Otherwise gas positions 1 to 4
			// map to bits 1, 2, 4 and 8 of Configuration2.GasPosition, and the gas must also have
			// a type other than TYPE_DUMMY; for example GasPosition 5 (binary 0101) enables only
			// GAS1 and GAS3.
			if (this.configuration5 != null)
			{
				if (id == K0Configuration5.GAS1_INDEX && configuration5.GetTypeGas(id) != MEAS_TYPE_ENUM.TYPE_DUMMY && (this.Configuration2.GasPosition & 1) != 0)
					return true;
				if (id == K0Configuration5.GAS2_INDEX && configuration5.GetTypeGas(id) != MEAS_TYPE_ENUM.TYPE_DUMMY && (this.Configuration2.GasPosition & 2) != 0)
					return true;
				if (id == K0Configuration5.GAS3_INDEX && configuration5.GetTypeGas(id) != MEAS_TYPE_ENUM.TYPE_DUMMY && (this.Configuration2.GasPosition & 4) != 0)
					return true;
				if (id == K0Configuration5.GAS4_INDEX && configuration5.GetTypeGas(id) != MEAS_TYPE_ENUM.TYPE_DUMMY && (this.Configuration2.GasPosition & 8) != 0)
					return true;
				// The NOx measure is enabled when checkNO accepts any of the four gas positions
				// with its bit; the checks stop at the first success.
				if (id == K0Configuration5.GASNOx_INDEX)
				{
					if (
							this.checkNO(K0Configuration5.GAS1_INDEX, 1) ||
							this.checkNO(K0Configuration5.GAS2_INDEX, 2) ||
							this.checkNO(K0Configuration5.GAS3_INDEX, 4) ||
							this.checkNO(K0Configuration5.GAS4_INDEX, 8)
					   )
						return true;
				}
			}
			return false;
		}

        public override void UpdateConfiguration0(Configuration02 newConf)
        {
            // Only a K0Configuration0 is accepted and any other type is ignored, keeping the
            // current block; the stored block is rebuilt from the raw bytes instead of keeping a
            // reference to newConf.
            if (newConf is K0Configuration0)
                configuration0 = new K0Configuration0(newConf.ToRawByte());
	    }

		public override void UpdateConfiguration2(Configuration02 newConf)
		{
            // Same rule as UpdateConfiguration0, applied to block 2.
            if (newConf is K0Configuration2)
                configuration2 = new K0Configuration2(newConf.ToRawByte());
	    }

		public override void UpdateConfiguration4(Configuration4 newConf)
		{
            // Same rule, applied to block 4.
            if (newConf is K0Configuration4)
                configuration4 = new K0Configuration4(newConf.ToRawByte());
	    }

		public override void UpdateConfiguration5(Configuration5 newConf)
		{
            // Same rule, applied to block 5, which SensorEnabled reads.
            if (newConf is K0Configuration5)
                configuration5 = new K0Configuration5(newConf.ToRawByte());
        }

		public override void UpdateConfiguration6(Configuration6 newConf)
		{
            // Same rule, applied to block 6, the source of the report and analysis lists.
            if (newConf is K0Configuration6)
                configuration6 = new K0Configuration6(newConf.ToRawByte());
        }

		public override MemorySlotLib FromEmpty()
		{
			return Core.Data.Analyzer.Record.FromEmpty(e_AnalyzerType.K0, 0);
		}

		public override byte[] ReportListGet(bool pitot)
		{
			List<byte> data = new List<byte>();
			// Without pitot, each REPORT_PTOT entry becomes REPORT_DUMMY in place, so the output
			// keeps the same length and positions; with pitot the list is copied unchanged.
			foreach (byte item in this.configuration6.ReportList)
			{
				if (pitot == true)
					data.Add(item);
				else if (item == (byte)REPORT_LIST_ENUM.REPORT_PTOT)
					data.Add((byte)REPORT_LIST_ENUM.REPORT_DUMMY);
				else
					data.Add(item);
			}

			return data.ToArray();
		}

		public override byte[] AnalysesListAll
		{
			get
			{
				return this.configuration6.AnalysisList;
			}
		}

		public override byte[] AnalysisListGet(out int nonDummyCount)
		{
			// Passes the full analysis list to the shared K0 helper, which also sets
			// nonDummyCount.
			return K0DataStructsFunctions.ReportsListGet(this.AnalysesListAll, out nonDummyCount);
		}
	}
}
