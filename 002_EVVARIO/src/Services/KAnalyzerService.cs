using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using AASW08_Lib.Core;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Communication.CommunicationEnums;
using AASW08_Lib.Core.Data;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using AASW08_Lib.Core.Data.OperationResult;
using AASW08_Lib.Extensions;
using J1.MinFramework.Utility;
using J1Comm;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using sw.lang;
using MITEVEX.Utility;
using MITEVEX.Utility.Core;
using MITEVEX.VCom;
using MITEVEX.VComOverBle;
using mitevex.j1grpc;
using mitevex.j1grpc.Extensions;
using MITEVEX.BLE.Core;
using Google.Protobuf;
using Google.Protobuf.Collections;
//client Grpc
using MITEVEX.J1Comm.Services.Dto.GetAllVerification;
using MITEVEX.J1Comm.Services.Dto.GetFile;
using MITEVEX.J1Comm.Services.Dto.RestoreFile;
using MITEVEX.J1Comm.Services.Dto.SetAnalyzerData;
using MITEVEX.J1Comm.Services.Dto.SyncFile;
using EVVARIO.Models;
using EVVARIO.Extensions;
using AASW08_Lib.Core.Offline.Operations;
using AASW08_Lib.Core.Offline.Converter;

namespace EVVARIO.Services
{
    public sealed partial class KAnalyzerService : AnalyzerService
    {
        #region Fields

        /// <summary>
        /// Every data property reads through this live accessor, so it reflects whatever
        /// AnalyzerData the provider holds at call time. When it is null, each property falls back
        /// to its own default value rather than throwing.
        /// </summary>
        private AnalyzerData CurrentData =>
            AnalyzerDataProvider.AnalyzerData;

        private readonly SemaphoreSlim commandLock;
        private LibSessionManager.ExitCode exitCode;
        private Request pendingRequest;
        private AnalyzerConfiguration configuration;
        private bool memorySlotsDownloaded;

        #endregion


        #region --Costruttori--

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

      
        /// <summary>
        /// ChemistL is the fallback family when no analyser data is loaded.
        /// </summary>
        public override e_AnalyzerType Family => CurrentData?.Family ?? e_AnalyzerType.ChemistL;

        public override bool H20020 => CurrentData?.H20020 ?? false;

        public override bool H20010 => CurrentData?.H20010 ?? false;

        public override bool H20021 => CurrentData?.H20021 ?? false;

        public override bool H2AnyKind => CurrentData?.H2AnyKind ?? false;

        public override bool J1 => false;

        public override J1Country J1Country => J1Country.It;

        public override string Model => CurrentData?.Model;

        public override string SerialNumber => CurrentData?.SerialNumber;

        /// <summary>
        /// With no data loaded this returns (e_DataLoggerModesU)0, which AnalysisIsDataLogger then
        /// tests like any other mode.
        /// </summary>
        public override e_DataLoggerModesU DataLoggerMode =>
            CurrentData?.DataLoggerMode.ToUniversalDlModeEnum(e) ?? 0;

        public override bool AnalysisIsDataLogger =>
            DataLoggerMode == e_DataLoggerModesU.Semicontinuous ||
            DataLoggerMode == e_DataLoggerModesU.Continuous ||
            DataLoggerMode == e_DataLoggerModesU.DataLogger;

        public override UNIT_TIME_ENUM DataLoggerIntervalUnit => CurrentData?.DataLoggerIntervalUnit ?? UNIT_TIME_ENUM.Days;

        /// <summary>
        /// Returns the per-unit maximum period. ushort.MaxValue means no limit is known, either
        /// because no data is loaded or the unit is not seconds, minutes or hours.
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
        /// With no data loaded the maximum is ushort.MaxValue, so no sample limit applies. The
        /// current sample count falls back to 0.
        /// </summary>
        public override ushort DataLoggerSamplesMax => CurrentData?.DataLoggerSamplesMax ?? ushort.MaxValue;

        public override ushort DataLoggerInterval => CurrentData?.DataLoggerInterval ?? 0;

        public override ushort MemoryPositionKx => CurrentData?.MemoryPosition ?? 0;

        public override List<SensorLib> Sensors => CurrentData?.Sensors ?? new List<SensorLib>();

        public override List<FuelLib> FuelsValid => CurrentData?.FuelsValidOnly ?? new List<FuelLib>();

        public override List<FuelLib> FuelsAll => CurrentData?.FuelsAll ?? new List<FuelLib>();


        public override FuelLib FuelCurrent => CurrentData?.FuelCurrent;

        /// <summary>
        /// Unlike Sensors and the fuel lists, this returns null when no data is loaded, not an
        /// empty list.
        /// </summary>
        public override List<Operator> Operators => CurrentData?.Operators?.List;

        /// <summary>
        /// The ?? 0 applies to the whole chain, so a missing configuration reads as operator 0,
        /// never as null.
        /// </summary>
        public override byte? OperatorCurrentIndex => CurrentData?.Configuration4?.Operator ?? 0;

