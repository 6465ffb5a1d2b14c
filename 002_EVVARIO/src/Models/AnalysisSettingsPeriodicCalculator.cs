/*
 * Holds the settings of a periodic analysis run and keeps them consistent with limits derived from
 * each other: samples per cycle, sample interval, cycle count, cycle interval, repetitions,
 * autozero and clean minutes, and a scheduled start. Each public setter and Set method clamps the
 * incoming value to a Max or Min property computed from the current values of the other settings,
 * so the order in which settings change affects the result. Any stored value that actually changes
 * sets IsChanged, which the constructor clears after its own assignments. After an interval
 * changes, the Duration escalation step may rewrite it in a larger unit.
 */
using AASW08_Lib.Core.Data.Analyzer;
using System;

namespace EVVARIO.Models
{
    /// <summary>
    /// helper class to make calculations on maximum values for <see cref="JAnalysisSettingsPeriodic"/>
    /// it includes automatic escalation of timebase units
    /// </summary>
    public class AnalysisSettingsPeriodicCalculator
    {
        private ushort samples;

        private Duration sampleInterval;

        private ushort cycles;

        /// <summary>
        /// Interval between cycle starts; every sample-related limit uses its length in seconds as
        /// the time budget of one cycle.
        /// </summary>
        private Duration tCycleNext;

        private ushort repetitions;

        /// <summary>
        /// Minutes; every calculation converts them to seconds with a factor of 60.
        /// </summary>
        private ushort autozero_m;

        private ushort clean_m;

        private bool periodicScheduled;

        private DateTime periodicScheduledTime;

        private bool isChanged;

        public AnalysisSettingsPeriodicCalculator(ushort samples, ushort sampleInterval, UNIT_TIME_ENUM sampleIntervalMU, ushort cycles, ushort cycleInterval, UNIT_TIME_ENUM cycleMU, ushort repetitions, ushort autozero_m, ushort clean_m, AASW08_Lib.Core.Data.Analyzer.DataStructs.DATE dataLoggerStart)
        {
            this.samples = samples;
            this.sampleInterval = new Duration
            {
                DurationAdimensional = sampleInterval,
                MU = sampleIntervalMU
            };
            this.cycles = cycles;
            this.tCycleNext = new Duration
            {
                DurationAdimensional = cycleInterval,
                MU = cycleMU
            };
            this.repetitions = repetitions;
            this.autozero_m = autozero_m;
            // Goes through the Clean_m setter while clean_m is still zero, so the initial value is
            // limited by MaxAutozeroOrPurgeMin computed from the fields assigned above.
            this.Clean_m = clean_m;
            // A DATE that cannot form a valid DateTime yields DateTime.MinValue and leaves the
            // schedule disabled.
            this.PeriodicScheduledTime = this.DateTimeFromDATE(dataLoggerStart, out bool internalState);
            this.PeriodicScheduled = internalState;
            // Cleared last because the setters above may have set it during construction.
            this.IsChanged = false;
        }

        public bool IsChanged { get => isChanged; private set => isChanged = value; }

        public ushort Samples
        {
            get => samples;
            set
            {
                // Example: with autozero 2 min, clean 3 min, a 30 s interval and a 600 s cycle, 11
                // samples need 120+180+10*30 = 600 s and are kept, while 12 samples need 630 s and
                // fall back to MaxSamples, which is 11.
                int totalDuration = this.TotalDuration(Autozero_m, Clean_m, value, SampleInterval).DurationSeconds;
                int tCycleLimit = TCycleNext.DurationSeconds;
                ushort newSamples;
                if (totalDuration <= tCycleLimit)
                {
                    newSamples = value;
                }
                else
                {
                    newSamples = MaxSamples;
                }

                if (samples != newSamples)
                {
                    IsChanged = true;
                }

                samples = newSamples;
            }
        }

        public Duration SampleInterval => sampleInterval;

        public ushort Cycles
        {
            get => cycles;
            set
            {
                ushort newCycles;
                // MaxCycles is how many cycle intervals fit in a day, e.g. 86400 / 600 = 144.
                if (value <= MaxCycles)
                {
                    newCycles = value;
                }
                else
                {
                    newCycles = MaxCycles;
                }

                if (cycles != newCycles)
                {
                    IsChanged = true;
                }

                cycles = newCycles;
            }
        }

        public Duration TCycleNext => tCycleNext;

        public ushort Repetitions
        {
            get => repetitions;
            set
            {
                ushort newRepetitions;
                // With 11 samples and 144 cycles the limit is 16000 / 1584 = 10.
                if (value <= MaxRepetitions)
                {
                    newRepetitions = value;
                }
                else
                {
                    newRepetitions = MaxRepetitions;
                }

                if (repetitions != newRepetitions)
                {
                    IsChanged = true;
                }

                repetitions = newRepetitions;
            }
        }

