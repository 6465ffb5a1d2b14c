using MITEVEX.Lang.Core;

namespace AASW08_Lib.Core.Data.Analyzer
{
	public static class Conversions
	{
		public static bool[] combDep = { false, false, true, true, false, true, false, true, true }; // Dependance de la combustion
		public static bool[] efficiencyDependant = { false, false, false, false, false, false, false, false, true }; // Dependance de l'efficacité
		// Ajout de la dépendence efficacité
		public static class Unit_O2
		{
			public static int[] resol = { 0, 0, 0, 0, 0, 0, -1, 0, -1 }; // Résolution
		}

		public static class Unit_CO
		{
			public static decimal[] conv = {
				1,				// IPPM  
				1.24922M,		// IPPM dil
				1,				// IPPM 20000
				0.277778M,		// IPPK
				0.00124922M,	// IPPK dil
				0.001M,			// IPPM low
				0.0001M,		// IPPK low
				0.277778M,		// IPPK 100000
                0.000745712155M, // 20000 Dil
            };

			public static int[] resolTYPE_CO = { // Résolution type CO
				0, 0, 0,	//	IPPM  IPPM dil IPPM 20000
				-1, -3, -3, //	IPPK  IPPK dil IPPM low
				-4, -1, -1  //	IPPK low IPPK 100000 20000 Dil
			};

			public static int[] resolTYPE_CO_DIL = { // Résolution type CO Dil
				1, 1, 1,	//	IPPM  IPPM dil IPPM 20000
				0, -2, -2,	//	IPPK  IPPK dil IPPM low
				-3, 0, 0	//	IPPK low IPPK 100000 20000 Dil
			};

			public static int[] resolTYPE_CO_LOW = { // Résolution type CO Low
				-1, -1, -1, //	IPPM  IPPM dil IPPM 20000
				-2, -4, -4, //	IPPK  IPPK dil IPPM low
				-5, -2, -2	//	IPPK low IPPK 100000 20000 Dil
			};

			public static int[] resolTYPE_CO_LOW_DIL = { // Résolution type CO Low Dil
				1, 1, 1,	//	IPPM  IPPM dil IPPM 20000
				0, -2, -2,	//	IPPK  IPPK dil IPPM low
				-3, 0, 0	//	IPPK low IPPK 100000 20000 Dil
			};

			public static int[] resolTYPE_CO_20000 = { // Résolution type CO 20000
				0, 0, 0,	//	IPPM  IPPM dil IPPM 20000
				-1, -3, -3,	//	IPPK  IPPK dil IPPM low
				-4, -1, -1	//	IPPK low IPPK 100000 20000 Dil
			};

			public static int[] resolTYPE_CO_20000_DIL = { // Résolution type CO 20000 Dil
				2, 2, 2,	//	IPPM  IPPM dil IPPM 20000
				1, -1, -1,	//	IPPK  IPPK dil IPPM low
				-2, -1, 1	//	IPPK low IPPK 100000 20000 Dil
			};

			public static int[] resolTYPE_CO_100000 = { // Résolution type CO 100000
				1, 1, 1,	//	IPPM  IPPM dil IPPM 20000
				0, -2, -2,	//	IPPK  IPPK dil IPPM low
				-3, 0, 0	//	IPPK low IPPK 100000 20000 Dil
			};

			public static int[] resolTYPE_COIR = { // Résolution type COIR
				0, 0, 0,	//	IPPM  IPPM dil IPPM 20000
				-1, -3, -3,	//	IPPK  IPPK dil IPPM low
				-4, 0, -1	//	IPPK low IPPK 100000 20000 Dil
			};

			public static int[] resolTYPE_CO_ext = { // Résolution type CO ext
				0, 0, 0,	//	IPPM  IPPM dil IPPM 20000
				-1, -3, -3,	//	IPPK  IPPK dil IPPM low
				-4, -1, -1	//	IPPK low IPPK 100000 20000 Dil
			};
			public static bool[] combDep { get { return Conversions.combDep; } } // Dependance de la combustion
			public static bool EfficiencyDependant(UNIT_GAS_ENUM mu) { return Conversions.efficiencyDependant[(int)mu]; } // Dependance de l'efficacité
		}

