/*
 * Declares abstract client, burner, operator, altitude and RHAir properties for subclasses to
 * implement, and derives a joined client address and a unit-converted altitude from them.
 */
using System;

namespace AASW08_Lib.Core.Data.Analyzer
{
	public abstract class AnalyzerMeta : MemorySlotLib
	{
		public abstract override string Client { get; set; }
		public abstract string ClientAddr1 { get; set; }
		public abstract string ClientAddr2 { get; set; }
		public abstract string ClientAddr3 { get; set; }
		public abstract string ClientTel { get; set; }
		public abstract override string Burner { get; set; }
		public abstract string BurnerAddr1 { get; set; }
		public abstract string BurnerAddr2 { get; set; }
		public abstract string BurnerAddr3 { get; set; }
		public abstract string BurnerTel { get; set; }
		public abstract string Operator { get; set; }
		public abstract float Altitude { get; set; }
		public abstract UInt32 RHAir { get; set; }

		public string Address 
		{ 
			get
			{
                // Null or empty address lines still keep their spaces: only ClientAddr1 "A" yields
                // "A  ".
                return $"{ClientAddr1} {ClientAddr2} {ClientAddr3}";
            } 
		}



		/// <summary>
		/// Converts the stored Altitude using altitudeMu without changing the property itself.
		/// </summary>
		public float AltitudeGet(byte altitudeMu)
		{
			return DataStructsFunctions.UnitConv_Altitude(Altitude, altitudeMu);
		}
	}
}
