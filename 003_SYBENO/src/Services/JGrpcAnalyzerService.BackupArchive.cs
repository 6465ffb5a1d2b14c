/*
 * Talks to the device, database and analysis services over gRPC, and writes a backup archive. The
 * small helpers each make one remote call: a battery ping, deleting a client by id, fetching the
 * selected measures, and reading the play-status stream. BackupArchive first reads clients, sites
 * and interventions from the database service. It copies them, with each intervention's analyses,
 * measurements and acquisition blocks, plus the tables of the local default data source, into a
 * new SQLite file named "<FileName>.<FileExtension>.tmp". It then commits that file and renames it
 * to the final package name, reporting progress and checking the token between steps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using EVVARIO.Services;
using EVVARIO.ViewModels;
using TORREVAN15VM.Services;

using Google.Protobuf.WellKnownTypes;

using Grpc.Core;

using MvvmCross.Localization;

using SW.ACL;
using MITEVEX.J1Comm;
using MITEVEX.J1Comm.Peripheral.Interface;
using SW.Log;
using MITEVEX.WPF.Component;

using mitevex.j1grpc;

namespace SYBENO.Services
{
    public sealed partial class JGrpcAnalyzerService : JAnalyzerService
    {
        private async Task<(bool Success, string IconKey, string Tooltip)> SdkGetBatteryAndBatterIcon(CancellationToken ct)
        {
            // Mode 0 is sent as a fixed value. A failing call throws out of this method, so
            // Success is true whenever a result is returned, and Tooltip is always empty.
            SdkPingState sdkPingState = await m_Kernel.SdkClient.SdkPingGetAsync(new SdkPingRequest
            {
                Mode = 0
            }, cancellationToken: ct);

            string batteryIconKey = BatteryIconGet(sdkPingState.BatteryPercentage, sdkPingState.BatteryCharging);
            return (Success: true, IconKey: batteryIconKey, Tooltip: "");
        }

        private async Task<bool> CaricaDaDbLocaleFemoFlowsheet(uint IdOperatore)
        {
            bool canExecute = false;
            // An id of 0 skips the remote call, and the method returns false.
            if (!(IdOperatore == 0))
            {
                try
                {
                    AS_I($"Anagr.by DB({IdOperatore})", "LLC:08");

                    // This calls the delete operation on the database service with only ClienteId
                    // set. The logged id comes from the returned object and prints blank if that
                    // object is null.
                    Cliente temp = await m_Kernel.DbClient.DeleteClienteAsync(new Cliente { ClienteId = IdOperatore });
                    AS_I($"DELETE Cliente({temp?.ClienteId})", "LLC:08");

                    canExecute = true;
                }
                catch (Exception ex)
                {
                    // Any exception is logged and swallowed, so the caller sees only false.
                    AS_E($"ERROR Anagr.by DB({IdOperatore})", ex, "LLC:08");
                }
            }
            return canExecute;
        }

        private async Task<AnalysisDataElements> OcaGetSelectedMeasuresList()
        {
            AS_I("FlowsheetReload()", "LLC:09");
            // An Empty request asks for the list tied to the calling application. The count log
            // uses null-conditional access, so a null result or list logs nothing after the
            // spaces.
            var analysisDataElements = await m_Kernel.AnaClient.AnalysisSelectedMeasureListGetByAppAsync(new Empty());
            AS_I($"   {analysisDataElements?.List?.Count}", "LLC:09");

            return analysisDataElements;
        }

        private async Task<AnalysisPlayStatus> DecodifyAndElaborateMeasuresSaveAndPlay()
        {
            AnalysisPlayStatus playStatus = null;
            using (var measuresStreamResult = m_Kernel.AnaClient.AnalysisPlayStatusGet(new Empty()))
            {
                // The whole server stream is drained and only the last item is kept. An empty
                // stream returns null, and the using block disposes the call after reading.
                while (await measuresStreamResult.ResponseStream.MoveNext())
                {//Donwload by playstatus stream item
                    playStatus = measuresStreamResult.ResponseStream.Current;
                }
            }
            return playStatus;
        }

        private async Task<bool> GetStartTimeRipresa()
        {
            // This completes at once with true and does no work.
            return await Task.FromResult<bool>(true);
        }

        #region BackupArchive
        public async Task<BackupArchiveErrors> BackupArchive(string FileName, Action<int> ProgessReport, CancellationToken ct)
        {
            Stopwatch sw = Stopwatch.StartNew();

            // An empty Cliente is passed as the filter for the full client list. The sites and
            // interventions below are fetched the same way.
            Clienti clienti = await m_Kernel.DbClient.ClienteGetDataAsync(new Cliente());
            if (ct.IsCancellationRequested)
                return BackupArchiveErrors.Canceled;

            string TempFileName = $"{FileName}.{FileExtension}.tmp";
            // A leftover temp file from an earlier run is removed so the SQLite store starts
            // empty.
            if (File.Exists(TempFileName))
                File.Delete(TempFileName);

            Siti siti = await m_Kernel.DbClient.SitoGetDataAsync(new Sito());
            if (ct.IsCancellationRequested)
                return BackupArchiveErrors.Canceled;
            Interventi interventi = await m_Kernel.DbClient.InterventoGetDataAsync(new Intervento());
            if (ct.IsCancellationRequested)
                return BackupArchiveErrors.Canceled;

            // currentTable is bumped at each stage, so progress reads 100 * stage / 5. After
            // clients, sites and interventions that gives 20, 40 and 60. The elements variable
            // counts clients, sites, interventions and copied tables, not analyses or
            // measurements.
            int currentTable = 0, TotalTables = 5, elements = 0, perc = 0;

            using (JSqLiteDbDataEntities sLite = new JSqLiteDbDataEntities($"Data Source={TempFileName}; Version={FileVersion.Version}; ", false))
            {
                AS_E(sLite.CreateDataStore(), 351255);
                // A Version descriptor is added just before the last entry of the new store's
                // entity list, with one row named after FileVersion.
                sLite.m_Entities.Insert(sLite.m_Entities.Count - 1, new JSqLiteDbDataEntityDescriptor { m_TableType = enTable.Version, m_TableEntityType = FileVersion.GetType().FullName, m_TableDescriptionName = "Versione", m_TableDataName = nameof(FileVersion), m_RowCount = 1 });

                foreach (Cliente item in clienti.List)
                {
                    sLite.Insert(item);
                    if (ct.IsCancellationRequested)
                        return BackupArchiveErrors.Canceled;
                    elements++;
                }
                if (ProgessReport != null)
                {
                    perc = (int)(100 * (float)++currentTable / TotalTables);
                    ProgessReport(perc);
                }

                foreach (Sito item in siti.List)
                {
                    sLite.Insert(item);
                    if (ct.IsCancellationRequested)
                        return BackupArchiveErrors.Canceled;
                    elements++;
                }
                if (ProgessReport != null)
                {
                    perc = (int)(100 * (float)++currentTable / TotalTables);
                    ProgessReport(perc);
                }


                foreach (Intervento item in interventi.List)
                {
                    sLite.Insert(item);
                    // The block index restarts for each intervention but runs on across all of its
                    // analyses. Take analysis 7 with two measurements and analysis 9 with one: the
                    // blocks are named [7,0], [7,1] and [9,2].
                    int _blockId = 0;
                    // Analyses are fetched one intervention at a time, and measurements one
                    // analysis at a time. Each backup therefore makes one remote call per
                    // intervention and one per analysis.
                    Analyses analyses = await m_Kernel.DbClient.AnalysisGetDataAsync(new Analysis { InterventoId = item.InterventoId });
                    foreach (Analysis anaItem in analyses.List)
                    {
                        if (ct.IsCancellationRequested)
                            return BackupArchiveErrors.Canceled;

                        // A failed insert is only logged, and the backup goes on.
                        if (ReturnMode.Success != sLite.Insert(anaItem))
                            AS_I($"ANALYSIS NOT ADDED({anaItem.AnalysisId})", 8888);

                        Measurements measurements = await m_Kernel.DbClient.MeasurementGetDataAsync(new Measurement { AnalysisId = anaItem.AnalysisId });
                        foreach (Measurement measureItem in measurements.List)
                        {
                            if (ct.IsCancellationRequested)
                                return BackupArchiveErrors.Canceled;

                            if (ReturnMode.Success != sLite.Insert(measureItem))
                                AS_I($"MEASURE NOT ADDED({measureItem.MeasureId}", 8888);

                            string rNameAcqBlock = $"dbo.{nameof(AcquisitionBlock)}[{anaItem.AnalysisId},{_blockId++}]";
                            // The block is built from the analysis JSON. If that leaves no
                            // acquisition data, the block stored under the same name in the
                            // default data source is used instead, and the analysis JSON is put
                            // back on it.
                            AcquisitionBlock acquisitionBlock = new AcquisitionBlock { m_ElementJsonValue = anaItem.ToJson() };

                            if (acquisitionBlock._acquisitionData == null || acquisitionBlock._acquisitionData.Count == 0)
                            {
                                acquisitionBlock = SLiteGetData<AcquisitionBlock>(m_DataSourceDEFAULT, rNameAcqBlock, "", 351316).FirstOrDefault();
                                if (acquisitionBlock != null)
                                    acquisitionBlock.m_ElementJsonValue = anaItem.ToJson();
                            }

                            if (acquisitionBlock != null)
                            {
                                if (ReturnMode.Success != sLite.Insert(acquisitionBlock))
                                    AS_I($"BLOCK({rNameAcqBlock}) NOT ADDED", 8888);
                            }
                            else
                                AS_E($"ERRROR BACKUP acquisitionBlock for {rNameAcqBlock} missing in DEFAULT db", 222555);

                            if (ct.IsCancellationRequested)
                                return BackupArchiveErrors.Canceled;
                        }
                    }

                    elements++;
                }
                if (ProgessReport != null)
                {
                    perc = (int)(100 * (float)++currentTable / TotalTables);
                    ProgessReport(perc);
                }

                // Only the five listed table types are copied here. Every other type, including
                // the Default* types copied by the next loop, goes to the default branch and is
                // logged as ignored.
                foreach (JSqLiteDbDataEntityDescriptor item in m_DataSourceDEFAULT.m_Entities)
                {
                    switch (item.m_TableType)
                    {
                    case enTable.Version:
                    case enTable.UserElementData:
                    case enTable.HoleData:
                    case enTable.FemoLiveData:
                    case enTable.AppOptions:
                        if (item.m_RowCount > 0)
                        {
                            String tableName = item.m_TableName;
                            List<JSqLiteElementBase> listElements = SLiteGetData(m_DataSourceDEFAULT, tableName, "", 351350);
                            int _elementMaxCount = listElements.Count;

                            foreach (var element in listElements)
                            {
                                // The rows come back from the query without their table name. It
                                // is set again before each insert so the row lands in the right
                                // table.
                                element.m_TableName = tableName;// LA QUERY TORNANO SENZA NOME TABELLA
                                sLite.Insert(element);
                                if (ProgessReport != null)
                                {
                                    // elements does not change inside this loop, so each row
                                    // reports the same percentage.
                                    int percentuale = (int)(100 * (float)elements / _elementMaxCount);
                                    ProgessReport(percentuale);
                                }
                                if (ct.IsCancellationRequested)
                                    return BackupArchiveErrors.Canceled;
                            }
                            elements++;
                        }
                        break;

                    default:
                    AS_E($"UNKNOWN m_TableType[{item.m_TableType}], IGNORED BACKUP");
                        break;
                    };

                }
                if (ProgessReport != null)
                {
                    perc = (int)(100 * (float)++currentTable / TotalTables);
                    ProgessReport(perc);
                }

                foreach (JSqLiteDbDataEntityDescriptor item in m_DataSourceDEFAULT.m_Entities)
                {
                    if (item.m_TableType == enTable.Default
                    || item.m_TableType == enTable.DefaultUnits
                    || item.m_TableType == enTable.DefaultSex
                    || item.m_TableType == enTable.DefaultAcquisitionHardware
                    || item.m_TableType == enTable.DefaultChannel
                    || item.m_TableType == enTable.DefaultInterventionEnd)
                    {
                        if (item.m_RowCount > 0)
                        {
                            String tableName = item.m_TableName;
                            List<JSqLiteElementBase> listElements = SLiteGetData(m_DataSourceDEFAULT, tableName, "");

                            foreach (var element in listElements)
                            {
                                element.m_TableName = tableName;// LA QUERY TORNANO SENZA NOME TABELLA
                                sLite.Insert(element);
                                if (ProgessReport != null)
                                {
                                    // In this loop elements grows only when a progress callback is
                                    // given.
                                    int percentuale = (int)(100 * ((float)elements++ / listElements.Count));
                                    ProgessReport(percentuale);
                                }
                                if (ct.IsCancellationRequested)
                                    return BackupArchiveErrors.Canceled;
                            }
                        }
                    }
                }
                if (ProgessReport != null)
                {
                    perc = (int)(100 * (float)++currentTable / TotalTables);
                    ProgessReport(perc);
                }

                // Returning here leaves the using block before SQLiteDataCommit. The temp file
                // stays on disk without the commit and is never renamed.
                if (m_Kernel.EcgClient.Busy)
                {
                    return BackupArchiveErrors.BusyClient;// FALLITO CORRUTTO!!
                }

                AS_I($"SANIFY(...)", 3);
                // For each client with no site-intervention links, the descriptor whose
                // description name contains JSqLiteSitoInterventoClienti is looked up again. That
                // descriptor, or a fresh empty one if none matches, is passed to
                // SQLiteDataBaseAttach with m_dbName.
                foreach (Cliente c in clienti.List)
                {
                    if (c.FkSitoIntervento == null || c.FkSitoIntervento.Count == 0)
                    {
                        JSqLiteDbDataEntitySQLiteMaster rOfSitoInterventoClientiEmpty = new JSqLiteDbDataEntitySQLiteMaster();

                        foreach (JSqLiteDbDataEntityDescriptor item in m_DataSourceDEFAULT.m_Entities)
                        {
                            if (item.m_TableDescriptionName.Contains(typeof(JSqLiteSitoInterventoClienti).Name))
                            {
                                rOfSitoInterventoClientiEmpty = item;
                                break;
                            }
                        }

                        AS_E($"SANIFY({m_dbName}), IMPOSSIBILE ATTACH EMPTY SITO INTERVENTO", 54427);
                        string execResultR = sLite.SQLiteDataBaseAttach(m_dbName, rOfSitoInterventoClientiEmpty);
                        AS_E($"FAST ESCAMOTAGE FOR({c.ToJson()}) EMPTY SITO INTERVENTO{execResultR}", 87654);
                    }
                }

                AS_I($"SANIFY(sLite.SQLiteDataCommit)", 3);
                // The commit runs before the store is disposed at the end of the using block. The
                // temp file is complete only after this point.
                sLite.SQLiteDataCommit();

            }

            if (ct.IsCancellationRequested)
            {//NON ANCORA SCRITTO NULLA
                return BackupArchiveErrors.Canceled;
            }

            String pkgFileName = $"{FileName}.{FileExtension}";

            AS_I($"File.GetLastWriteTimeUtc({TempFileName})", 357907);
            DateTime lastWriteTimeTempFileName = File.GetLastWriteTimeUtc(TempFileName);
            if (ProgessReport != null)
            {
                perc = (int)(100 * (float)++currentTable / TotalTables);
                ProgessReport(perc);
            }

            if (File.Exists(pkgFileName))
            {
                AS_I($"File.GetLastWriteTimeUtc({pkgFileName})", 357907);
                DateTime lastWriteTimePkgFileName = File.GetLastWriteTimeUtc(pkgFileName);

                // If an existing package is newer than the temp file, it is kept and IOException
                // is returned. The temp file is also left in place.
                if (lastWriteTimePkgFileName > lastWriteTimeTempFileName)
                     return BackupArchiveErrors.IOException;

                File.Delete(pkgFileName);
            }

            // The old package has been deleted just before this line, so a failed move leaves no
            // package, only the temp file.
            await Task.Run(() => File.Move(TempFileName, pkgFileName));
            if (ProgessReport != null)
            {
                perc = (int)(100 * (float)++currentTable / TotalTables);
                ProgessReport(perc);
            }

            // The log records the client and intervention counts, the file name, the final stage
            // percentage and the elapsed milliseconds.
            AS_I($"BackupArchive({clienti.List.Count}, {interventi.List.Count},{pkgFileName}) {currentTable * 100f / TotalTables}  in {sw.ElapsedMilliseconds}", 35701);
            return BackupArchiveErrors.Success;
        }
#endregion BackupArchive
    }
}
