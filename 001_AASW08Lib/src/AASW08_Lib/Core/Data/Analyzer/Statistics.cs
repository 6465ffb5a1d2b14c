/*
 * Decodes a STATISTICS record from raw bytes once, in the constructor, and exposes its fields
 * read-only through Instance.
 */
using System;

namespace AASW08_Lib.Core.Data.Analyzer
{
	public class Statistics : VComBindable
	{
		/// <summary>
		/// Readonly: set once by the constructor and never replaced.
		/// </summary>
		private readonly DataStructs.STATISTICS Data;

		public DataStructs.STATISTICS Instance => Data;

		public Statistics(byte[] rawData)
		{
			Data = this.FromRawByte<DataStructs.STATISTICS>(rawData);
		}

		public DateTime LastPowerup => Instance.LastPowerup;

		public uint WorkingDays => Instance.working_days;

		public uint WorkingSeconds => Instance.working_secs;

		public uint ChargeCycle => Instance.charge_cycles;

		public uint ChargeSeconds => Instance.charging_secs;

		/// <summary>
		/// Array properties hand out the record's own arrays, so element changes by a caller show
		/// in later reads.
		/// </summary>
		public uint[] Analyses => Instance.analysisNum;

		public uint Drafts => Instance.draftNum;

		public uint[] Tightness => Instance.tightnessNum;

		/// <summary>
		/// Holds STATISTIC_MEASURE values, the type Sensor keeps in StatististicsVolatile.
		/// </summary>
		public DataStructs.STATISTIC_MEASURE[] Measures => Instance.measures;

		public ushort H2PeristalticPumpError => Instance.H2_PeristalticPumpError;

		public ushort H2HotReboot => Instance.cntHotReboot;

		public byte Version => Instance.version;
	}
}
