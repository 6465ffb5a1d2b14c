/*
 * Provides the backup operations (which only report that they are unavailable), shutdown, progress
 * republishing and the configuration setters of the analyzer service. The setters store the
 * configuration in the shared `configuration` field and then delegate to `AnaConfigSet` or
 * `AnaConfigMeasListSet`. Those methods start a session update and await `commandLock`. The
 * callbacks here store the exit code and request in the shared `exitCode` and `pendingRequest`
 * fields and release that lock, handing the result back to the waiting method.
 */
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Utils;
using Google.Protobuf.Collections;
using MvvmCross;
using MvvmCross.Exceptions;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using SQLite;
using MITEVEX.J1Comm;
using mitevex.j1grpc;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using AASW08_Lib.Core;
using AASW08_Lib.Core.Data.Models;

using e_ProgressType = EVVARIO.Functions.e_ProgressType;

namespace EVVARIO.Services
{
    public sealed partial class KAnalyzerService : AnalyzerService
    {
        /// <param name="backupFolder">Not used</param>
        public override Task<AnalyzerService.BackupArchiveErrors> BackupArchiveFull(string backupFolder, Action<int> progressDelegate, CancellationToken cancelToken)
        {
            // Backups are not supported here, so the folder and progress delegate are ignored and
            // `FunctionNotAvailable` is returned at once.
            return Task.FromResult(AnalyzerService.BackupArchiveErrors.FunctionNotAvailable);
        }

        /// <param name="backupFolder">not used</param>
        public override Task<(AnalyzerService.BackupArchiveErrors, List<BackupItem>)> BackupArchiveList(string backupFolder, CancellationToken cancelToken)
        {
            // Returns an empty list alongside the error code rather than null, so callers can
            // enumerate the result without a null check.
            return Task.FromResult((AnalyzerService.BackupArchiveErrors.FunctionNotAvailable, new List<BackupItem>()));
        }

        /// <summary>
        /// Not implemented: this function does not make sense for 'Kx' system
        /// </summary>
        /// <param name="backupFullPath"></param>
        /// <param name="progressDelegate"></param>
        /// <returns></returns>
        public override Task<AnalyzerService.BackupArchiveErrors> BackupArchiveRestore(string backupFullPath, Action<int> progressDelegate, CancellationToken cancelToken)
        {
            return Task.FromResult(AnalyzerService.BackupArchiveErrors.FunctionNotAvailable);
        }

        public override void Stop(string caller)
        {
            try
            {
                AS_I($"Caller = [{caller}] Status={LibComm?.Status}", $"{nameof(Stop)}");
                // The provider data is cleared before the link is stopped; `LibComm` is
                // null-conditional, so stopping a service that never connected only logs.
                AnalyzerDataProvider.AnalyzerData = null;
                LibComm?.Stop(true);
            }
            catch (Exception ex)
            {
                AS_E("Failed", ex, $"{nameof(Stop)}");
            }
        }

        protected override void ProgressChanged(EVVARIO.Functions.e_ProgressType type, int progress, string message, string internalDescription)
        {
            try
            {
                if (type != e_ProgressType.Unknown)
                {
                    // On Android, download and data-element progress share one bar: download fills
                    // 0-50 and data elements fill 50-100; with integer division a download at 55
                    // becomes 27, and data elements at 80 become 50 + 40 = 90.
                    e_RuntimePlatform? runtimePlatform = RuntimePlatform;

                    if (runtimePlatform == e_RuntimePlatform.Android)
                    {
                        if (type == e_ProgressType.Download)
                        {
                            // With an UNKNOWN family the download progress is not halved and
                            // passes through as 0-100.
                            if (Family != e_AnalyzerType.UNKNOWN)
                                progress /= 2;
                        }
                        else if (type == e_ProgressType.DataElements)  // progress Kx in the range 50-100%
                            progress = 50 + (progress / 2);
                    }
                }

                // Types that `MessageProgress` supports are published as `MessageProgress`; every
                // other type goes out as `MessageProgressMemory`, with the same arguments.
                if (MessageProgress.IsSupported(type))
                    Messenger.Publish(new MessageProgress(this, type, progress, message, internalDescription));
                else
                    Messenger.Publish(new MessageProgressMemory(this, type, progress, message, internalDescription));
            }
            catch (Exception ex)
            {
                AS_E("Exiting", ex, $"{nameof(ProgressChanged)}");
            }
        }

