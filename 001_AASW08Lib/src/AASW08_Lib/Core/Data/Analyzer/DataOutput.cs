/*
 * Abstract measurement output that holds references to analysis, fuel, calculation and report
 * data, plus a data-logger view. Every data-logger property reads the subclass-supplied
 * DataloggerSample each time it is accessed and never caches it. Subclasses provide Type, Version,
 * the raw byte encoding, Copy and the internal structs.
 */
using System;
using System.Runtime.CompilerServices;

using MITEVEX.Lang.Core;
using MITEVEX.VCom;

using AASW08_Lib.Core.Report;

namespace AASW08_Lib.Core.Data.Analyzer
{
	public abstract class DataOutput : VComBindable
	{
		protected Analysis analysis;
		protected Fuel fuel;
		protected Calculation calculation;
		protected ReportData _ReportData;

		#region Properties
		// MEASURES
		public abstract byte Type { get; set; }

		public abstract byte Version { get; set; }

		// ANALYSIS
		public Analysis Analysis
		{
			get { return analysis; }
			set { analysis = value; }
		}

		// FUEL
		public Fuel Fuel
		{
			get { return fuel; }
			set { fuel = value; }
		}

		// CALCULATIONS
		public Calculation Calculation
		{
			get { return calculation; }
			set { calculation = value; }
		}

		public ReportData PrintReportData
		{
			get { return _ReportData; }
			set { _ReportData = value; }
		}

		public virtual bool DataLoggerAutoZeroDone { get { return DataloggerSample.AutozeroDone(); } }
		public virtual bool DataLoggerCleanDone { get { return DataloggerSample.CleanDone(); } }
		/// <summary>
		/// L1 and L2 each test one flag bit, so they are true whenever that bit is set, whatever
		/// other bits statuses holds.
		/// </summary>
		public virtual bool DataLoggerL1 { get { return (DataloggerSample.statuses & DL_STATUSES_ENUM.L1_STATUS) == DL_STATUSES_ENUM.L1_STATUS; } }
		public virtual bool DataLoggerL2 { get { return (DataloggerSample.statuses & DL_STATUSES_ENUM.L2_STATUS) == DL_STATUSES_ENUM.L2_STATUS; } }
		public virtual e_DataLoggerSimplifiedState DataLoggerRealWorldStatus 
		{
			get 
			{
				// on must equal exactly 1; any other value, and any status besides run, wait or
				// pause, reports Idle.
				if (DataloggerSample.on == 1)
				{
					switch (DataloggerSample.status)
					{
						case DL_STATUS_ENUM.DL_RUN: return e_DataLoggerSimplifiedState.Running;
						case DL_STATUS_ENUM.DL_WAIT: return e_DataLoggerSimplifiedState.WaitingToPause;
						case DL_STATUS_ENUM.DL_PAUSE: return e_DataLoggerSimplifiedState.Paused;
						default: return e_DataLoggerSimplifiedState.Idle;
					}
				}
				else
				{
					return e_DataLoggerSimplifiedState.Idle;
				}
			}
		}
		/// <summary>
		/// These four counters pass the sample's fields through as stored, with no scaling or
		/// conversion.
		/// </summary>
		public virtual uint DataLoggerSamplesAcquiredCount { get { return DataloggerSample.number; } }
		public virtual uint DataLoggerSamplesToAcquireCount { get { return DataloggerSample.sample; } }
		public virtual uint DataLoggerCountdownSeconds { get { return DataloggerSample.time; } }
		public virtual uint DataLoggerPeriodSeconds { get { return DataloggerSample.period_s; } }

		#endregion Properties

		#region Methods
		public abstract DataOutput Copy();
		public abstract byte[] ToRawByte();
		#region not exposed in Properties : but exposed in public methods.
		// Resultats de export rapport d'analyse PDF
		internal abstract DataStructs.ANALYSIS_AVG_RANGE AvgRange { get; set; }
		internal abstract DataStructs.DATA_LOGGER_SAMPLE DataloggerSample { get; set; }
		#endregion not exposed in Properties : but exposed in public methods.

		public enum e_DataLoggerSimplifiedState
		{
			Idle, Running, WaitingToPause, Paused
		}
		#endregion Methods
	}
}
