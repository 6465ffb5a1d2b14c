using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;
using mitevex.j1grpc;

namespace EVVARIO.Services
{
    /// <summary>
    /// The fields the JAnalyzerService files (and 003's JGrpcAnalyzerService) use, declared once, and the members of AnalyzerService
    /// common to the J1 services, read from the J1's configuration pages (KAnalyzerService.cs reads its own from the session managers).
    /// </summary>
    public abstract partial class JAnalyzerService
    {
        protected JAnalyzerService(SessionService sessionService, LibCommunicationManager libComm) : base(sessionService, libComm)
        {
        }

        protected ExternalConfig _configExt;
        protected AnalysisDataElements _MeasuresListAvailable;
        protected AnalysisDataElements _ReportsListAvailable;
        protected Operatori _originalOperators;
        protected OperatorsLib _operators;
        protected byte? _operatorCurrentIndex;
        protected InfoService _infoService;
        protected Data _ReminderDate;
        protected SdkSysInfo _sysInfo;
        protected readonly List<SensorLib> _sensors = new List<SensorLib>();
        protected readonly List<FuelLib> _fuels = new List<FuelLib>();
        protected readonly List<MemorySlotLib> _memorySlots = new List<MemorySlotLib>();
        protected readonly Stopwatch _snapWatch = new Stopwatch();
        protected Headers _headers;

        public override e_AnalyzerType Family => e_AnalyzerType.J1;
        public override bool H20020 => false;
        public override bool H20010 => false;
        public override bool H20021 => false;
        public override bool H2AnyKind => false;
        public override bool J1 => true;
        public override J1Country J1Country => (J1Country)(_configExt?.CountryId?.CountryIndex ?? 0);
        public override string Model => _sysInfo?.Model ?? _configExt?.Model;
        public override string SerialNumber => _sysInfo?.SerialNumber ?? _configExt?.Serialnumber;

        public override e_DataLoggerModesU DataLoggerMode => (e_DataLoggerModesU)(_configExt?.Datalogger?.Mode ?? 0);
        public override bool AnalysisIsDataLogger => DataLoggerMode == e_DataLoggerModesU.DATA_LOGGER_DATALOGGER;
        /// <summary>
        /// The J1 keeps its datalogger interval in seconds.
        /// </summary>
        public override UNIT_TIME_ENUM DataLoggerIntervalUnit => UNIT_TIME_ENUM.UNIT_TIME_s;
        public override ushort DataLoggerIntervalMax(UNIT_TIME_ENUM timeEnum) => ushort.MaxValue;
        public override ushort DataLoggerSamplesMax => ushort.MaxValue;
        public override ushort DataLoggerInterval => (ushort)(_configExt?.Datalogger?.Interval ?? 0);
        public override ushort DataLoggerSamples => (ushort)(_configExt?.Datalogger?.Samples ?? 0);
        public override ushort MemoryPositionKx => 0;

        public override List<SensorLib> Sensors => _sensors;
        public override List<FuelLib> FuelsValid => _fuels;
        public override List<FuelLib> FuelsAll => _fuels;
        public override FuelLib FuelCurrent => _fuels.FirstOrDefault(f => f.Number == (_configExt?.Fuel ?? uint.MaxValue));
        public override List<Operator> Operators => _operators?.List ?? new List<Operator>();
        public override byte? OperatorCurrentIndex => _operatorCurrentIndex;

        public override IEnumerable<AnalysisDataElement> J1MeasuresListAvailable => _MeasuresListAvailable?.List ?? Enumerable.Empty<AnalysisDataElement>();
        public override IEnumerable<AnalysisDataElement> J1MeasuresListSelected => _configExt?.AnalysisList ?? Enumerable.Empty<AnalysisDataElement>();
        public override IEnumerable<AnalysisDataElement> J1ReportsListAvailable => _ReportsListAvailable?.List ?? Enumerable.Empty<AnalysisDataElement>();
        public override IEnumerable<AnalysisDataElement> J1ReportsListSelected => _configExt?.PrintingList ?? Enumerable.Empty<AnalysisDataElement>();
        public override List<byte> MeasuresListAvailable => J1MeasuresListAvailable.Select(d => (byte)d.Id).ToList();
        public override List<byte> MeasuresListSelected => J1MeasuresListSelected.Select(d => (byte)d.Id).ToList();
        public override List<byte> ReportsListAvailable => J1ReportsListAvailable.Select(d => (byte)d.Id).ToList();
        public override List<byte> ReportsListSelected => J1ReportsListSelected.Select(d => (byte)d.Id).ToList();

        public override byte AltitudeMU => 0;
        public override float Altitude => _configExt?.Altitude ?? 0;
        public override uint RhAir => _configExt?.RHair ?? 0;
        public override int SnapElapsedMs => (int)_snapWatch.ElapsedMilliseconds;
        public override bool MemorySlotsDownloaded { get; set; }
        public override List<MemorySlotLib> MemorySlots => _memorySlots;
        public override Headers ReportHeaders => _headers;
        public override InfoService Infoservice => _infoService;
        /// <summary>
        /// The J1 prints on its own printer.
        /// </summary>
        public override bool PrinterIsBle => false;
    }
}
