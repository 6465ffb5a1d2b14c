using AASW08_Lib.Core.Data.Analyzer;

namespace AASW08_Lib.Core.J1
{
    /// <summary>
    /// Plain data holder for one predefined fuel; it does no validation, so ranges and units of the
    /// values are kept only by whoever fills it.
    /// </summary>
    public class FuelFixed
    {
        // Properties
        public int Ordering { get; set; }
        /// <summary>
        /// Null means the fuel has no separate Brazilian ordering.
        /// </summary>
        public int? OrderingBrazil { get; set; }
        public string Nome { get; set; }
        public float A1 { get; set; }
        public float B { get; set; }
        /// <summary>
        /// CO2 in volume fraction
        /// </summary>
        public float Co2t { get; set; }
        /// <summary>
        /// Low calorific value
        /// </summary>
        public float Lhv { get; set; }
        /// <summary>
        /// High calorific value
        /// </summary>
        public float Hhv { get; set; }
        /// <summary>
        /// Dry air molecular weight
        /// </summary>
        public float Mair { get; set; } // Componenti: Peso molecolare dell’aria [g/mol]
        /// <summary>
        /// Water molecular weigth
        /// </summary>
        public float Mh2o { get; set; } // Componenti: Peso molecolare dell’acqua [g/mol]
        /// <summary>
        /// Volume of dry gas in combustion (1 kmol of ideal gas)
        /// </summary>
        public float Vdrygas { get; set; } // Componenti: Metri cubi di gas secco prodotti per kmol di gas ideale (22.415 m3)
        public float Rho { get; set; }
        public mitevex.j1grpc.COMB_PHASE_ENUM Phase { get; set; }
        /// <summary>
        /// Marks the fuel as fixed; Nomefisso is read alongside it.
        /// </summary>
        public bool Fisso { get; set; }
        public string Note { get; set; }
        /// <summary>
        /// Identifies the fixed fuel in the gRPC transfer type, while Nome holds the display name.
        /// </summary>
        public mitevex.j1grpc.FuelTrans Nomefisso { get; set; }
        public e_FuelCountry Country { get; set; }

    }
}
