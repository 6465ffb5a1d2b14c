/*
 * Exposes the settings held by one H2PeriodicCalculator, created in the constructor with fixed
 * arguments, as bindable properties. Most properties read or write the calculator directly. The
 * setters for AutoZeroMinutes, FrequencySec, L1TestLengthMinutes and PauseMinutes also call
 * Calculate after storing the value, while the other setters only store it. L2Visible and LineMode
 * are derived from the calculator's InputMode, and a few flags and one limit return constants.
 */
using AASW08_Lib.Core.Data.Analyzer;
using EVVARIO.Models;
using MITEVEX.Lang;
using System.Collections.Generic;
namespace SYBENO.DesignData
{
	public class H2PeriodicConfigViewModelDD : BaseViewModelDD
	{
		/// <summary>
		/// Created only in the constructor, so every property depends on it and none of them checks
		/// it for null.
		/// </summary>
		private H2PeriodicCalculator calculator;

		public List<EnumTrans<GAS_LINE_ENUM>> InputModes
		{
			get
			{
				return this.calculator.InputModes;
			}
		}

		public ushort AutoZeroMinutes
		{
			get
			{
				return this.calculator.AutoZeroMinutes;
			}
			set
			{
				this.calculator.AutoZeroMinutes = value;
				this.Calculate();
			}
		}

		/// <summary>
		/// Unlike the other minimum and maximum properties, this limit is a constant and is not
		/// read from the calculator.
		/// </summary>
		public ushort AutoZeroMinutesMax
		{
			get
			{
				return 22;
			}
		}

		public ushort FrequencySec
		{
			get
			{
				return this.calculator.FrequencySec;
			}
			set
			{
				this.calculator.FrequencySec = value;
				this.Calculate();
			}
		}

		public ushort L1TestLengthMinutes
		{
			get
			{
				return this.calculator.L1TestLengthMinutes;
			}
			set
			{
				this.calculator.L1TestLengthMinutes = value;
				this.Calculate();
			}
		}

		public GAS_LINE_ENUM InputMode
		{
			get
			{
				return this.calculator.InputMode;
			}
		}

		/// <summary>
		/// True only when InputMode is 3; any other value, including 1 and 2, gives false.
		/// </summary>
		public bool L2Visible
		{
			get
			{
				return this.calculator.InputMode == (GAS_LINE_ENUM)3;
			}
		}

		/// <summary>
		/// Values 1 and 3 share one text, value 2 has its own, and any other value falls to the
		/// empty string.
		/// </summary>
		public string LineMode
		{
			get
			{
				switch(this.calculator.InputMode)
				{
				case (GAS_LINE_ENUM)1:
				case (GAS_LINE_ENUM)3:
					return "Both L1 and L2 tests";
				case (GAS_LINE_ENUM)2:
					return "L2 Test only";
				default:
					return "";
				}
			}
		}

		public bool L1L2Clean
		{
			get
			{
				return this.calculator.L1L2Clean;
			}
			set
			{
				this.calculator.L1L2Clean = value;
			}
		}

		public ushort L2TestLengthMinutesMin
		{
			get
			{
				return this.calculator.L2TestLengthMinutesMin;
			}
		}

		public ushort L2TestLengthMinutesMax
		{
			get
			{
				return this.calculator.L2TestLengthMinutesMax;
			}
		}

		public ushort L2TestLengthMinutes
		{
			get
			{
				return this.calculator.L2TestLengthMinutes;
			}
			set
			{
				this.calculator.L2TestLengthMinutes = value;
			}
		}

		public ushort CleanMinutesMin
		{
			get
			{
				return this.calculator.CleanMinutesMin;
			}
		}

		public ushort CleanMinutesMax
		{
			get
			{
				return this.calculator.CleanMinutesMax;
			}
		}

		public ushort CleanMinutes
		{
			get
			{
				return this.calculator.CleanMinutes;
			}
			set
			{
				this.calculator.CleanMinutes = value;
			}
		}

		public ushort PauseMinutes
		{
			get
			{
				return this.calculator.PauseMinutes;
			}
			set
			{
				this.calculator.PauseMinutes = value;
				this.Calculate();
			}
		}

		public int DutyCycleMinutes
		{
			get
			{
				return this.calculator.DutyCycleMinutes;
			}
		}

		public string DutyCycleStats
		{
			get
			{
				return this.calculator.DutyCycleStats;
			}
		}

		public ushort Cycles
		{
			get
			{
				return this.calculator.Cycles;
			}
			set
			{
				this.calculator.Cycles = value;
			}
		}

		public string CyclesTotalDuration
		{
			get
			{
				return this.calculator.CyclesTotalDuration;
			}
		}

		/// <summary>
		/// IsChanged always reports true and IsBusy always reports false, whatever the calculator
		/// holds.
		/// </summary>
		public bool IsChanged
		{
			get
			{
				return true;
			}
		}

		public bool IsBusy
		{
			get
			{
				return false;
			}
		}

		public H2PeriodicConfigViewModelDD()
		{
			// The arguments are fixed, so every instance starts from the same calculator settings.
			this.calculator = new H2PeriodicCalculator(1, (GAS_LINE_ENUM)3, 10, 5, true, 5, 1, 10, 10, 10, "");
		}

		private void Calculate()
		{
		}
	}
}
