/*
 * Supplies the strings manager that QrReportManager creates for a dealer. The constructor only
 * forwards the dealer to ReportStringsManager. Every override except bindPGas throws
 * NotImplementedException, so sample, memory-slot and label lookups must not be routed through
 * this type. bindPGas returns without touching the ReportData it receives.
 */
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.K1.Data.Analyzer;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;

namespace AASW08_Lib.Core.Report
{
    public class QrReportStringsManager : ReportStringsManager
    {
        /// <summary>
        /// The dealer is passed straight to the base class, and no QR-specific state is kept.
        /// </summary>
        public QrReportStringsManager(DEALER_ENUM? dealer) : base(dealer)
        {

        }

        public override MemorySlotLib ConvertSnapToMemory(DataOutput dt, DateTime sampleDate, ushort? sampleNumber, AnalyzerData aData, string notes = null)
        {
            throw new NotImplementedException();
        }

        public override string GetLabel(byte reportListEnum, Configuration5 cfg5, List<SensorLib> sensors, K1AnalyzerData k1AData = null, J1MeasLabel j1Meas = null)
        {
            throw new NotImplementedException();
        }

        public override string GetMU(byte rpt, Configuration5 cfg5, byte? analysesMUForJ1 = null, K1AnalyzerData k1AData = null)
        {
            throw new NotImplementedException();
        }

        public override string GetTag(byte rpt, J1MeasLabel j1Meas)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The out parameter alarmed is never assigned, because the body throws before returning.
        /// </summary>
        public override string GetValue(byte rpt, MemorySlotSampleLib sample, FuelLib fuel, Configuration5 cfg5, J1MeasLabel j1Meas, out bool alarmed)
        {
            throw new NotImplementedException();
        }

        protected override void bindDraft(MemorySlotSampleLib sample, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas)
        {
            throw new NotImplementedException();
        }

        protected override void bindPressure(MemorySlotSampleLib sample, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas)
        {
            throw new NotImplementedException();
        }

        protected override void bindTemperature(MemorySlotSampleLib sample, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas)
        {
            throw new NotImplementedException();
        }

        protected override void bindTightness(MemorySlotSampleLib sample, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas)
        {
            throw new NotImplementedException();
        }

        protected override void bindVelocity(MemorySlotSampleLib sample, ReportData rd, Configuration5 cfg5, byte altitudeMu, List<J1MeasLabel> j1Meas)
        {
            throw new NotImplementedException();
        }

        protected override void bindVentilation(MemorySlotSampleLib sample, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Calling this leaves the ReportData exactly as it was passed in.
        /// </summary>
        protected override void bindPGas(MemorySlotSampleLib sample, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas)
        {

        }
    }
}
