using AASW08_Lib.Core.Data.Analyzer;
using Google.Protobuf;
using MITEVEX.Utility.Core;
using mitevex.j1grpc;
using System;
using AASW08_Lib.Core.K1.Data.Analyzer;
using MITEVEX.Lang.Core;
using Fuel = mitevex.j1grpc.Fuel;
using COMB_PHASE_ENUM = AASW08_Lib.Core.Data.Analyzer.COMB_PHASE_ENUM;

namespace MITEVEX.J1Comm.Data
{
	/// <summary>
	/// Class supporting a K1 Fuel
	/// </summary>
	public class J1Fuel : FuelLib
	{

		#region Members
		private Fuel _fuel;
		#endregion Members

		#region Constructors
		private J1Fuel()
		{
			_fuel = new Fuel();
		}

		public J1Fuel(Fuel fuel)
		{
			// Copies the message so edits to Name or the coefficients do not reach the caller's
			// instance.
			_fuel = new Fuel(fuel);
		}

		public J1Fuel(byte[] raw)
		{
			// Throws when the bytes are not a valid Fuel message.
			_fuel = Fuel.Parser.ParseFrom(raw);
		}

		public static J1Fuel FromEmpty()
		{
			return new J1Fuel();
		}
		#endregion Constructors

		#region Properties

		public Fuel GrpcFuel { get { return _fuel; } }

		/// <summary>
		/// Ritorna se si tratta di un combustibile vuoto.
		/// </summary>
		public override bool IsEmpty => false;

		/// <summary>
		/// Ritorna se si tratta di un combustibile editabile
		/// </summary>
		public override bool Editable => (_fuel.Fisso == 0);

		/// <summary>
		/// Ritorna il tipo del combustibile (il Pattern).
		/// </summary>
		public override byte Pattern { get; set; }

		/// <summary>
		/// Ritorna la versione del combustibile.
		/// </summary>
		public override byte Version { get; set; }

		/// <summary>
		/// Ritorna l'indice del combustibile (per tipo).
		/// </summary>
		public override uint Number { get => _fuel.FuelId; set => throw new System.FieldAccessException("Impossbile definire l'id di un combustibile"); }

		/// <summary>
		/// Ritorna il nome del combustibile.
		/// </summary>
		public override string Name { get => _fuel.Nome; set => _fuel.Nome = value; }

		/// <summary>
		/// Ritorna il valore K1 del coefficiente A1.
		/// </summary>
		public override decimal A1 { get => (decimal)_fuel.A1; set => _fuel.A1 = (float)value; }

		/// <summary>
		/// Ritorna il valore K1 del coefficiente A2.
		/// </summary>
		public override decimal A2 { get; set; }

		/// <summary>
		/// Ritorna il valore K1 del coefficiente B.
		/// </summary>
		public override decimal B { get => (decimal)_fuel.B; set => _fuel.B = (float)value; }

		/// <summary>
		/// Ritorna il valore K1 del coefficiente CO2t.
		/// </summary>
		public override decimal CO2t { get => (decimal)_fuel.Co2T; set => _fuel.Co2T = (float)value;} 

		/// <summary>
		/// Ritorna il valore K1 del coefficiente LHV.
		/// </summary>
		public override decimal LHV { get => (decimal)_fuel.Lhv; set => _fuel.Lhv = (float)value; } 

		/// <summary>
		/// Ritorna il valore K1 del coefficiente HHV.
		/// </summary>
		public override decimal HHV { get => (decimal)_fuel.Hhv; set => _fuel.Hhv = (float)value; } 

		/// <summary>
		/// Ritorna il valore K1 del coefficiente MAir.
		/// </summary>
		public override decimal MAir { get => (decimal)_fuel.Mair; set => _fuel.Mair = (float)value; }

		/// <summary>
		/// Ritorna il valore K1 del coefficiente MH2O.
		/// </summary>
		public override decimal MH2O { get => (decimal)_fuel.Mh2O; set => _fuel.Mh2O = (float)value; } 

		/// <summary>
		/// Ritorna il valore K1 del coefficiente VgasDry.
		/// </summary>
		public override decimal VgasDry { get => (decimal)_fuel.Vdrygas; set => _fuel.Vdrygas = (float)value; }

		/// <summary>
		/// Ritorna il valore K1 del coefficiente Rho.
		/// </summary>
		public override decimal Rho { get => (decimal)_fuel.Rho; set => _fuel.Rho = (float)value; }

		/// <summary>
		/// Ritorna la fase del combustibile.
		/// </summary>
		public override COMB_PHASE_ENUM Phase { get => (COMB_PHASE_ENUM)((byte)_fuel.Phase); set => _fuel.Phase = (uint)value;}
		#endregion Properties

		#region Methods

		public override byte[] ToRawByte()
		{
			return _fuel?.ToByteArray();
		}

		public override FuelLib Copy()
		{
			// The copy wraps a cloned message and resets Pattern, Version and A2 to their
			// defaults.
			return new J1Fuel(_fuel);
		}
		#endregion Methods

	}
}