        public override List<byte> MeasuresListSelected => CurrentData?.Configuration6?.AnalysisList?.ToList() ?? new List<byte>();

        public override List<byte> ReportsListSelected => CurrentData?.Configuration6?.ReportList?.ToList() ?? new List<byte>();

        public override byte AltitudeMU => CurrentData?.AltitudeUnit ?? 0;

        public override float Altitude => CurrentData?.Configuration4?.Altitude ?? 0;

        public override uint RhAir => CurrentData?.Configuration4?.RHAir ?? 0;

        /// <summary>
        /// 500 ms is used when no setting is available, and it is passed to each snap request.
        /// </summary>
        public override int SnapElapsedMs => this.i?.DownloadSnapElapsedMs ?? 500;


        public override bool MemorySlotsDownloaded { get => memorySlotsDownloaded; set => memorySlotsDownloaded = value; }
        /// <summary>
        /// Null when no data is loaded. MemorySlotsDownloaded is kept separately and is set only by
        /// AnalysisDownloadAll.
        /// </summary>
        public override List<MemorySlotLib> MemorySlots => CurrentData?.MemorySlots;

        public override Headers ReportHeaders => CurrentData?.Headers;

        public override bool PrinterIsBle => CurrentData?.BluetoothPrinter ?? false;

        public override InfoService Infoservice => CurrentData?.InfoService;

        #endregion

        #region -- Metodi pubblici --

        public override async Task<bool> AnaStop(CancellationToken cancelToken)
        {
            return await base.AnaStop(cancelToken);
        }

        public override async Task<bool> AnaDownloadFuelsAll(CancellationToken cancelToken)
        {
            return await base.AnaDownloadFuelsAll(cancelToken);
        }

        public override async Task<FuelLib> FuelSet(FuelLib editOrNewFuel, CancellationToken cancelToken)
        {
            return await base.FuelSet(editOrNewFuel, cancelToken);
        }
        
        /// <summary>
        /// The name and version come from ExpectedRxMsg on the communication manager, not from
        /// resultRx. They are read even when the ping fails and may then be null.
        /// </summary>
        public override async Task<(bool connectionOk, string modelName, string version)> AnaPing(CancellationToken cancelToken)
        {
            var resultRx = await this.CommAppMan.CmdGetAnalyzerInfoAttachIfOk(cancelToken);
            return (resultRx.EsitoOk, this.CommAppMan?.ExpectedRxMsg?.DeviceModelName, this.CommAppMan?.ExpectedRxMsg?.SwVersionDescription);
        }
        //pump
        public override async Task<bool> AnaPump(bool on, CancellationToken cancelToken)
        {
            var resultRx1 = await this.CommAppMan.CmdPumpOnoff(on, cancelToken);
            return resultRx1.EsitoOk;
        }


        //snap
        public override async Task<DataOutput> AnaSnap(CancellationToken cancelToken)
        {
            await Task.Delay(1);
            var rxElem = await this.CommAppMan.CmdGetSnapData(this.SnapElapsedMs,cancelToken);
            DataOutput snapValGotBack;
            // A null reply and a failed reply both give null, so callers cannot tell a missing
            // answer from a rejected one.
            if (rxElem == null)
            {
                snapValGotBack = null;
            }
            else
            { snapValGotBack = rxElem.EsitoOk ? rxElem.DataElem : null; }

            return snapValGotBack;
        }


        public override async Task<bool> AnaAnalysisToggle(e_AnalysisDataloggerCmd desiredStatus, CancellationToken cancelToken)
        {
            await Task.Delay(1);
            var rxElem = await this.CommAppMan.CmdTriggerAnaDlRec(desiredStatus, cancelToken);
            // rxElem is dereferenced without a null check, unlike in AnaSnap.
            return rxElem.EsitoOk;
        }

        public override async Task<bool> AnaAutoZeroStart(CancellationToken cancelToken)
        {
            await Task.Delay(1);
            var resultRx = await this.CommAppMan.CmdAnalysisAutoZero(cancelToken);
            return resultRx.EsitoOk;
        }

        public override async Task<(bool reminderIsEnabled, byte year, byte month, byte day, byte notice)>
            MaintenanceReminderRead(CancellationToken cancelToken)
        {
            var answer = await CommAppMan!.CmdMaintenanceReminderRead(cancelToken).ConfigureAwait(false);

            if (!answer.EsitoOk)
            {
                // On a failed read the caller gets a disabled reminder with all fields zero. These
                // differ from the 99/90 fallbacks used when the reply succeeds but has no
                // DataElem.
                return (false, 0, 0, 0, 0);
            }

            // The four reminder bytes are read from Data[0..3] without checking the length. If
            // DataElem is null, the fallbacks are 99, 99, 99 and 90. The enabled flag is true only
            // when DataElem reports data.
            return (
                answer.DataElem?.HasData() ?? false,
                answer.DataElem?.Data[0] ?? 99,
                answer.DataElem?.Data[1] ?? 99,
                answer.DataElem?.Data[2] ?? 99,
                answer.DataElem?.Data[3] ?? 90);
        }