		public static class Unit_NO
		{
			// NOTE : Symétrique à CO
			public static decimal[] conv = {
				1,				// IPPM  
				1.33845M,		// IPPM dil
				1,				// IPPM 20000
				0.277778M,		// IPPK
				0.00133845M,	// IPPK dil
				0.001M,			// IPPM low
				0.0001M,		// IPPK low
				0.277778M,		// IPPK 100000
                0.000745712155M, // 20000 Dil
			};

			public static int[] resolTYPE_NO = { // Résolution type NO
				0, 0, 0,	//	IPPM  IPPM dil IPPM 20000
				-1, -3, -3, //	IPPK  IPPK dil IPPM low
				-4, -1, -1  //	IPPK low IPPK 100000 20000 Dil
			};
			
			public static int[] resolTYPE_NO_LOW = { // Résolution type NO Low
				-1, -1, -1, //	IPPM  IPPM dil IPPM 20000
				-2, -4, -4, //	IPPK  IPPK dil IPPM low
				-5, -2, -2	//	IPPK low IPPK 100000 20000 Dil
			};
			public static bool[] combDep { get { return Conversions.combDep; } } // Dependance de la combustion
			public static bool EfficiencyDependant(UNIT_GAS_ENUM mu) { return Conversions.efficiencyDependant[(int)mu]; } // Dependance de l'efficacité
		}


		public static class Unit_NO2
		{
			// NOTE : Symétrique à CO
			public static decimal[] conv = {
				1,				// IPPM  
				2.05229M,		// IPPM dil
				1,				// IPPM 20000
				0.277778M,		// IPPK
				0.00205229M,	// IPPK dil
				0.001M,			// IPPM low
				0.0001M,		// IPPK low
				0.277778M,		// IPPK 100000
                0.000745712155M, // 20000 Dil
			};

			public static int[] resolTYPE_NO2 = { // Résolution type NO2
				0, 0, 0,	//	IPPM  IPPM dil IPPM 20000
				-1, -3, -3, //	IPPK  IPPK dil IPPM low
				-4, -1, -1  //	IPPK low IPPK 100000 20000 Dil
			};

			public static int[] resolTYPE_NO2_LOW = { // Résolution type NO2 Low
				-1, -1, -1, //	IPPM  IPPM dil IPPM 20000
				-2, -4, -4, //	IPPK  IPPK dil IPPM low
				-5, -2, -2	//	IPPK low IPPK 100000 20000 Dil
			};
			public static bool[] combDep { get { return Conversions.combDep; } } // Dependance de la combustion
			public static bool EfficiencyDependant(UNIT_GAS_ENUM mu) { return Conversions.efficiencyDependant[(int)mu]; } // Dependance de l'efficacité
		}

		public static class Unit_SO2
		{
			// NOTE : Symétrique à CO
			public static decimal[] conv = {
				1,				// IPPM  
				2.85535M,		// IPPM dil
				1,				// IPPM 20000
				0.277778M,		// IPPK
				0.00285535M,	// IPPK dil
				0.001M,			// IPPM low
				0.0001M,		// IPPK low
				0.277778M,		// IPPK 100000
                0.000745712155M, // 20000 Dil
            };

			public static int[] resolTYPE_SO2 = { // Résolution type SO2
				0, 0, 0,	//	IPPM  IPPM dil IPPM 20000
				-1, -3, -3, //	IPPK  IPPK dil IPPM low
				-4, -1, -1  //	IPPK low IPPK 100000 20000 Dil
			};

			public static int[] resolTYPE_SO2_LOW = { // Résolution type SO2 Low
				-1, -1, -1, //	IPPM  IPPM dil IPPM 20000
				-2, -4, -4, //	IPPK  IPPK dil IPPM low
				-5, -2, -2	//	IPPK low IPPK 100000 20000 Dil
			};
			public static bool[] combDep { get { return Conversions.combDep; } } // Dependance de la combustion
			public static bool EfficiencyDependant(UNIT_GAS_ENUM mu) { return Conversions.efficiencyDependant[(int)mu]; } // Dependance de l'efficacité
		}

		public static class Unit_CxHy
		{

			public static decimal[] conv = { 
				1,			// IPPM  
				0,			
				0,			
				0,			
				0,			
				0,			
				0.0001M,	// IPPK low
				0,			
				0			
			};

