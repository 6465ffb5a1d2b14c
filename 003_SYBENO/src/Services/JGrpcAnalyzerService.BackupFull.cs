/*
 * Writes a full archive backup to one compressed file. It lists all clients, sites and interventi
 * from the analyzer database, then fetches the analyses of each intervento and attaches them to
 * it. The whole tree goes into a single BackupFull protobuf message, which is serialised and
 * zipped into the target folder. Progress goes through 0, 5, 10 and 15, then rises towards 95 as
 * each intervento's analyses arrive. Cancellation is checked between steps, and every outcome is
 * returned as a BackupArchiveErrors value rather than thrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using EVVARIO.Services;
using Google.Protobuf;
using mitevex.j1grpc;
using MITEVEX.Lang;
using MITEVEX.Utility.Core;
using static EVVARIO.Services.AnalyzerService;

namespace SYBENO.Services
{
    public sealed partial class JGrpcAnalyzerService : JAnalyzerService
    {
        /// <summary>
        /// Performs the complete backup.
        /// </summary>
        /// <param name="backupFolder">The folder where the backup files will be created</param>
        /// <param name="progress">A function to report the progress</param>
        /// <param name="ct">A cancelation token that can be used to abort the backup</param>
        /// <returns><see cref="BackupArchiveErrors"/> indicating whether the backup process was successful</returns>
        public override async Task<BackupArchiveErrors> BackupArchiveFull(string backupFolder, Action<int> progress, CancellationToken ct)
        {
            AS_I($"{backupFolder} start");

            // A missing folder is rejected before any database call, so nothing is fetched for a
            // backup that cannot be written.
            if (string.IsNullOrEmpty(backupFolder) || !Directory.Exists(backupFolder))
            {
                AS_E($"Backup folder not found: {backupFolder}", null);
                return BackupArchiveErrors.WrongPath;
            }

            var percent = 0;
            Stopwatch watch = Stopwatch.StartNew();
            progress?.Invoke(percent);

            try
            {
                // get all the Client
                var clients = await vcom.DbClient.ListClienteAsync(
                        new ClienteQuery { Query = "" }, cancellationToken: ct);
                AS_I($"{clients.Clienti_.Count} clients in {(int)watch.ElapsedMilliseconds} msec");

                // percent: now 5%
                percent = 5;
                progress?.Invoke(percent);

                if (ct.IsCancellationRequested)
                {
                    // Cancelling is done by throwing, so the catch below reports CancelledByUser
                    // from any point.
                    throw new TaskCanceledException();
                }

                foreach (var cli in clients.Clienti_)
                {
                    AS_D($"    {cli.ClienteId} {cli.Ragionesociale}");
                }

                // get all the Site
                var backupFile = MITEVEX.Utility.Core.Utility.SafeFileName($"{Family} {SerialNumber}" +
                                                                    $" Clients {DateTime.Now} {clients.Clienti_.Count}.SYBENO");
                // The name is built from family, serial number, current time and client count,
                // passed through SafeFileName, and only then joined to the folder.
                backupFile = Path.Combine(backupFolder, backupFile);
                AS_I($"{backupFile} start");

                watch.Restart();
                var sites = await vcom.DbClient.ListSitoAsync(
                        new SitoQuery { Query = "" }, cancellationToken: ct);
                AS_I($"{sites.Siti_.Count} sites in {(int)watch.ElapsedMilliseconds} msec");

                // percent: now 10%
                percent = 10;
                progress?.Invoke(percent);

                if (ct.IsCancellationRequested)
                {
                    throw new TaskCanceledException();
                }

                foreach (var sit in sites.Siti_)
                {
                    AS_D($"    {sit.SitoId} {sit.Nomegeneratore}");
                }

                // get all the interventi
                watch.Restart();
                var visits = await vcom.DbClient.ListInterventoAsync(
                        new InterventoQuery { Query = "" }, cancellationToken: ct);
                AS_I($"{visits.Interventi_.Count} interventi in {(int)watch.ElapsedMilliseconds} msec");

                // compute progress details
                percent = 15;                                       // now 15%
                progress?.Invoke(percent);
                // The interventi share 80 points, from 15 up to 95. The last 5 points are not
                // reported here, because serialising and zipping give no progress.
                var percentStart = percent;                         // 15
                var percentDelta = 100 - percentStart - 5;          // 80
                var percentEachVisit = 0;

                if (ct.IsCancellationRequested)
                {
                    throw new TaskCanceledException();
                }

                // list the interventi
                foreach (var vis in visits.Interventi_)
                {
                    AS_D($"    {vis.InterventoId} at {Utility.DateTimeFromJ1(vis.Dataora)}");
                }

                // request the analyses of each intervento
                foreach (var vis in visits.Interventi_)
                {
                    if (ct.IsCancellationRequested)
                    {
                        throw new TaskCanceledException();
                    }

                    percentEachVisit++;
                    watch.Restart();
                    var analyses = await vcom.DbClient.ListAnalysisAsync(new AnalysisQuery
                    {
                        InterventoId = vis.InterventoId
                    }, cancellationToken: ct);
                    // The analyses are stored on the intervento itself, so the single message
                    // carries them; the restore reads them back from this field.
                    vis.AnalysesForBackup = analyses;
                    AS_I($"{analyses.Analyses_.Count} analyses in" +
                         $" {(int)watch.ElapsedMilliseconds} msec");
                    // Multiplying before dividing keeps integer steps from collapsing. For
                    // example, with 3 interventi: 15 + 1*80/3 = 41, then 68, then 95. With no
                    // interventi the loop does not run and progress stays at 15.
                    percent = percentStart + percentEachVisit * percentDelta / visits.Interventi_.Count;
                    progress?.Invoke(percent);
                    foreach (var f2 in analyses.Analyses_)
                    {
                        AS_D($"    {vis.InterventoId} {vis.Note}" +
                             $" {analyses.Analyses_.Count} analyses");
                    }
                }

                // ------------------------------------------------------------
                if (ct.IsCancellationRequested)
                {
                    throw new TaskCanceledException();
                }

                var backup = new BackupFull
                {
                    Clienti = clients,
                    Siti = sites,
                    Interventi = visits
                };
                // The serialised bytes hold clients, sites, interventi and their attached
                // analyses. The foreign-key ids are kept as read, and the restore remaps them.
                var backupBytes = backup.ToByteArray();

                // compress everything
                LogZipper.Zip(backupBytes, backupFile);
                AS_I($"Written {backupBytes.Length} bytes in {backupFile}");

                return BackupArchiveErrors.None;
            }
            catch (TaskCanceledException tce) // the user cancelled the operation
            {
                AS_E("User cancelled", tce);
                // Only the explicit TaskCanceledException maps to CancelledByUser; any other
                // failure, including one from a gRPC call, maps to GeneralException.
                return BackupArchiveErrors.CancelledByUser;
            }
            catch (Exception ex)
            {
                AS_E("Exception", ex);
                return BackupArchiveErrors.GeneralException;
            }
        }
    }
}