        public ushort Autozero_m
        {
            get => autozero_m;
            set
            {
                ushort newAutozero;
                // The allowed increase is the spare minutes per cycle from MaxAutozeroOrPurgeMin,
                // measured from the current autozero value; lowering the value is never limited.
                if (value <= autozero_m + MaxAutozeroOrPurgeMin)
                {
                    newAutozero = value;
                }
                else
                {
                    newAutozero = (ushort)(autozero_m + MaxAutozeroOrPurgeMin);
                }

                if (autozero_m != newAutozero)
                {
                    IsChanged = true;
                }

                autozero_m = newAutozero;
            }
        }

        public ushort Clean_m
        {
            get => clean_m;
            set
            {
                ushort newClean;
                // Same rule as Autozero_m, measured from the current clean value.
                if (value <= clean_m + MaxAutozeroOrPurgeMin)
                {
                    newClean = value;
                }
                else
                {
                    newClean = (ushort)(clean_m + MaxAutozeroOrPurgeMin);
                }

                if (clean_m != newClean)
                {
                    IsChanged = true;
                }

                clean_m = newClean;
            }
        }

        public DateTime PeriodicScheduledTime
        {
            get => periodicScheduledTime;
            set
            {
                if (periodicScheduledTime != value)
                {
                    IsChanged = true;
                }

                periodicScheduledTime = value;
            }
        }

        public bool PeriodicScheduled
        {
            get => periodicScheduled;
            set
            {
                if (periodicScheduled != value)
                {
                    IsChanged = true;
                }

                // Enabling the schedule without a valid time stamps the current local time, and
                // that assignment sets IsChanged through the PeriodicScheduledTime setter.
                if (value && PeriodicScheduledTime == DateTime.MinValue)
                {
                    PeriodicScheduledTime = DateTime.Now;
                }

                periodicScheduled = value;
            }
        }

        /// <summary>
        ///  read document 12014 - Espec Inicializacao
        /// </summary>
        public ushort MaxSamples
        {
            get
            {
                // Spare cycle time after autozero and clean, divided by the sample interval, plus
                // one for the sample taken at the start: (600-120-180)/30+1 = 11. The result is
                // clamped to 0..65535.
                var val = ((TCycleNext.DurationSeconds - (Autozero_m * 60) - (Clean_m * 60)) / SampleInterval.DurationSeconds) + 1;
                return val < 0 ? (ushort)0 : val <= 65535 ? (ushort)val : (ushort)65535;
            }
        }

        /// <summary>
        /// read document 12015 - Espec Inicializacao
        /// </summary>
        public Duration MaxSampleInterval
        {
            get
            {
                int duration;

                // The same spare time spread over the Samples-1 gaps between samples, e.g. 300 /
                // 10 = 30 s; with one sample or none the whole spare time is returned. The result
                // is always in seconds.
                int calc_n = TCycleNext.DurationSeconds - (Autozero_m * 60) - (Clean_m * 60);
                duration = (Samples > 1) ? calc_n / (Samples - 1) : calc_n;

                return new Duration { DurationAdimensional = duration, MU = UNIT_TIME_ENUM.SEC };
            }
        }

        /// <summary>
        /// read document 12016 - Espec Inicializacao
        /// </summary>
        public ushort MaxCycles
        {
            get
            {
                ushort cycles;
                // Integer division drops a partial final cycle, e.g. a 700 s cycle gives 123.
                var val = 86400 / TCycleNext.DurationSeconds;
                cycles = (val <= 65535) ? (ushort)val : (ushort)65535;
                return cycles;
            }
        }

        public Duration MaxTCycleNext
        {
            get
            {
                int autoZero_s = Autozero_m * 60;
                int clean_s = Clean_m * 60;
                // Active time of one cycle: autozero, clean and the Samples-1 gaps between
                // samples.
                int measures_s = (Samples * SampleInterval.DurationSeconds) - SampleInterval.DurationSeconds;

                int time_s = autoZero_s + clean_s + measures_s;
                int totalCycles_s = Cycles * time_s;
                // Day time left after all cycles run back to back is shared equally among the
                // cycles (at least one) and added to one cycle's active time. Example: 600 s of
                // activity with 100 cycles leaves 26400 s, or 264 s each, so the limit is 864 s
                // and 100 such cycles fill one day.
                int total_s = 86400 - totalCycles_s;
                int cycles = Cycles;
                if (cycles < 1)
                {
                    cycles = 1;
                }

                int maxTCycleFraction = total_s / cycles;
                int maxTCycle = time_s + maxTCycleFraction;
                return new Duration { DurationAdimensional = maxTCycle, MU = UNIT_TIME_ENUM.SEC };
            }
        }