			public static int[] resolTYPE_CxHy = { // Résolution type CxHy
				  2, 0, 0,	//	IPPM  IPPM dil IPPM 20000
				  0, 0, 0,	//	IPPK  IPPK dil IPPM low
				 -2, 0,-1	//	IPPK low IPPK 100000 20000 Dil
			};
			public static bool[] combDep { get { return Conversions.combDep; } } // Dependance de la combustion
			public static bool EfficiencyDependant(UNIT_GAS_ENUM mu) { return Conversions.efficiencyDependant[(int)mu]; } // Dependance de l'efficacité
		}

		public static class Unit_H2S
		{
			// NOTE : Symétrique à CO
			public static decimal[] conv = {
				1,				// IPPM  
				1.51691M,		// IPPM dil
				1,				// IPPM 20000
				0.277778M,		// IPPK
				0.00151691M,	// IPPK dil
				0.001M,			// IPPM low
				0.0001M,		// IPPK low
				0.277778M,		// IPPK 100000
                0.000745712155M,  //20000 Dil    

			};

			public static int[] resolTYPE_H2S = { // Résolution type H2S
				0, 0, 0,	//	IPPM  IPPM dil IPPM 20000
				-1, -3, -3, //	IPPK  IPPK dil IPPM low
				-4, -1, -1  //	IPPK low IPPK 100000 20000 Dil
			};

			public static int[] resolTYPE_H2S_LOW = { // Résolution type H2S Low
				-1, -1, -1, //	IPPM  IPPM dil IPPM 20000
				-2, -4, -4, //	IPPK  IPPK dil IPPM low
				-5, -2, -2	//	IPPK low IPPK 100000 20000 Dil
			};
			public static bool[] combDep { get { return Conversions.combDep; } } // Dependance de la combustion
			public static bool EfficiencyDependant(UNIT_GAS_ENUM mu) { return Conversions.efficiencyDependant[(int)mu]; } // Dependance de l'efficacité
		}

		public static class Unit_NH3
		{
			// NOTE : Symétrique à CO
			public static decimal[] conv = {
				1,				// IPPM  
				0.760046M,		// IPPM dil
				1,				// IPPM 20000
				0.277778M,		// IPPK
				0.000760046M,	// IPPK dil
				0.001M,			// IPPM low
				0.0001M,		// IPPK low
				0.277778M,		// IPPK 100000
                0.000745712155M, // 20000 Dil
            };

			public static int[] resolTYPE_NH3 = { // Résolution type NH3
				0, 0, 0,	//	IPPM  IPPM dil IPPM 20000
				-1, -3, -3, //	IPPK  IPPK dil IPPM low
				-4, -1, -1  //	IPPK low IPPK 100000 20000 Dil
			};

			public static int[] resolTYPE_NH3_LOW = { // Résolution type NH3 Low
				-1, -1, -1, //	IPPM  IPPM dil IPPM 20000
				-2, -4, -4, //	IPPK  IPPK dil IPPM low
				-5, -2, -2	//	IPPK low IPPK 100000 20000 Dil
			};
			public static bool[] combDep { get { return Conversions.combDep; } } // Dependance de la combustion
			public static bool EfficiencyDependant(UNIT_GAS_ENUM mu) { return Conversions.efficiencyDependant[(int)mu]; } // Dependance de l'efficacité
		}

		public static class Unit_H2
		{
			// NOTE : Symétrique à CO
			public static decimal[] conv = {
				1,				// IPPM  
				0.08993M,		// IPPM dil
				1,				// IPPM 20000
				0.277778M,		// IPPK
				0.00008993M,	// IPPK dil
				0.001M,			// IPPM low
				0.0001M,		// IPPK low
				0.277778M,		// IPPK 100000
                0.000745712155M, // 20000 Dil
			};

			public static int[] resolTYPE_H2 = { // Résolution type H2
				0, 0, 0,	//	IPPM  IPPM dil IPPM 20000
				-1, -3, -3, //	IPPK  IPPK dil IPPM low
				-4, -1, -1  //	IPPK low IPPK 100000 20000 Dil
			};

			public static int[] resolTYPE_H2_LOW = { // Résolution type H2 Low
				-1, -1, -1, //	IPPM  IPPM dil IPPM 20000
				-2, -4, -4, //	IPPK  IPPK dil IPPM low
				-5, -2, -2	//	IPPK low IPPK 100000 20000 Dil
			};
			public static bool[] combDep { get { return Conversions.combDep; } } // Dependance de la combustion
			public static bool EfficiencyDependant(UNIT_GAS_ENUM mu) { return Conversions.efficiencyDependant[(int)mu]; } // Dependance de l'efficacité
		}

