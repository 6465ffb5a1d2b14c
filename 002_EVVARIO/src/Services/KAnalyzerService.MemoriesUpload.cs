/*
 * Uploads customer records and their sample positions into the analyzer's memory slots. Each
 * customer gets a record number, either the caller's counter or the next value derived from the
 * downloaded MemorySlots. The customer is converted to a record and written in two phases, 0 and
 * then 1, with the same bytes, and each of its samples is written the same way. A record whose
 * last write succeeds is inserted into CurrentData.MemorySlots in ascending number order. The
 * retries variable counts failures, and the returned result reports success only when none
 * occurred.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Utils;
using MITEVEX.Lang;
using EVVARIO.Models;
using Microsoft.Extensions.Logging;
using MITEVEX.J1Comm;
using MITEVEX.BLE.Core;
using MITEVEX.VCom;
using MITEVEX.VComOverBle;
using Newtonsoft.Json;

using e_ProgressType = EVVARIO.Functions.e_ProgressType;

namespace EVVARIO.Services
{
    public sealed partial class KAnalyzerService : AnalyzerService
    {
        #region Systems
        #region Upload
        public override async Task<AnalyzerService.UploadReturn> MemoriesUpload(IEnumerable<TabCustomer> customers, uint? sampleOrNullForAverage, uint? counter, bool uploadForPrinting, bool surnameFirst, uint? j1InterventoId, bool skipPositions, CancellationToken ct)
        {
            // updateCounter is never set to true in this method, so the counter is always assigned
            // and the record is built with false for it.
            bool updateCounter = false;
            ushort retries = 0;
            ushort successCount = 0;
            // The counter is incremented before it is first used, so without a caller counter the
            // first candidate number is 2 before HandleSmissionenmory adjusts it against the
            // existing slots.
            uint newCounter = 1;

            uint timeoutMs = 1000;
            int retryCount = 5;

            try
            {
                // Without an explicit counter, the memory slots must have been downloaded;
                // otherwise this counts as a failure and no customer is uploaded.
                if (!updateCounter && !counter.HasValue)
                {
                    if (!MemorySlotsDownloaded || CurrentData.MemorySlots == null)
                    {
                        retries++;
                        AS_E("Please download memory slots first, download flag: " + MemorySlotsDownloaded.ToString());
                    }
                }

                if (retries == 0)
                {
                    // progressbar
                    int totalRecords = 0;
                    foreach (var customer in customers)
                        totalRecords += customer.Samples.Count() * 2 + 2;
                    AS_I($"Upload records: Customers count: {customers?.Count()} Count: {CurrentData.MemorySlots.Count}");

                    var enumerator = customers.GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            var tabCustomer = enumerator.Current;
                            MemorySlotLib record;
                            if (!updateCounter)
                            {
                                // With an explicit counter, every customer in the collection is
                                // given that same record number.
                                if (!counter.HasValue)
                                {
                                    newCounter++;
                                    newCounter = HandleSmissionenmory(newCounter, CurrentData.MemorySlots);
                                }
                                else
                                    newCounter = counter.Value;
                            }

                            AS_I($"Current record counter: {newCounter}");

                            // When FuelCurrent is null, fuel number 0 is used.
                            record = tabCustomer.ToKRecordForUpload(
                                (ushort)newCounter,
                                Family,
                                CurrentData.VComVersionDataT.RecordVersion,
                                CurrentData.VComVersionDataT.PlantVersion,
                                (byte?)FuelCurrent?.Number ?? 0,
                                surnameFirst,
                                updateCounter);

                            // A customer that cannot be converted aborts the whole upload
                            // immediately, and no later customers are written.
                            if (record == null)
                            {
                                retries++;
                                AS_E($"Upload record, failed to create record: {record}");
                                return new UploadReturn(false, 0, 0);
                            }
                            else
                            {
                                Record kRecord = record as Record;
                                AS_I($"Write record: {kRecord.Number}, counter: {record?.ToString()}");

                                // Phase 0 writes the record; phase 1 below sends the same bytes
                                // again and is logged as validation.
                                var command = Request.NewAsync(CommandConstants.WRITE_RECORD(CommunicationEnums.e_CommandPrivilege.Operator, (ushort)kRecord.Number, 0, kRecord.ToRawByte()));
                                // Each request gets a 1000 ms timeout and up to 5 retries from
                                // LibComm.
                                command.TimeoutMs = (int)timeoutMs;
                                command.Retries = retryCount;
                                var success = await LibComm.AddRequestAsync(command, ct).ConfigureAwait(false);
                                if (success)
                                {
                                    successCount++;
                                    // Integer percentage: 3 successes out of 8 gives 300 / 8 = 37.
                                    var progress = 100 * successCount / totalRecords;
                                    ProgressChanged(e_ProgressType.Upload, progress, record.ToString(), record.ToString());
                                    AS_I($"{successCount} of {totalRecords}: Write record, {kRecord.Number}, validate: {record}");

                                    command = Request.NewAsync(CommandConstants.WRITE_RECORD(CommunicationEnums.e_CommandPrivilege.Operator, (ushort)kRecord.Number, 1, kRecord.ToRawByte()));
                                    command.TimeoutMs = (int)timeoutMs;
                                    command.Retries = retryCount;
                                    success = await LibComm.AddRequestAsync(command, ct).ConfigureAwait(false);
                                    ProgressChanged(e_ProgressType.Upload, (100 * successCount / (customers.Count() * 2)), record.ToString(), record.ToString());
                                    if (success)
                                    {
                                        successCount++;
                                        progress = 100 * successCount / totalRecords;
                                        ProgressChanged(e_ProgressType.Upload, progress, record.ToString(), record.ToString());

                                        if (skipPositions)
                                        {
                                            AS_D("Customer record not completed, skip positions.");
                                        }
                                        else
                                        {
                                            foreach (MemorySlotSampleLib sample in kRecord.Samples)
                                            {
                                                // Samples numbered 65535 are skipped and not
                                                // written.
                                                if (sample.Number == 65535)
                                                    continue;

                                                // The counter is advanced before the sample write,
                                                // so progress moves even if this write then fails.
                                                successCount++;
                                                progress = 100 * successCount / totalRecords;
                                                ProgressChanged(e_ProgressType.Upload, progress, record.ToString(), record.ToString());
                                                AS_I($"{successCount} of {totalRecords}: Write position {sample.Number} of record {kRecord.Number}");

                                                command = Request.NewAsync(CommandConstants.WRITE_SAMPLE(CommunicationEnums.e_CommandPrivilege.Operator, (ushort)kRecord.Number, 0, sample.ToRawByte()));
                                                command.TimeoutMs = (int)timeoutMs;
                                                command.Retries = retryCount;
                                                success = await LibComm.AddRequestAsync(command, ct).ConfigureAwait(false);
                                                if (success)
                                                {
                                                    successCount++;
                                                    progress = 100 * successCount / totalRecords;
                                                    ProgressChanged(e_ProgressType.Upload, progress, record.ToString(), record.ToString());
                                                    AS_I($"{successCount} of {totalRecords}: Validate position {sample.Number} of record {kRecord.Number}");

                                                    command = Request.NewAsync(CommandConstants.WRITE_SAMPLE(CommunicationEnums.e_CommandPrivilege.Operator, (ushort)kRecord.Number, 1, sample.ToRawByte()));
                                                    command.TimeoutMs = (int)timeoutMs;
                                                    command.Retries = retryCount;
                                                    success = await LibComm.AddRequestAsync(command, ct).ConfigureAwait(false);
                                                }

                                                // The first failed sample stops the remaining
                                                // samples of this record, and the record is then not
                                                // added to the slot list.
                                                if (!success)
                                                    break;
                                            }
                                        }
                                    }

                                    // Finally insert created record in correct position in list
                                    if (success)
                                    {
                                        AS_I($"Write was success, update memory slot list with record: {kRecord.Number}, record: {record?.ToString()}");

                                        // The record is inserted before the first slot with a
                                        // higher number, which keeps the list in ascending order:
                                        // with slots 3, 5 and 9, record 6 goes to index 2. With no
                                        // higher slot it is appended.
                                        int index = CurrentData.MemorySlots.Count;
                                        for (int i = 0; i < CurrentData.MemorySlots.Count; i++)
                                        {
                                            if (CurrentData.MemorySlots[i].Number > kRecord.Number)
                                            {
                                                index = i;
                                                break;
                                            }
                                        }
                                        AS_D($"Insert at index: {kRecord.Number} count: {index} Count: {CurrentData.MemorySlots.Count}");

                                        CurrentData.MemorySlots.Insert(index, kRecord);
                                    }
                                }

                                // A failed record is counted and logged, but the loop continues
                                // with the next customer.
                                if (!success)
                                {
                                    retries++;
                                    AS_E($"Upload record failed: {kRecord.Number}, record: {record?.ToString()}");
                                }
                            }
                        }
                    }
                    finally
                    {
                        enumerator?.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                AS_E(@"Download records failed.", ex);
                // Exceptions are logged and rethrown; the finally block still reports 100 %
                // progress first.
                throw;
            }
            finally
            {
                ProgressChanged(e_ProgressType.Upload, 100, null, null);
            }

            // The counter returned is the one used for the last customer processed.
            return new UploadReturn(retries == 0, newCounter, null);
        }
        #endregion Upload
        #endregion Systems
    }
}