        public Duration MinTCycleNext
        {
            get
            {
                int autoZero_s = Autozero_m * 60;
                int clean_s = Clean_m * 60;
                int measures_s = (Samples * SampleInterval.DurationSeconds) - SampleInterval.DurationSeconds;

                int time_s = autoZero_s + clean_s + measures_s;
                // One second above the active time, so a cycle is never shorter than its own
                // measurement, e.g. 601 s for 600 s of activity.
                return new Duration { DurationAdimensional = time_s + 1, MU = UNIT_TIME_ENUM.SEC };
            }
        }

        public ushort MaxRepetitions
        {
            get
            {
                // The product is computed in int; a zero product returns the full 16000.
                return (Samples * Cycles) > 0 ? (ushort)(16000 / (Samples * Cycles)) : (ushort)16000;
            }
        }

        public ushort MaxAutozeroOrPurgeMin
        {
            get
            {
                int autoZero_s = Autozero_m * 60;
                int clean_s = Clean_m * 60;
                int measures_s = (Samples * SampleInterval.DurationSeconds) - SampleInterval.DurationSeconds;

                int time_s = autoZero_s + clean_s + measures_s;
                // The same daily spare time as MaxTCycleNext, per cycle, capped at 65535 s and
                // returned in whole minutes: 100 cycles of 600 s leave 264 s each, giving 4
                // minutes, while 144 such cycles leave 0.
                int totalCycles_s = Cycles * time_s;
                const int oneDay_s = 3600 * 24;
                int total_s = oneDay_s - totalCycles_s;
                int cycles = Cycles;
                if (cycles < 1)
                {
                    cycles = 1;
                }

                int maxTCycleFraction = total_s / cycles;
                if (maxTCycleFraction > 65535)
                {
                    maxTCycleFraction = 65535;
                }

                return (ushort)(maxTCycleFraction / 60);
            }
        }

        public void SampleIntervalSetMU(UNIT_TIME_ENUM mu)
        {
            // Converts the current interval to the new unit; if the converted interval would make
            // the cycle's active time exceed the cycle interval, the longest fitting interval in
            // seconds is stored instead. Only a change in total seconds sets IsChanged here, not a
            // change of unit alone.
            int oldDuration = SampleInterval.DurationSeconds;
            int converted = SampleInterval.DurationConv(mu);
            var tempDuration = new Duration { DurationAdimensional = converted, MU = mu };

            int totalDuration = this.TotalDuration(Autozero_m, Clean_m, Samples, tempDuration).DurationSeconds;
            int tCycleLimit = TCycleNext.DurationSeconds;
            if (totalDuration > tCycleLimit)
            {
                // MaxSampleInterval is rebuilt on each read from Samples, autozero, clean and the
                // cycle interval, none of which change here, so both reads agree.
                sampleInterval.DurationAdimensional = MaxSampleInterval.DurationAdimensional;
                sampleInterval.MU = MaxSampleInterval.MU;
            }
            else
            {
                sampleInterval.DurationAdimensional = converted;
                sampleInterval.MU = mu;
            }

            if (oldDuration != SampleInterval.DurationSeconds)
            {
                IsChanged = true;
            }

            BumpSampleIntervalTimeMU();
        }

        public void SampleIntervalSetInterval(ushort amount)
        {
            int oldDuration = SampleInterval.DurationSeconds;

            // The amount is read in the current unit; an amount that overfills the cycle is
            // replaced by MaxSampleInterval, which switches the stored unit to SEC.
            var tempDuration = new Duration { DurationAdimensional = amount, MU = SampleInterval.MU };

            int totalDuration = this.TotalDuration(Autozero_m, Clean_m, Samples, tempDuration).DurationSeconds;
            int tCycleLimit = TCycleNext.DurationSeconds;
            if (totalDuration > tCycleLimit)
            {
                sampleInterval.DurationAdimensional = MaxSampleInterval.DurationAdimensional;
                sampleInterval.MU = MaxSampleInterval.MU;
            }
            else
            {
                sampleInterval.DurationAdimensional = amount;
            }

            if (oldDuration != SampleInterval.DurationSeconds)
            {
                IsChanged = true;
            }

            BumpSampleIntervalTimeMU();
        }

