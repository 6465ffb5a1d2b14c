/*
 * Restores a backup file made by BackupArchiveFull into the analyzer database. It unzips the file,
 * parses the BackupFull message and recreates records parents first: clients, then sites, then
 * each intervento followed by its analyses. Before each child is created, its foreign key is
 * rewritten to the id the database gave the new parent, since the new records get fresh ids.
 * Progress is the share of all records done so far, and cancellation is checked before every
 * insert.
 */
using EVVARIO.Models;
using EVVARIO.Services;
using Grpc.Core;
using MITEVEX.Utility.Core;
using MITEVEX.VCom;
using mitevex.j1grpc;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace SYBENO.Services
{
    public sealed partial class JGrpcAnalyzerService : JAnalyzerService
    {
        #region overrides

        public override async Task<BackupArchiveErrors> BackupArchiveRestore(string zipPath, Action<int> onProgressUpdated, System.Threading.CancellationToken cancellationToken)
        {
            try
            {
                int recordsDone = 0;
                int recordsTotal;
                Stopwatch watch = Stopwatch.StartNew();

                onProgressUpdated?.Invoke(0);

                AS_I($"{aasw.Resources.BackupArchiveProcessAsync_info}{zipPath}", TAG);

                // Only the first file in the extracted folder is read; it is expected to be the
                // serialised BackupFull message.
                var bytes = File.ReadAllBytes(Directory.GetFiles(LogZipper.UnZip(zipPath))[0]);
                var parsed = BackupFull.Parser.ParseFrom(bytes);
                // The total counts every record that gets a progress step. For example, 2 clients,
                // 3 sites, 4 interventi and 6 analyses give 15, so the first client reports 6 and
                // the last analysis 100. When the total is 0 no loop runs, so there is no division
                // by zero.
                recordsTotal = parsed.Clienti.Clienti_.Count + parsed.Siti.Siti_.Count + parsed.Interventi.Interventi_.Count;

                #region How many analyses?
                foreach (var i in parsed.Interventi.Interventi_)
                    foreach (var a in i.AnalysesForBackup.Analyses_)
                        recordsTotal++;
                #endregion

                AS_I(string.Format(aasw.Resources.BackupArchiveProcessAsync_counts, recordsTotal, watch.ElapsedMilliseconds), TAG);

                if (cancellationToken.IsCancellationRequested)
                    throw new System.Threading.Tasks.TaskCanceledException();

                // The lookup is built from the old client ids before any insert. Rewriting a
                // site's ClienteId later does not regroup it, so each client finds exactly the
                // sites that pointed to it.
                var sitesByClient = parsed.Siti.Siti_.ToLookup(s => s.ClienteId);

                foreach (var c in parsed.Clienti.Clienti_.OrderBy(c => c.ClienteId))
                {
                    if (cancellationToken.IsCancellationRequested)
                        throw new System.Threading.Tasks.TaskCanceledException();

                    onProgressUpdated?.Invoke(++recordsDone * 100 / recordsTotal);

                    AS_D(string.Format(aasw.Resources.BackupArchiveProcessAsync_client_read_id, c.ClienteId, c.Ragionesociale), TAG);

                    // The created record carries the database's new id, which the step below
                    // copies into the sites.
                    var clientCreated = await vcom.DbClient.CreateClienteAsync(c);

                    AS_D(string.Format(aasw.Resources.BackupArchiveProcessAsync_client_inserted, c.ClienteId, c.Ragionesociale, clientCreated.ClienteId, clientCreated.Ragionesociale), TAG);

                    #region Update old client corresponding
                    // The sites must be fixed here, before the site loop creates them, or they
                    // would be inserted with the old client id.
                    foreach (var s in sitesByClient[c.ClienteId])
                        s.ClienteId = clientCreated.ClienteId;
                    #endregion
                }

                AS_I(string.Format(aasw.Resources.BackupArchiveProcessAsync_client_insertions, parsed.Clienti.Clienti_.Count, watch.ElapsedMilliseconds), TAG);
                #region Restart for Sito table
                watch.Restart();
                #endregion

                // This is built the same way, keyed by old site ids, so intervento SitoIds can be
                // rewritten as each site is created.
                var interventionsBySite = parsed.Interventi.Interventi_.ToLookup(i => i.SitoId);

                foreach (var s in parsed.Siti.Siti_.OrderBy(c => c.SitoId))
                {
                    if (cancellationToken.IsCancellationRequested)
                        throw new System.Threading.Tasks.TaskCanceledException();

                    onProgressUpdated?.Invoke(++recordsDone * 100 / recordsTotal);

                    var siteCreated = await vcom.DbClient.CreateSitoAsync(s);

                    foreach (var i in interventionsBySite[s.SitoId])
                        i.SitoId = siteCreated.SitoId;

                }

                AS_I(string.Format(aasw.Resources.BackupArchiveProcessAsync_site_insertions, parsed.Siti.Siti_.Count, watch.ElapsedMilliseconds), TAG);

                #region Restart for Intervento table
                watch.Restart();
                #endregion

                int interventionsAndAnalyses = 0;
                foreach (var i in parsed.Interventi.Interventi_.OrderBy(i => i.InterventoId))
                {
                    if (cancellationToken.IsCancellationRequested)
                        throw new System.Threading.Tasks.TaskCanceledException();

                    onProgressUpdated?.Invoke(++recordsDone * 100 / recordsTotal);
                    interventionsAndAnalyses++;

                    // Each intervento is created before its analyses, so they can take its new id.
                    var interventoCreated = await vcom.DbClient.CreateInterventoAsync(i);

                    foreach (var a in i.AnalysesForBackup.Analyses_.OrderBy(a => a.AnalysisId))
                    {
                        if (cancellationToken.IsCancellationRequested)
                            throw new System.Threading.Tasks.TaskCanceledException();

                        onProgressUpdated?.Invoke(++recordsDone * 100 / recordsTotal);
                        interventionsAndAnalyses++;

                        #region Update old intervention corresponding foreign key
                        // Only InterventoId is rewritten; each analysis is then created with the
                        // rest of its fields as stored in the backup.
                        a.InterventoId = interventoCreated.InterventoId;
                        #endregion

                        #region Insert new
                        await vcom.DbClient.CreateAnalysisAsync(a);
                        #endregion
                    }
                }

                // The logged count covers both interventi and analyses, as incremented in the two
                // loops above.
                AS_I(string.Format(aasw.Resources.BackupArchiveProcessAsync_intervention_insertions, interventionsAndAnalyses, watch.ElapsedMilliseconds), TAG);

                AS_I(string.Format(aasw.Resources.BackupArchiveProcessAsync_last_info, parsed.Clienti.Clienti_.Count), TAG);

                return BackupArchiveErrors.None;
            }
            catch (System.Threading.Tasks.TaskCanceledException toex)
            {
                AS_E($"{aasw.Resources.BackupArchiveProcessAsync_canceled}{zipPath}", toex, TAG);

                return BackupArchiveErrors.CancelledByUser;
            }
            catch (Exception ex)
            {
                AS_E($"{aasw.Resources.BackupArchiveProcessAsync_general_error}{zipPath}", ex, TAG);
            }

            // This is reached only after a non-cancellation exception. Records inserted before the
            // failure remain, since inserts are not undone.
            return BackupArchiveErrors.GeneralRestoreException;
        }

        public async Task<int> ConnectDeviceAsync(Device device, int dynamicPH, int dynamicTH)
        {
            try
            {
                // ConnectStart runs synchronously, and Task.FromResult only wraps its result. The
                // scan timeout comes from the current layer of vcom.
                return await Task.FromResult(vcom.ConnectStart(device.ConnectionId, LayerUtility.ScanTimeoutMS(vcom.Layer), dynamicPH));
            }
            catch (Exception ex)
            {
                AS_E(aasw.Resources.CONNECT_DEVICE_E, ex, CLASSNAME);
            }

            // This value is returned only when ConnectStart throws.
            return 515;
        }
        #endregion
    }
}
