/*
 * Reads the analyzer's external configuration and its available measure and report lists into
 * fields, reconciles an edited operator list with the device database, and rebuilds Sensors from
 * the diagnostic sensor streams. The fields _configExt, _MeasuresListAvailable and
 * _ReportsListAvailable filled here are the ones the connection steps later write back to the
 * device. Operator reconciliation treats _originalOperators as the device's previous state and
 * derives inserts, renames and deletes by comparing the new list against it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EVVARIO.Services;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using mitevex.j1grpc;
using J1C = MITEVEX.J1Comm.Data;
using JSL = AASW08_Lib.Core.Data.Analyzer;

namespace SYBENO.Services
{
    public sealed partial class JGrpcAnalyzerService : JAnalyzerService
    {
        /// <summary>
        /// The three reads run in sequence. If one throws, the rest are skipped and false is
        /// returned, but fields already assigned keep their new values: a failing report-list call
        /// still leaves _configExt and _MeasuresListAvailable updated.
        /// </summary>
        public async Task<Boolean> AnalyzerSetExternalConfiguration(CancellationToken cancellationToken = default)
        {
            try
            {
                _configExt = await vcom.AnaClient.ExternalConfigGetAsync(new Empty(), cancellationToken: cancellationToken);
                AS_I($"_configExt != null: {_configExt != null}");
                _MeasuresListAvailable = await vcom.AnaClient.AnalysisMeasureListGetAsync(new Empty());
                AS_I($"Misure disponibili [lunghezza Lista] = {_MeasuresListAvailable?.List?.Count}");
                _ReportsListAvailable = await vcom.PrintClient.PrintMeasureListGetAsync(new Empty());
                AS_I($"Report disponibili [lunghezza Lista] = {_ReportsListAvailable?.List?.Count}");
                return true;
            }
            catch (Exception ex)
            {
                AS_E($"Errore nel recupero della configurazione esterna dell'analizzatore", ex);
                return false;
            }
        }

        /// <summary>
        /// Returns false if any create, update or delete reply is null. Exceptions from the calls
        /// are not caught and reach the caller.
        /// </summary>
        public async Task<Boolean> UpdateAnalizzatoreOperatoriAsync(ObservableCollection<JSL.Operator> newList)
        {
            var err = false;
            Operatore created;
            for (var i = 0; i < newList.Count; i++)
            {
                var op = newList[i];
                // Id 0 marks a new entry. Its Ordine falls back to the 1-based list position when
                // Order is not positive: a new entry at index 2 with Order 0 is sent as Ordine 3.
                if (op.Id == 0)
                {
                    // nuovo -> Insert
                    created = await vcom.DbClient.CreateOperatoreAsync(
                        new Operatore { Attivo = true, Nome = op.Name ?? "", Ordine = op.Order > 0 ? op.Order : i + 1, Avatar = op.Avatar ?? "" });
                    AS_D($"Operatore inserito {created?.OperatoreId}, Ordine {created?.Ordine}");
                    if (created != null)
                    {
                        // The device's id and order are written back into the caller's object, so
                        // a later call with the same list updates that entry instead of inserting
                        // it again.
                        op.Id = created.OperatoreId;
                        op.Order = created.Ordine;
                    }
                    else
                    {
                        err = true;
                    }
                }
                else
                {
                    // If _originalOperators is null or has no record with this id, the entry is
                    // neither updated nor created.
                    var o = _originalOperators?.Operatori_?.Where(w => w.OperatoreId == op.Id)?.FirstOrDefault();
                    if (o != null && o.Nome != op.Name)
                    {
                        // verifica però solo se cambiato il nome, perchè se cambiato l'ordine dovrò riscrivere tutti i record anche se è uno solo che ha cambiato posizione all'interno della lista
                        o.Nome = op.Name ?? "";
                        // o belongs to the snapshot and its Nome was already changed in place, so
                        // the snapshot holds the new name even when this update returns null.
                        o = await vcom.DbClient.UpdateOperatoreAsync(o);
                        AS_D($"Operatore salvato {o?.OperatoreId}, Ordine {o?.Ordine}");
                        if (o == null) err = true;
                    }
                }
            }

            // Elimino gli operatori non in lista
            var originalList = _originalOperators?.Operatori_?.Where(operatore => !newList.Any(a => a.Id == operatore.OperatoreId));
            // The query is deferred, so each Count() and the foreach re-run it. Snapshot records
            // whose id is absent from newList are deleted: original ids {1,2,3} against new ids
            // {1,3} deletes only 2.
            if (originalList?.Count() > 0)
            {
                foreach (var o in originalList)
                {
                    var deleted = await vcom.DbClient.DeleteOperatoreAsync(o); // dopo l'eliminazione bisogna NECESSARIAMENTE sostituire la lista degli operatori sul jMix
                    if (deleted == null)
                    {
                        AS_E($"Errore eliminazione Operatore {o?.OperatoreId}, #{originalList.Count()} record", null);
                        err = true;
                    }
                    else
                    {
                        AS_D($"Operatore eliminato {deleted?.OperatoreId}, #{originalList.Count()} record, Ordine {deleted?.Ordine}");
                    }
                }
            }
            return !err;
        }

        /// <summary>ottiene la lista dei sensori + configurazione dettagli per ogni sensore</summary>
        public async Task<Boolean> GetMeasuringSensorList(CancellationToken cancellationToken = default)
        {
            // Only the first message of each server stream is read. If that message is missing or
            // has a null List, Sensors keeps its previous contents and false is returned.
            using var call = vcom.AnaClient.DiagnosticSensorsGet(new DiaSensorMode() { Mode = true });
            if (await call.ResponseStream.MoveNext(cancellationToken))
            {
                var sensorList = call.ResponseStream.Current;
                if (sensorList?.List is not null)
                {
                    Sensors.Clear();
                    foreach (var item in sensorList.List)
                    {
                        using var callSensor = vcom.AnaClient.DiagnosticSensorIdDetailsGet(new UInt32Value() { Value = item.Id });
                        // A sensor is added only when its details message has a non-null List. The
                        // J1Sensor is built from the protobuf bytes of a one-element
                        // DiaSensorElements holding the summary item.
                        if (await callSensor.ResponseStream.MoveNext(cancellationToken))
                        {
                            var details = callSensor.ResponseStream.Current;
                            if (details?.List is not null)
                                Sensors.Add(new J1C.J1Sensor(new DiaSensorElements { List = { item } }.ToByteArray()));
                        }
                    }
                    AS_I($"GetSensors({true}) - successfull");
                    return true;
                }
            }
            AS_I($"GetSensors({false}) - successfull");
            return false;
        }
    }
}