        public void TCycleNextSetMU(UNIT_TIME_ENUM mu)
        {
            // Both bounds are computed from the current samples, interval, cycles, autozero and
            // clean before anything changes; a converted value outside them is stored as that
            // bound in seconds.
            int oldDuration = TCycleNext.DurationSeconds;
            int converted = TCycleNext.DurationConv(mu);
            var max = MaxTCycleNext;
            var min = MinTCycleNext;
            var comparison = new Duration { DurationAdimensional = converted, MU = mu };
            if (comparison.DurationSeconds > max.DurationSeconds)
            {
                // TCycleNext returns the stored Duration object itself, so assigning through it
                // updates the field; this compiles only because Duration is a reference type.
                TCycleNext.DurationAdimensional = max.DurationSeconds;
                TCycleNext.MU = UNIT_TIME_ENUM.SEC;
            }
            else if (comparison.DurationSeconds < min.DurationSeconds)
            {
                TCycleNext.DurationAdimensional = min.DurationSeconds;
                TCycleNext.MU = UNIT_TIME_ENUM.SEC;
            }
            else
            {
                TCycleNext.DurationAdimensional = converted;
                TCycleNext.MU = mu;
            }

            if (oldDuration != TCycleNext.DurationSeconds)
            {
                IsChanged = true;
            }

            this.BumpTCycleTimeMU();
        }

        public void TCycleNextSetInterval(ushort amount)
        {
            // Same clamping as TCycleNextSetMU, with the amount read in the current unit.
            int oldDuration = TCycleNext.DurationSeconds;
            var max = MaxTCycleNext;
            var min = MinTCycleNext;
            var comparison = new Duration { DurationAdimensional = amount, MU = TCycleNext.MU };
            if (comparison.DurationSeconds > max.DurationSeconds)
            {
                TCycleNext.DurationAdimensional = max.DurationSeconds;
                TCycleNext.MU = UNIT_TIME_ENUM.SEC;
            }
            else if (comparison.DurationSeconds < min.DurationSeconds)
            {
                TCycleNext.DurationAdimensional = min.DurationSeconds;
                TCycleNext.MU = UNIT_TIME_ENUM.SEC;
            }
            else
            {
                TCycleNext.DurationAdimensional = amount;
            }

            if (oldDuration != TCycleNext.DurationSeconds)
            {
                IsChanged = true;
            }

            this.BumpTCycleTimeMU();
        }

        private Duration TotalDuration(ushort tempAutozero_m, ushort tempClean_m, ushort tempSamples, Duration tempSampleInterval)
        {
            int autoZero_s = tempAutozero_m * 60;
            int clean_s = tempClean_m * 60;
            // Uses Samples minus one gaps because the first sample is taken at the start of the
            // measurement; zero samples give a negative term.
            int measures_s = (tempSamples - 1) * tempSampleInterval.DurationSeconds;
            int time_s = autoZero_s + clean_s + measures_s;
            return new Duration { MU = UNIT_TIME_ENUM.SEC, DurationAdimensional = time_s };
        }

        private DateTime DateTimeFromDATE(AASW08_Lib.Core.Data.Analyzer.DataStructs.DATE analyzerDateTime, out bool state)
        {
            try
            {
                var localDateTime = analyzerDateTime;
                // The DATE year is an offset from 2000, and seconds are set to zero. Any
                // out-of-range field makes the DateTime constructor throw; the catch reports this
                // as state false with DateTime.MinValue.
                var dateTime = new DateTime(2000 + localDateTime.yer,
                                            localDateTime.mth,
                                            localDateTime.day,
                                            localDateTime.hrs,
                                            localDateTime.min,
                                            0);
                state = true;
                return dateTime;
            }
            catch
            {
                state = false;
                return DateTime.MinValue;
            }
        }

        private void BumpSampleIntervalTimeMU()
        {
            // DurationEscalation reports an amount and a unit for the same duration. They are
            // written back only when the unit differs, and that rewrite sets IsChanged.
            SampleInterval.DurationEscalation(out ushort seconds, out UNIT_TIME_ENUM mu);
            if (mu != SampleInterval.MU)
            {
                IsChanged = true;
                SampleInterval.DurationAdimensional = seconds;
                SampleInterval.MU = mu;
            }
        }

        private void BumpTCycleTimeMU()
        {
            // Same escalation for the cycle interval, run after every change so that the stored
            // unit follows the clamped value.
            TCycleNext.DurationEscalation(out ushort seconds, out UNIT_TIME_ENUM mu);
            if (mu != TCycleNext.MU)
            {
                IsChanged = true;
                TCycleNext.DurationAdimensional = seconds;
                TCycleNext.MU = mu;
            }
        }
    }
}
