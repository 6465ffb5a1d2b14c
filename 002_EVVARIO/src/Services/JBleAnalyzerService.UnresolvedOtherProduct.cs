/*
 * Drives the analyzer session held in _sessionService: pump control, configuration and
 * measurement-list writes, operator and sensor reads, manual and cloud-completed analysis saves,
 * and downloads of clients, sites and interventions. Commands go through CommandsJ1 helpers with
 * _sessionService.Analyzer.Handler or through _libCommunicationManager with _idf, and results are
 * copied into Analyzer.Vanaland or returned as Clienti, Siti or Interventi collections. Several
 * methods pass raw response buffers to ProcessJ1Log and discard what it returns. The site and
 * intervention downloads hook Decoder_PBProgressChanged to AnalysisEvent so frame counts become
 * percentages for the caller's progress delegate, and AnaSensors sets the TobeSavedAsTest flag
 * that AnaDownloadFuelsAll reads.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Communication.J1;
using AASW08_Lib.Core.Data.Analyzer;
using mitevex.j1grpc;

namespace EVVARIO.Services
{
    /// <summary>
    /// Members of JBleAnalyzerService.cs whose bodies talk to another product's analyzer model and command layer, written nowhere in the
    /// parts: the session's Analyzer.Vanaland / ProgramSettings state, J1CmdAnaClSetEqpBead / J1CmdAnaMcSetMeasureedList / J1CmdAnaAnalysisSave
    /// with TranscoderInstrument, the cloud Patcher / AnalyzerProtobufToPlx, AASW07UnoServices, a Cliente/Sito/Intervento of other fields
    /// (code, description, items). Kept apart, out of the build; JBleAnalyzerService.Members.cs holds the bodies built in their place.
    /// </summary>
    public sealed partial class JBleAnalyzerService
    {
        void Decoder_PBProgressChanged(byte[] response, Request request)
        {
            // Every exception is swallowed by the empty catch, so this handler never throws into
            // whoever raised the event.
            try
            {
                if (response == null)
                    return;

                // The remaining-frame count is read from the response using _idf and the handler's
                // layer.
                var framesRemaining = response.GetRemainingFrames(_idf, _h.Layer);
                // TotalFrames is fixed by the first response seen, as remaining + 1; nothing in
                // this method resets it.
                TotalFrames ??= framesRemaining + 1;

                var denom = TotalFrames ?? 0;
                if (denom <= 0)
                    return;

                // Integer arithmetic: with 9 remaining on the first frame, TotalFrames is 10 and
                // percent is (10 - 9) * 100 / 10 = 10; later 4 remaining gives 60 and 0 gives 100.
                var percent = (denom - framesRemaining) * 100 / denom;
                ERROR(string.Format("[PB]: Remaining Frames: {0}/{1} == {2}%", framesRemaining, denom, percent));
                ProgressDelegate?.Invoke(percent);
            }
            catch { }
        }

        public override async Task<bool> AnaDownloadFuelsAll(CancellationToken cancelToken)
        {
            ERROR("Run AnaDownloadFuelsAll before");
            // A fresh download runs only while a measurement is started and the session is not
            // marked to be saved as a test; once AnaSensors sets that mark, this method reports
            // existFuelsLib instead.
            if (_sessionService.Analyzer.IsStartedMeas && !_sessionService.Analyzer.TobeSavedAsTest)
            {
                return await ConsumibiDownload(cancelToken);
            }
            ERROR("Run AnaDownloadFuelsAll after");
            // Only the first element of the existFuelsLib tuple is reported.
            return existFuelsLib().Item1;
        }

        public override async Task<bool> AnaDownloadFuelCurrent(CancellationToken cancelToken)
        {
            return await ConsumibiDownloadCurrent(cancelToken);
        }

        public override async Task<bool> AnaPump(bool on, CancellationToken cancelToken)
        {
            var result = true;
            // Not connected: false, with no command sent.
            if (!IsConnected)
            {
                result = false;
                return result;
            }
            bool onOff = on;
            // TypeEcon 0 and 1, and any value without a case, send nothing and return true.
            switch (_sessionService.Analyzer.Vanaland.TypeEcon)
            {
                case 0://Normale
                    break;
                case 1://Economy
                    break;
                case 2://AUTO pompa
                    // With auto pump and on, the check runs in a background task after
                    // Constants.PUMP_WAIT_SEC seconds; the method returns true at once, and the
                    // task's command result does not reach the caller.
                    if (on == true)
                    {
                        _ = Task.Run(async () =>
                        {
                            await Task.Delay(Constants.PUMP_WAIT_SEC * 1000);
                            // The pump is started only if the pressure read at that later moment
                            // is at or below PressAnalisysMin; otherwise a debug line records both
                            // values.
                            if (_sessionService.Analyzer.Vanaland.AnaPressure <= _sessionService.ProgramSettings.PressAnalisysMin)
                            {
                                result = await CommandsJ1.Analyzer.AnaPumpAsync(_sessionService.Analyzer.Handler, (CommunicationEnums.e_PumpStatus)_idf, onOff, cancelToken);
                            }
                            else
                            {
                                DEBUG(string.Format("Pump NOT run!!! Pressure ({0}) is > Minimum ({1})",
                                _sessionService.Analyzer.Vanaland.AnaPressure,
                                _sessionService.ProgramSettings.PressAnalisysMin));
                            }
                        });
                    }
                    else
                    {
                        // Switching off is sent immediately and its result returned.
                        result = await CommandsJ1.Analyzer.AnaPumpAsync(_sessionService.Analyzer.Handler, (CommunicationEnums.e_PumpStatus)_idf, onOff, cancelToken);
                    }
                    break;
            }
            return result;
        }

        public override async Task<bool> AnaConfigSet(CancellationToken cancelToken)
        {
            var cmd = new J1CmdAnaClSetEqpBead(_idf, _sessionService.Analyzer.Vanaland);
            var req = new AASW08_Lib.Core.Communication.Request();
            req.Command = cmd;
            // The whole Vanaland state is sent in EqpBeadMode.Write; only Status.Ok counts as
            // success.
            var res = await _libCommunicationManager.SendReceivedCommandAsync(req, TranscoderInstrument.EqpBeadMode.Write);
            DEBUG(res.Status.ToString());
            _ = ProcessJ1Log(res.RawResponse);
            return res.Status == Status.Ok;
        }

        public override async Task<bool> AnaConfigMeasListSet(CancellationToken cancelToken)
        {
            bool retValue = false;
            // Each configured component's Formula is parsed into the Point of the same-named entry
            // in AnaComponentsList; names not found are logged and left unchanged.
            foreach (var comp in _sessionService.ProgramSettings.ListComponents)
            {
                var img = _sessionService.Analyzer.Vanaland.AnaComponentsList.Find(k => k.Name == comp.Name);
                if (img != null)
                {
                    // There is no try here, so a Formula that Point.Parse rejects ends the method
                    // with an exception before anything is sent.
                    img.Point = Point.Parse(comp.Formula);
                }
                else
                {
                    ERROR(string.Format("MissingComponent: ({0}){1}", comp.Name, comp.Formula));
                }
            }

            var cmd = new J1CmdAnaMcSetMeasureedList(_idf, _sessionService.Analyzer.Vanaland.AnaComponentsList);
            var req = new AASW08_Lib.Core.Communication.Request();
            req.Command = cmd;
            var res = await _libCommunicationManager.SendReceivedCommandAsync(req, TranscoderInstrument.McMeasureList.Write);
            DEBUG(res.Status.ToString());
            _ = ProcessJ1Log(res.RawResponse);
            // True once the send completes, whatever res.Status says.
            retValue = true;

            return retValue;
        }

        public async override Task<bool> AnaOperators(CancellationToken cancelToken)
        {
            var result = await CommandsJ1.Analyzer.AnaOperatorsGetAsync(_sessionService.Analyzer.Handler, cancelToken);
            // OperatorsDb is replaced only on success; on failure the previous list stays.
            if (result.Item1)
            {
                _sessionService.Analyzer.Vanaland.OperatorsDb.Clear();
                foreach (var item in result.Item2)
                {
                    _sessionService.Analyzer.Vanaland.OperatorsDb.Add(item);
                }
            }

            // The handler's raw buffer is logged whether or not the read succeeded.
            _ = ProcessJ1Log(_sessionService.Analyzer.Handler.RawBuffer);
            return result.Item1;
        }

        public override async Task<bool> AnaSensors(CancellationToken cancelToken)
        {
            try
            {
                var resTuple = await CommandsJ1.Analyzer.AnaGetAllSensorsAsync(_sessionService.Analyzer.Handler, cancelToken);
                if (resTuple.Item1)
                {
                    foreach (var r in resTuple.Item2)
                    {
                        // Each reading is matched by substring of its description, and the checks
                        // are independent, so one reading can fill more than one field.
                        if (r.Description.Contains(Constants.JphPeripherialsSensors.SENS_PUMP))
                        {
                            _sessionService.Analyzer.Vanaland.PumpSensorValue = r.Value;
                        }
                        if (r.Description.Contains(Constants.JphPeripherialsSensors.SENS_PR1))
                        {
                            _sessionService.Analyzer.Vanaland.AnaPressure = r.Value;
                        }
                        if (r.Description.Contains(Constants.JphPeripherialsSensors.SENS_FL1))
                        {
                            _sessionService.Analyzer.Vanaland.AnaFlow = r.Value;
                        }
                        if (r.Description.Contains(Constants.JphPeripherialsSensors.SENS_CO2))
                        {
                            _sessionService.Analyzer.Vanaland.DilCO2 = r.Value;
                        }
                        // The maximum-flow value is matched on the English translation of the
                        // description, while the other checks use the description as received.
                        string englishVersion = Localization.GetTranslation(r.Description, MITEVEX.Lang.Core.e_VocaboloLang.en);;
                        if (englishVersion.Contains(Constants.JphPeripherialsSensors.SENS_FL1_MAX))
                        {
                            _sessionService.Analyzer.Vanaland.AnaFlowMax = r.Value;
                        }
                    }
                    // Marks the session to be saved as a test; AnaDownloadFuelsAll skips its
                    // download while this stays set.
                    _sessionService.Analyzer.TobeSavedAsTest = true;
                }
                _ = ProcessJ1Log(_sessionService.Analyzer.Handler.RawBuffer);
                return resTuple.Item1;
            }
            catch (Exception e)
            {
                // Errors are passed to e.Report() and turned into false.
                e.Report();
                return false;
            }
        }

        public override async Task<bool> AnaAnalysisSaveManual(CancellationToken cancelToken)
        {
            var cmd = new J1CmdAnaAnalysisSave(_idf, _sessionService.Analyzer.Vanaland.AnaAnalysisList);
            var req = new AASW08_Lib.Core.Communication.Request();
            req.Command = cmd;
            // Sent without a mode argument, unlike the configuration writes; both the command's
            // raw response and the handler's buffer are logged.
            var res = await _libCommunicationManager.SendReceivedCommandAsync(req);
            _ = ProcessJ1Log(res.RawResponse);
            _ = ProcessJ1Log(_sessionService.Analyzer.Handler.RawBuffer);
            return res.Status == Status.Ok;
        }

        public override async Task<bool> AnaJ1AnalysisDone(CancellationToken cancelToken)
        {
            try
            {
                // The status is captured first and broadcast with no analysis, then the current
                // test is downloaded from the cloud, converted and posted to the API, and the
                // status is broadcast again with the computed analysis.
                var currentStatus = await AnaJ1SnapStatus(cancelToken);
                SendAnalysisStatusMessage(currentStatus, null);
                var currentTestCloud = await CloudDownloadTestCurrentTypeAsync(cancelToken);
                // Only Item2 of the download result is read; any exception in the download,
                // conversion or API call lands in the catch and returns false.
                var currentTestAnalisys = AnalyzerProtobufToPlx.GetAnalysisComputed(currentTestCloud.Item2);
                var resApi = await Patcher.GetApiPPM(cancelToken).AnalysisDone(currentTestAnalisys, cancelToken);
                SendAnalysisStatusMessage(currentStatus, currentTestAnalisys);

                if (!resApi.IsValid())
                {
                    ERROR(resApi.Messaggio());
                }
                else
                {
                    // When the API asks for the client to be opened, the session keeps that client
                    // and sets SaveLightClientiCloud.
                    if (resApi.HasToOpenClient())
                    {
                        _sessionService.SaveLightClientiCloud = true;
                        _sessionService.CurrentClienteDevice = resApi.Value.Analysis.Client;
                    }
                }

                // The result is the API validity; the second status message has already been sent
                // either way.
                return resApi.IsValid();
            }
            catch (Exception e)
            {
                ERROR(e.Message);
                return false;
            }
        }

        public override async Task<Clienti> AnaJ1DownloadClientiLight(CancellationToken cancelToken)
        {
            try
            {
                var result = new Clienti();
                var res = await CommandsJ1.Database.AnaPrintClientiAsync(_sessionService.Analyzer.Handler, cancelToken);
                // A failed command returns an empty Clienti, not null; null comes only from an
                // exception.
                if (res.Item1)
                {
                    foreach (var cliente in res.Item2.items)
                    {
                        // Entries with a blank code are skipped; the rest are copied field by
                        // field through the ToSafe helpers.
                        if (!string.IsNullOrWhiteSpace(cliente.code))
                        {
                            var cli = new Cliente();
                            cli.code = cliente.code.ToSafeString();
                            cli.description = cliente.description.ToSafeString();
                            cli.email = cliente.email.ToSafeString();
                            cli.id = NullableExtensions.ToSafeUInt(cliente.id);
                            result.items.Add(cli);
                        }
                    }
                }

                return result;
            }
            catch (Exception e)
            {
                ERROR(e.Message);
                return null;
            }
        }

        public override async Task<Siti> AnaJ1DownloadSiti(uint clienteId, Action<int> progressDelegate, CancellationToken cancelToken)
        {
            try
            {
                var result = new Siti();
                // The caller's delegate and the progress handler are wired before the request, so
                // frame events raised during AnaPrintSitiAsync report percentages to
                // progressDelegate.
                ProgressDelegate = progressDelegate;
                AnalysisEvent += Decoder_PBProgressChanged;

                var res1 = await CommandsJ1.Database.AnaPrintSitiAsync(_sessionService.Analyzer.Handler, clienteId, cancelToken);

                if (res1.Item1)
                {
                    foreach (var sito in res1.Item2.items)
                    {
                        // Same blank-code filter as the client download; each kept site is copied
                        // field by field.
                        if (!string.IsNullOrWhiteSpace(sito.code))
                        {
                            var site = new Sito();
                            site.base_unit = sito.base_unit.ToSafeDecimal();
                            site.code = sito.code.ToSafeString();
                            site.deleted = sito.deleted.ToSafeBool();
                            site.description = sito.description.ToSafeString();
                            site.display_unit = sito.display_unit.ToSafeDecimal();
                            site.expire = NullableExtensions.ToSafeUInt(sito.expire);
                            site.id = NullableExtensions.ToSafeUInt(sito.id);
                            site.measurement_unit = sito.measurement_unit.ToSafeString();
                            site.priority = sito.priority.ToSafeString();
                            site.reference = sito.reference.ToSafeString();
                            site.setup_instruction = sito.setup_instruction.ToSafeString();
                            result.items.Add(site);
                        }
                    }
                }

                return result;
            }
            catch (Exception e)
            {
                ERROR(e.Message);
                return null;
            }
        }

        public override async Task<Interventi> AnaJ1DownloadInterventi(uint sitoId, Action<int> progressDelegate, CancellationToken cancelToken)
        {
            try
            {
                var result = new Interventi();
                // Progress wiring as in AnaJ1DownloadSiti, done before the request starts.
                ProgressDelegate = progressDelegate;
                AnalysisEvent += Decoder_PBProgressChanged;

                var res1 = await CommandsJ1.Database.AnaPrintInterventiAsync(_sessionService.Analyzer.Handler, sitoId, cancelToken);

                if (res1.Item1)
                {
                    foreach (var intervento in res1.Item2.items)
                    {
                        if (!string.IsNullOrWhiteSpace(intervento.code))
                        {
                            var interv = new Intervento();
                            interv.card = intervento.card.ToSafeString();
                            interv.code = intervento.code.ToSafeString();
                            interv.description = intervento.description.ToSafeString();
                            // expire and id are copied as they are, without the ToSafe conversions
                            // used for the strings.
                            interv.expire = intervento.expire;
                            interv.id = intervento.id;
                            result.items.Add(interv);
                        }
                    }
                }

                return result;
            }
            catch (Exception e)
            {
                ERROR(e.Message);
                return null;
            }
        }

        public override async Task<bool> AnaJ1PrintDbDeleteAfter(uint clienteId, CancellationToken cancelToken)
        {
            try
            {
                var s = new Services.AASW07UnoServices(this);
                // Lists the client's analyses through AASW07UnoServices, then deletes each one on
                // the analyzer by its db_index.
                var analysesAvailable = await s.PrintAnalysisList(clienteId, cancelToken);
                foreach (var item in analysesAvailable.items)
                {
                    foreach (var analisi in item.analyses)
                    {
                        // Delete results are not checked; an exception midway leaves the earlier
                        // deletions in place and returns false.
                        await CommandsJ1.Analyzer.AnaDeleteAnalysisByDbIndexAsync(_sessionService.Analyzer.Handler, analisi.db_index, cancelToken);
                    }
                }

                return true;
            }
            catch (Exception Err)
            {
                ERROR(Err.Message);
                return false;
            }
        }
    }
}
