/*
 * Decodes an analyzer statistics block from raw bytes once, at construction, and exposes its
 * fields read-only. These cover power-up time, working and charging totals, counters for analyses,
 * drafts and tightness tests, stored measures and the block version.
 */
using System;
using AASW08_Lib.Core.Data.Analyzer;

namespace AASW08_Lib.Core.K1.Data.Analyzer
{
    public class K1Statistics : VComBindable
    {
        /// <summary>
        /// Decoded once in the constructor and never reassigned, so every property reflects the
        /// bytes given at construction.
        /// </summary>
        private readonly K1DataStructs.EEpDataStats statistics;
        public K1DataStructs.EEpDataStats Instance
        {
            get
            {
                return this.statistics;
            }
        }
        public K1Statistics(byte[] rawData)
        {
            this.statistics = this.FromRawByte<K1DataStructs.EEpDataStats>(rawData);
        }
        /// <summary>
        /// Converted from the stored time structure on every read.
        /// </summary>
        public DateTime LastPowerup
        {
            get
            {
                return this.Instance.last_powerup.ToDateTime();
            }
        }
        public uint WorkingDays
        {
            get
            {
                return this.Instance.working_days;
            }
        }
        /// <summary>
        /// Read straight from its own field, independent of WorkingDays. Nothing here combines the
        /// two.
        /// </summary>
        public uint WorkingSeconds
        {
            get
            {
                return this.Instance.working_secs;
            }
        }
        public uint ChargeCycle
        {
            get
            {
                return this.Instance.charge_cycles;
            }
        }
        public uint ChargeSeconds
        {
            get
            {
                return this.Instance.charging_secs;
            }
        }
        /// <summary>
        /// Returns the array held in the decoded data, not a copy of its elements. Changing an
        /// element changes what later reads return, and the same holds for Tightness and Measures.
        /// </summary>
        public uint[] Analyses
        {
            get
            {
                return this.Instance.analysisNum;
            }
        }
        public uint Drafts
        {
            get
            {
                return this.Instance.draftNum;
            }
        }
        public uint[] Tightness
        {
            get
            {
                return this.Instance.tightnessNum;
            }
        }
        public K1DataStructs.Measure[] Measures
        {
            get
            {
                return this.Instance.measures;
            }
        }
        public byte Version
        {
            get
            {
                return this.Instance.version;
            }
        }
    }
}