        public override void AnalysisStart(string caller, CancellationToken cancelToken)
        {
            AS_I("Caller=" + caller, $"{nameof(AnalysisStart)}");
            // `KxSession` is null until `Bootstrap` has succeeded, so before that this call is
            // skipped and only the two log lines are written.
            KxSession?.StartSnap(SessionSrv.SnapResponseCallback_EXTRA);
            AS_I("Done: Caller=" + caller, $"{nameof(AnalysisStart)}");
        }

        public override Task<bool> ConfigSet(AnalyzerConfiguration config, CancellationToken cancelToken)
        {
            // `AnaConfigSet` reads the `configuration` field rather than a parameter, so the field
            // must be assigned before the call.
            configuration = config;
            // We need to send all fields until the official release
            return AnaConfigSet(cancelToken);
        }

        public override Task<bool> ConfigMeasListSet(AnalyzerConfiguration config, CancellationToken cancelToken)
        {
            configuration = config;
            // As with `ConfigSet`, `AnaConfigMeasListSet` reads `configuration`, so it is assigned
            // first.
            return AnaConfigMeasListSet(cancelToken);
        }

        public override Task<bool> FuelUpdateUser(FuelLib userFuel)
        {
            // If `CurrentData` is null nothing is updated, yet the result is still true.
            CurrentData?.FuelUpdateUser(userFuel);

            return Task.FromResult(true);
        }

        public override Task<bool> UpdateAlarms(byte[] rawAlarmsKx)
        {
            // The result is always true; a failure can only surface as an exception from
            // `UpdateAlarms`.
            CurrentData.UpdateAlarms(rawAlarmsKx);

            return Task.FromResult(true);
        }

        #region Callbacks
        /// <summary>
        /// Only releases the lock, so a waiter sees whatever `exitCode` and `pendingRequest` held
        /// before the request was started.
        /// </summary>
        void AlarmMessageCb(LibSessionManager.ExitCode exitCode, Request request)
        {
            commandLock.Release();
        }

        /// <summary>
        /// The stats argument is not kept; the waiter reads the request stored in `pendingRequest`
        /// instead.
        /// </summary>
        void AlarmMessageDataCb(LibSessionManager.ExitCode exitCode, H2PeriodicStats stats, Request request)
        {
            this.exitCode = exitCode;
            pendingRequest = request;
            commandLock.Release();
        }

        /// <summary>
        /// Both fields are stored before `Release`, so the method awaiting `commandLock` never
        /// reads stale values from the previous request.
        /// </summary>
        void GenericCb(LibSessionManager.ExitCode exitCode, Request request)
        {
            this.exitCode = exitCode;
            pendingRequest = request;
            commandLock.Release();
        }

        #endregion
        /// <summary>
        /// Moves `next` past every slot number at or above it, giving max(next, largest slot number
        /// + 1); with next=3 and slots 2, 5, 4, slot 2 changes nothing, slot 5 moves next to 6,
        /// slot 4 changes nothing, and 6 is returned.
        /// </summary>
        uint HandleSmissionenmory(uint next, List<MemorySlotLib> pushedMemorySlots)
        {
            AS_D($">>>>>>>>>>>>>>>>>>>>>>>>> #{next} pushedMemorySlots={pushedMemorySlots?.Count ?? 0} <<<<<<<<<<<<<<<<<<<<<", "");

            for (int i = 0; i < pushedMemorySlots.Count; i++)
            {
                AS_D($"#{next}? #{pushedMemorySlots[i].Number}", "");
                while (pushedMemorySlots[i].Number >= next)
                {
                    AS_D($"#{next} << #{pushedMemorySlots[i].Number}", "");
                    next++;
                }

                AS_D($"@{next} Kx, delete/override #{pushedMemorySlots[i].Number}", "");
            }

            AS_I("Next Kx memory = " + next, "");

            return next;
        }

        #region J1
        /// <summary>
        /// Writes the message as an error entry with no exception and an empty tag.
        /// </summary>
        private void LogClientidetailsparse(string message)
        {
            AS_E(message, null, $"");
        }
        #endregion
    }
}
