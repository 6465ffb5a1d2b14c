// Stand-in for a K0/K1/K2/K6 analyzer: what the device measures, stores and computes, in no family's layout
// (the families write it in their own structs).
using System;
using System.Collections.Generic;
using AASW08_Lib.Core.Data.Analyzer;

namespace AnalyzerDevice
{
	/// <summary>
	/// One analysis: the gases and temperatures read by the sensors.
	/// </summary>
	public class Measures
	{
		public DateTime Date { get; set; } = DateTime.Now;
		/// <summary>%</summary>
		public decimal O2 { get; set; }
		/// <summary>ppm</summary>
		public decimal CO { get; set; }
		/// <summary>ppm</summary>
		public decimal NO { get; set; }
		/// <summary>°C</summary>
		public decimal Tflue { get; set; }
		/// <summary>°C</summary>
		public decimal Tair { get; set; }
		/// <summary>hPa</summary>
		public decimal Draft { get; set; }

		public Measures Copy() => (Measures)MemberwiseClone();
	}

	/// <summary>
	/// A stored record: the plant and its samples.
	/// </summary>
	public class Memory
	{
		public ushort Number { get; set; }
		public DateTime Date { get; set; }
		public string Client { get; set; } = "";
		public string Burner { get; set; } = "";
		public string Operator { get; set; } = "";
		/// <summary>0-based fuel index</summary>
		public byte Fuel { get; set; }
		public List<Measures> Samples { get; } = new List<Measures>();
	}

	/// <summary>
	/// A fuel: the Siegert coefficients and CO2 max the combustion calculation uses.
	/// </summary>
	public class FuelData
	{
		public string Name { get; set; }
		public COMB_PHASE_ENUM Phase { get; set; }
		public decimal A1 { get; set; }
		public decimal A2 { get; set; }
		public decimal B { get; set; }
		/// <summary>CO2 max, %</summary>
		public decimal CO2t { get; set; }
		/// <summary>kJ/kg</summary>
		public decimal LHV { get; set; }
		/// <summary>kJ/kg</summary>
		public decimal HHV { get; set; }

		/// <summary>
		/// The standard fuels of the device (the first page); the user page starts empty.
		/// </summary>
		public static List<FuelData> Standard() => new List<FuelData>
		{
			new FuelData { Name = "Natural gas", Phase = COMB_PHASE_ENUM.PHASE_GASEOUS, A1 = 0.37m, A2 = 0.66m, B = 0.009m, CO2t = 11.7m, LHV = 50000m, HHV = 55500m },
			new FuelData { Name = "Propane", Phase = COMB_PHASE_ENUM.PHASE_GASEOUS, A1 = 0.42m, A2 = 0.63m, B = 0.008m, CO2t = 13.7m, LHV = 46300m, HHV = 50300m },
			new FuelData { Name = "LPG", Phase = COMB_PHASE_ENUM.PHASE_GASEOUS, A1 = 0.42m, A2 = 0.63m, B = 0.008m, CO2t = 13.9m, LHV = 46000m, HHV = 50000m },
			new FuelData { Name = "Light oil", Phase = COMB_PHASE_ENUM.PHASE_MISC, A1 = 0.50m, A2 = 0.68m, B = 0.007m, CO2t = 15.4m, LHV = 42700m, HHV = 45500m },
			new FuelData { Name = "Wood pellets", Phase = COMB_PHASE_ENUM.PHASE_SOLID, A1 = 0.65m, A2 = 0.68m, B = 0.009m, CO2t = 20.3m, LHV = 17500m, HHV = 19000m },
		};
	}

	/// <summary>
	/// The values the device computes from an analysis and the fuel (Siegert formula for the flue loss).
	/// </summary>
	public class Combustion
	{
		public const decimal AIR_O2 = 20.9m;
		public const decimal REFERENCE_O2 = 3m;

		/// <summary>False when O2 is at the air's: no combustion to compute.</summary>
		public bool Valid { get; private set; }
		public decimal CO2 { get; private set; }
		public decimal Lambda { get; private set; }
		public decimal ExcessAir { get; private set; }
		public decimal DT { get; private set; }
		public decimal Qs { get; private set; }
		public decimal Es { get; private set; }
		/// <summary>CO undiluted (0 % O2), ppm</summary>
		public decimal CORef0 { get; private set; }
		/// <summary>CO referred to REFERENCE_O2, ppm</summary>
		public decimal CORefO2 { get; private set; }
		public decimal NORef0 { get; private set; }
		public decimal NORefO2 { get; private set; }

		public static Combustion Of(Measures m, FuelData fuel)
		{
			var c = new Combustion { DT = m.Tflue - m.Tair };
			if (fuel == null || m.O2 >= AIR_O2)
				return c;
			decimal dilution = AIR_O2 - m.O2;
			c.Valid = true;
			c.Lambda = AIR_O2 / dilution;
			c.ExcessAir = (c.Lambda - 1) * 100;
			c.CO2 = fuel.CO2t * dilution / AIR_O2;
			c.Qs = (fuel.A2 / dilution + fuel.B) * c.DT;
			c.Es = 100 - c.Qs;
			c.CORef0 = m.CO * c.Lambda;
			c.CORefO2 = m.CO * (AIR_O2 - REFERENCE_O2) / dilution;
			c.NORef0 = m.NO * c.Lambda;
			c.NORefO2 = m.NO * (AIR_O2 - REFERENCE_O2) / dilution;
			return c;
		}
	}
}