		public static class Unit_CO2IR
		{

			public static decimal[] conv = {
				1,				// IPPM //CO2IR en VOL
				1.9631M,		// IPPM dil //CO2IR en WT
				1,				// IPPM 20000 //CO2IR en ppm
				0.277778M,		// IPPK //CO2IR en ppk
				0.0019631M,		// IPPK dil //CO2IR en ppk dil
				0.001M,			// IPPM low
				0.0001M, 		// IPPK low
				0.277778M,		// IPPK 100000
                0.000745712155M, // 20000 Dil
			};

			public static int[] resolTYPE_CO2IR = { // Résolution type CO2IR
				0, 0, 0,	//	IPPM  IPPM dil IPPM 20000
				-1, -3, -3, //	IPPK  IPPK dil IPPM low
				-3, 0, -1  //	IPPK low IPPK 100000 20000 Dil
			};
			public static bool[] combDep { get { return Conversions.combDep; } } // Dependance de la combustion
			public static bool EfficiencyDependant(UNIT_GAS_ENUM mu) { return Conversions.efficiencyDependant[(int)mu]; } // Dependance de l'efficacité
		}

		public static class Unit_HCIR
		{
			// NOTE : Symétrique à CO2IR
			public static decimal[] conv = {
				1,				// IPPM 
				0.7138M,		// IPPM dil 
				1,				// IPPM 20000
				0.277778M,		// IPPK
				0.0007138M,		// IPPK dil
				0.001M,			// IPPM low
				0.0001M, 		// IPPK low
				0.277778M,		// IPPK 100000
                0.000745712155M, // 20000 Dil
			};

			public static int[] resolTYPE_HCIR = { // Résolution type HCIR
				0, 0, 0,	//	IPPM  IPPM dil IPPM 20000
				-1, -3, -3, //	IPPK  IPPK dil IPPM low
				-2, 0, -1  //	IPPK low IPPK 100000 20000 Dil
			};
			public static bool[] combDep { get { return Conversions.combDep; } } // Dependance de la combustion
			public static bool EfficiencyDependant(UNIT_GAS_ENUM mu) { return Conversions.efficiencyDependant[(int)mu]; } // Dependance de l'efficacité
		}

		public class Unit_CL2
		{
			public static decimal[] conv = {
				1,				// PPM  
				3.16347M,		// PPM dil
			};
		}

		public static class Unit_P
		{
			public static decimal[] conv = {
				0.01M,                                  //hPa
				1,                                    //mbar
				0.01M,                               //kPa
				0.10197162M,                      //MMHG
				0.0075006150M,              //Torr
				0.0040146309M,                     //iN20
				0.00014503774M                      //iH20
			};

			public static int[] resolTYPE_P_HIGH = {				// Résolution Type Hepto
				-2,		0,	-2,		-1,			-3,		-3,		-4
			};

			public static int[] resolTYPE_P_LOW = {				// Résolution Type Hepto low
				-3,		-1,	-3,		-3,			-4,		-4,		-5
			};
		}

		public static class Unit_T
		{

			public static decimal[] convA0 = {
				0M,						// ° C
				32M,					// ° F
			};
			public static decimal[] convA1 = {
				1.0M,					// ° C
				1.8M,					// ° F
			};

			public static int[] resolTYPE_T_RTD = {						// Résolution thermocouple à 1 digit après la virgule
				-1, -1
			};

			public static int[] resolTYPE_T_TcK = {						// Résolution thermocouple à 1 digit après la virgule
				-1, -1
			};

			public static int[] resolTYPE_T_TcT = {						// Résolution thermocouple à 1 digit après la virgule
				-1, -1
			};

			public static int[] res_Tboiler = {                              // Résolution Tboiler à 1 digit
				-1, -1
			};

		}

		public static class Unit_Altitude
		{
			public static decimal[] conv = {
				 1,     // Meters  
				 3.28083M,   // Feet
			};
			public static int[] resol = { 1, 1 };// Résolution
		}

		public static class Unit_Velocity
		{
			public static decimal[] conv = {
				1,			// m/sec  
				3.6M,		// km/h
				196.8504M,	// ft/m
				2.236936M	// miles/h

			};

			public static int[] resolPitot = { // Résolution Pitot
				-1, -1, 0, -1
			};
		}
	}
}