        public override async Task<bool> MaintenanceReminderWrite(bool enable, byte year, byte month, byte day, byte notice,
            CancellationToken cancelToken)
        {
            var answer = await CommAppMan!.CmdMaintenanceReminderWrite(enable, year, month, day, notice, cancelToken).ConfigureAwait(false);
            return answer.EsitoOk;
        }

        public override async Task<(EVVARIO.Models.TabCustomer j1Customer, EVVARIO.Models.TabIntervento shownFullFileObj_andAlsoOutputData)>
            AnalysisDownloadSingleRecord(ushort memorySlotNumber, 
            Dictionary<uint, string> sampleNotes1Based, 
            EVVARIO.Models.TabCustomer j1CustomerToAttach, 
            EVVARIO.Models.TabSito j1SiteToAttach, 
            CancellationToken cancelToken)
        {
            (bool downloadOk, _, _, EVVARIO.Models.TabIntervento interventoAttachedButNoOffline) =
                await base.AnaDownload(true,memorySlotNumber, null, cancelToken);
            if (!downloadOk)
                return (null, null);

            // Notes are attached to the DataOutput held by Infoservice after the download, not to
            // the returned intervento. The notes dictionary is keyed 1-based in TestList order.
            // For example, key 1 goes to the first test and key 3 to the third.
            var interventoOutput = Infoservice?.DataOutput;
            int ctr1Based = 0;
            if (interventoOutput?.TestList != null)
            {
                foreach (var elem in interventoOutput.TestList)
                {
                    ctr1Based += 1;
                    // A test with no matching key gets a null note, so any earlier note on it is
                    // cleared. A null dictionary clears the notes on every test.
                    elem.ChemIfH2.Note = sampleNotes1Based != null && sampleNotes1Based.TryGetValue((uint)ctr1Based, out var note) ? note : null;
                }
            }

            // The customer part of the result is always null here. The customer and site arguments
            // are not used in this method.
            return (null, interventoAttachedButNoOffline);
        }

        public override async Task<bool> AnaConfigSet(CancellationToken cancelToken)
        {
            // The config frame is built from NavParam using the current Family and device address.
            // The same Family and address are passed again when the buffer is serialised.
            var commandToSend = new RequestWithResponseMultiframeTypes(this.CommAppMan, this.Family, this.ExpectedResponseType, this.DeviceAddress);
            var elementCfgToBeWritten = commandToSend.SolveForPcConfigCommand(this.NavParam);
            var rxElem = await this.CommAppMan.CmdSendConfigAnalysis(elementCfgToBeWritten.BuildTheBuffToSend(this.Family, this.DeviceAddress, this.CommAppMan.DeviceAppmanDescr), cancelToken);
            return rxElem.EsitoOk;
        }

        public override async Task<bool> AnaConfigMeasListSet(CancellationToken cancelToken)
        {
            byte[] buffToRet = MeasuresListSelected.ToArray();
            // Byte 0 of the selected measurement list is overwritten with a checksum computed over
            // the first Length-1 bytes. The list's own first entry is replaced on the wire. An
            // empty list makes Length-1 negative and index 0 out of range.
            buffToRet[0] = Serializers.CalcChecksumExt(buffToRet, 0, buffToRet.Length - 1);
            var rxElem = await this.CommAppMan.CmdWriteMeasurementsList(buffToRet, cancelToken);
            return rxElem.EsitoOk;
        }

        public override async Task<bool> AnaAnalysisSaveManual(CancellationToken cancelToken)  //da misura manuale
        {
            await Task.Delay(1);
            var rxElem = await this.CommAppMan.CmdTriggerAnaDlAdd(cancelToken);
            return rxElem.EsitoOk;
        }

        public override async Task<bool> AnalysisDownloadAll(bool registryOnly ,CancellationToken cancelToken)
        {
            // The caller's token is not passed here, so a full download cannot be cancelled. The
            // result of base.AnaDownload is ignored. MemorySlotsDownloaded is set and true is
            // returned even when the download fails.
            await base.AnaDownload(registryOnly, null, null, CancellationToken.None);
            this.MemorySlotsDownloaded = true;
            return true;
        }
        /// <summary>
        /// There are no J1 memories to check here, so the answer is always false.
        /// </summary>
        public override Task<bool> AnaJ1MemoriesExists(TabCustomer memoriesToUpload, CancellationToken cancelToken)
        {
            return Task.FromResult(false);
        }
        public override async Task<bool> AnaScontrinoHeadersGet(CancellationToken cancelToken)
        {
            await Task.Delay(1);
            var rxElem1 = await this.CommAppMan.CmdGetScontrinoHeaders(cancelToken);
            return rxElem1.EsitoOk;
        }
        #endregion
    }
}
