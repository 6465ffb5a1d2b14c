/*
 * Holds a data-logger snapshot behind the DataOutput abstraction. SetDataLoggerProps stores the
 * status and the four counters in private fields, and the overridden DataLogger properties return
 * them unchanged. The logger sample is kept apart through DataloggerSample, a plain get/set pair.
 * DataLoggerL1 and DataLoggerL2 return false whatever has been set.
 */
using System;

using sw = mitevex.j1grpc;
using AASW08_Lib.Core.Data.Analyzer;
using static AASW08_Lib.Core.Data.Analyzer.DataStructs;

namespace AASW08_Lib.Core.J1
{
    public class J1DataOutput : DataOutput
    {
        /// <summary>
        /// Written only together by SetDataLoggerProps. Until that call they keep their defaults,
        /// so each count property reports 0 and the status is the enum's default value.
        /// </summary>
        private uint dlSamplesAcquired, dlSamplesToAcquire,
            dlSampleCountdown, dlSamplePeriodSeconds;
        private e_DataLoggerSimplifiedState realWorldStatus;

        public override byte Type 
        { 
            get { throw new NotImplementedException(); } 
            set { throw new NotImplementedException(); } 
        }
        public override byte Version
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }
        public override bool DataLoggerAutoZeroDone => throw new NotImplementedException();
        public override bool DataLoggerCleanDone => throw new NotImplementedException();
        /// <summary>
        /// Constant false: no stored state feeds these two flags.
        /// </summary>
        public override bool DataLoggerL1 => false;
        public override bool DataLoggerL2 => false;
        public override e_DataLoggerSimplifiedState DataLoggerRealWorldStatus 
            => realWorldStatus;
        public override uint DataLoggerSamplesAcquiredCount
            => dlSamplesAcquired;
        public override uint DataLoggerSamplesToAcquireCount
            => dlSamplesToAcquire;
        public override uint DataLoggerCountdownSeconds
            => dlSampleCountdown;
        public override uint DataLoggerPeriodSeconds 
            => dlSamplePeriodSeconds;
        internal override ANALYSIS_AVG_RANGE AvgRange 
        { 
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Backing field for DataloggerSample. SetDataLoggerProps does not touch it, so the sample
        /// and the counters can be set in any order.
        /// </summary>
        private DATA_LOGGER_SAMPLE dataLoggerSample;
        internal override DATA_LOGGER_SAMPLE DataloggerSample
        {
            get { return dataLoggerSample; }
            set { dataLoggerSample = value; }
        }

        public override DataOutput Copy()
        {
            throw new NotImplementedException();
        }

        public override byte[] ToRawByte()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Overwrites all five values with no range checks. For example, passing 3 acquired and 10
        /// to acquire makes the properties report exactly 3 and 10, and nothing relates the
        /// countdown to the period.
        /// </summary>
        public void SetDataLoggerProps(
            e_DataLoggerSimplifiedState realWorldStatus,
            uint dlSamplesAcquired, uint dlSamplesToAcquire,
            uint dlSampleCountdown, uint dlSamplePeriodSeconds)
        {
            this.realWorldStatus = realWorldStatus;
            this.dlSamplesAcquired = dlSamplesAcquired;
            this.dlSamplesToAcquire = dlSamplesToAcquire;
            this.dlSampleCountdown = dlSampleCountdown;
            this.dlSamplePeriodSeconds = dlSamplePeriodSeconds;
        }
    }
}
