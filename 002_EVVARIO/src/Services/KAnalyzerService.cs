/*
 * Exposes the analyzer's state through the AnalyzerService overrides, reading
 * AnalyzerDataProvider.AnalyzerData on every access, and builds the communication manager that the
 * base class uses. Each property reads the current data afresh, so its value follows any
 * replacement of the provider's data. While no data is loaded, each property returns a fallback
 * such as 0, false, UNKNOWN, ushort.MaxValue, null or an empty list. J1 support is reported as
 * absent: J1 is false, the country is fixed to Italy, and the J1 memory check completes at once
 * with false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using AASW08_Lib.Core;
using AASW08_Lib.Core.Communication;
using static AASW08_Lib.Core.Communication.CommunicationEnums;
using AASW08_Lib.Core.Data;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using AASW08_Lib.Extensions;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using MITEVEX.Utility;
using MITEVEX.Utility.Core;
using MITEVEX.VCom;
using MITEVEX.VComOverBle;
using mitevex.j1grpc;
using MITEVEX.BLE.Core;
using Google.Protobuf;
using Google.Protobuf.Collections;
//client Grpc
using EVVARIO.Models;
using EVVARIO.Extensions;

namespace EVVARIO.Services
{
    public sealed partial class KAnalyzerService : AnalyzerService
    {
        #region Fields

        /// <summary>
        /// Evaluated on each access rather than cached, so it can be null at any read, which is why
        /// every member below uses null-conditional access.
        /// </summary>
        private AnalyzerData CurrentData =>
            AnalyzerDataProvider.AnalyzerData;

        /// <summary>
        /// Starts with count 0 and maximum 1, so a wait blocks until a Release comes first, and a
        /// second Release with no wait in between throws SemaphoreFullException.
        /// </summary>
        private SemaphoreSlim commandLock = new SemaphoreSlim(0, 1);
        private LibSessionManager.ExitCode exitCode;
        private Request pendingRequest;
        private AnalyzerConfiguration configuration;
        private bool memorySlotsDownloaded;
        /// <summary>
        /// Evaluates to "KAnalyzerService: ", a prefix for messages.
        /// </summary>
        private const string NAMESPACE = nameof(KAnalyzerService) + ": ";

        #endregion


        #region --Costruttori--

        /// <summary>
        /// Gives the base class a LibCommunicationManager that wraps the given vcom for the
        /// Analyzer device family, with 0 as its last argument.
        /// </summary>
        public KAnalyzerService(SessionService sessionService, IVCom vcom) 
            :base (sessionService,
                 new LibCommunicationManager(
                     vcom,
                     e_DeviceFamily.Analyzer,
                     0))
        {
            //nothing to do
        }

        #endregion


        #region -- Proprietà pubbliche --

      
        public override e_AnalyzerType Family => CurrentData?.Family ?? e_AnalyzerType.UNKNOWN;

        public override bool H20020 => CurrentData?.H20020 ?? false;

        public override bool H20010 => CurrentData?.H20010 ?? false;

        public override bool H20021 => CurrentData?.H20021 ?? false;

        public override bool H2AnyKind => CurrentData?.H2AnyKind ?? false;

        public override bool J1 => false;

        public override J1Country J1Country => J1Country.Italy;

        public override string Model => CurrentData?.Model;

        public override string SerialNumber => CurrentData?.SerialNumber?.ToString();

        /// <summary>
        /// Converts the stored mode to the universal enum, with AS_E applied to each value; with no
        /// data the result is the zero value of e_DataLoggerModesU.
        /// </summary>
        public override e_DataLoggerModesU DataLoggerMode =>
            CurrentData?.DataLoggerMode.ToUniversalDlModeEnum(e => AS_E(e)) ?? 0;

        /// <summary>
        /// True only for the three synchronized timed acquisition modes listed here.
        /// </summary>
        public override bool AnalysisIsDataLogger =>
            DataLoggerMode == e_DataLoggerModesU.SYNCED_TIMED_ACQ_STAR_TOOL ||
            DataLoggerMode == e_DataLoggerModesU.OA_SYNCED_TIMED_ACQ ||
            DataLoggerMode == e_DataLoggerModesU.SYNCED_TIMED_ACQ;

        /// <summary>
        /// UNIT_TIME_MAX is the no-data value, and passing it to DataLoggerIntervalMax reaches the
        /// default branch and returns ushort.MaxValue.
        /// </summary>
        public override UNIT_TIME_ENUM DataLoggerIntervalUnit => CurrentData?.DataLoggerIntervalUnit ?? UNIT_TIME_ENUM.UNIT_TIME_MAX;

        /// <summary>
        /// Picks the maximum logging period for the given unit: for example, Minutes returns
        /// DataLoggerPeriodMax_m, while missing data or any unit not listed returns
        /// ushort.MaxValue.
        /// </summary>
        public override ushort DataLoggerIntervalMax(UNIT_TIME_ENUM timeEnum)
        {
            if (CurrentData == null)
            {
                return ushort.MaxValue;
            }
            switch (timeEnum)
            {
                case UNIT_TIME_ENUM.Seconds:

                    return CurrentData.DataLoggerPeriodMax_s;

                case UNIT_TIME_ENUM.Minutes:

                    return CurrentData.DataLoggerPeriodMax_m;

                case UNIT_TIME_ENUM.Hours:

                    return CurrentData.DataLoggerPeriodMax_h;

                default:

                    return ushort.MaxValue;
            }
        }

        public override ushort DataLoggerSamples => CurrentData?.DataLoggerSamples ?? 0;

        /// <summary>
        /// With no data the maximum falls back to ushort.MaxValue, while the current sample count
        /// falls back to 0.
        /// </summary>
        public override ushort DataLoggerSamplesMax => CurrentData?.DataLoggerSamplesMax ?? ushort.MaxValue;

        public override ushort DataLoggerInterval => CurrentData?.DataLoggerInterval ?? 0;

        public override ushort MemoryPositionKx => CurrentData?.MemoryPosition ?? 0;

        /// <summary>
        /// When no data is loaded, each call creates a new empty list, so items added to it are not
        /// kept.
        /// </summary>
        public override List<SensorLib> Sensors => CurrentData?.Sensors ?? new List<SensorLib>();

        public override List<FuelLib> FuelsValid => CurrentData?.FuelsValidOnly ?? new List<FuelLib>();

        public override List<FuelLib> FuelsAll => CurrentData?.FuelsAll ?? new List<FuelLib>();


        public override FuelLib FuelCurrent => CurrentData?.FuelCurrent;

        /// <summary>
        /// Unlike Sensors and the fuel lists, this returns null rather than an empty list when
        /// there is no data or no operator list.
        /// </summary>
        public override List<Operator> Operators => CurrentData?.Operators?.List;

        /// <summary>
        /// The type is nullable, but the ?? 0 fallback means it never returns null: missing data
        /// gives operator index 0.
        /// </summary>
        public override byte? OperatorCurrentIndex => CurrentData?.Configuration4?.Operator ?? 0;

        /// <summary>
        /// ToList copies the configured selection, so changes to the returned list leave the stored
        /// configuration untouched.
        /// </summary>
        public override List<byte> MeasuresListSelected => CurrentData?.Configuration6?.AnalysisList?.ToList() ?? new List<byte>();

        public override List<byte> ReportsListSelected => CurrentData?.Configuration6?.ReportList?.ToList() ?? new List<byte>();

        public override byte AltitudeMU => CurrentData?.AltitudeUnit ?? 0;

        public override float Altitude => CurrentData?.Configuration4?.Altitude ?? 0;

        public override uint RhAir => CurrentData?.Configuration4?.RHAir ?? 0;

        /// <summary>
        /// Falls back to 500 ms when there is no KxSession.
        /// </summary>
        public override int SnapElapsedMs => KxSession?.DownloadSnapElapsedMs ?? 500;


        /// <summary>
        /// Backed by a field of this service rather than by the provider data, unlike MemorySlots,
        /// which is null when no data is loaded.
        /// </summary>
        public override bool MemorySlotsDownloaded { get => memorySlotsDownloaded; set => memorySlotsDownloaded = value; }
        public override List<MemorySlotLib> MemorySlots => CurrentData?.MemorySlots;

        public override Headers ReportHeaders => CurrentData?.Headers;

        public override bool PrinterIsBle => CurrentData?.BluetoothPrinter ?? false;

        public override InfoService Infoservice => CurrentData?.InfoService;

        #endregion

        #region -- Metodi pubblici --



        
        //pump


        //snap










        public override Task<bool> AnaJ1MemoriesExists(TabCustomer memoriesToUpload, CancellationToken cancelToken)
        {
            // Completes synchronously with false and ignores both arguments, including the
            // cancellation token.
            return Task.FromResult(false);
        }
        #endregion
    }
}
