/*
 * Maps rows of a fuel table to FuelDb through Entity Framework data annotations, and e_FuelTrans
 * supplies the values held in its Nomefisso property.
 */
#region using

using System;
using AASW08_Lib.Core.Data.Analyzer;
using System.ComponentModel.DataAnnotations.Schema;

#endregion

namespace AASW08_Lib.Core.J1
{
	/// <summary>
	/// The Table attribute binds the class to the named table instead of a table name derived from
	/// the class name.
	/// </summary>
	[Table("TBL_INTRA_SENS_AAIS_FUEL")]
	public class FuelDb
	{
		#region Properties

		/// <summary>
		/// By Entity Framework convention, a property named Id becomes the primary key.
		/// </summary>
		public int Id { get; set; }

		public int Ordering { get; set; }

		public string Nome { get; set; }

		public float A1 { get; set; }

		public float B { get; set; }

		public float Co2t { get; set; }

		public float Lhv { get; set; }

		public float Hhv { get; set; }

		public float Mair { get; set; }

		public float Mh2o { get; set; }

		public float Vdrygas { get; set; }

		public float Rho { get; set; }

		public COMB_PHASE_ENUM Phase { get; set; }

		public bool Fisso { get; set; }

		public string Note { get; set; }

		public e_FuelTrans Nomefisso { get; set; }
		
		public e_FuelCountry Country { get; set; }

        /// <summary>
        /// Marks DateCre as a value that the database fills in when a row is inserted.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public DateTime DateCre { get; set; }

        #endregion
	}


	#region Data access


	#region Enum

	/// <summary>
	/// Members after NO_TRANSLATION take consecutive values from 1 in declaration order, so
	/// inserting or reordering members changes the numbers of every later member.
	/// </summary>
	public enum e_FuelTrans : uint
	{
		NO_TRANSLATION = 0,
		LT_STR_NATURAL_GAS,
		LT_STR_2_OIL,
		LT_STR_4_OIL,
		LT_STR_6_OIL,
		LT_STR_DIESEL,
		LT_STR_WOODPELLETS_8_PE,
		LT_STR_BAGASSE,
		LT_STR_COAL,
		LT_STR_BIOGAS ,
		LT_STR_BIO_MINUS_FUEL_5,
		LT_STR_BUTANE,
		LT_STR_PROPANE,
		LT_STR_GAS_NATURALE,
		LT_STR_PROPANO,
		LT_STR_GPL,
		LT_STR_BUTANO,
		LT_STR_GASOLIO,
		LT_STR_OLIO_COMBUSTIBIL,
		LT_STR_ARIA_PROPANATA,
		LT_STR_PELLET_8_PERC__R,
		LT_STR_LEGNO_20_PERC__R,
		LT_STR_CIPPATO ,
		LT_STR_CARBONE ,
		LT_STR_CO_OFF_GAS ,
		LT_STR_NOCCIOLINO_OLIVA,
		LT_STR_LOLLA_DI_RISO,
		LT_STR_EXTRAFUEL1_BENZINA
	};

	#endregion
	#endregion
}
