/*
 * Part of an abstract analyzer service that turns data received from the analyzer (operator lists,
 * system-info entries, address lines and analysis snapshots) into the app's own models, and keeps
 * the in-memory fuel list in step with user edits. The conversion helpers write their results into
 * shared instance fields (_operators, _originalOperators, _operatorCurrentIndex, _infoService)
 * rather than only returning them. The FuelSet and AnaDataStats overrides here finish at once
 * without talking to the device.
 */
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Utils;
using EVVARIO.Functions;
using EVVARIO.Models;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using mitevex.j1grpc;
using MITEVEX.J1Comm.Data;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace EVVARIO.Services
{
    public abstract partial class JAnalyzerService : AnalyzerService
    {
        /// <summary>
        /// Hands back the fuel it was given, unchanged, as the task result.
        /// </summary>
        public override async Task<FuelLib> FuelSet(FuelLib editOrNewOrDelFuel, CancellationToken cancelToken)
        {
            return editOrNewOrDelFuel;
        }

        public override Task<(bool, string)> AnaDataStats(string crcAddon, CancellationToken cancelToken)
        {
            // Reports failure with a null message as an already completed task.
            return Task.FromResult((false, (string)null));
        }

        #region protected functions 
        /// <summary>
        /// Builds a one-character glyph string: the character 0xF776 when charging or when the
        /// value is over 100, otherwise a digit 0 to 5 from 6*p/101 in integer arithmetic; dividing
        /// by 101 keeps 100% at 5 (600/101) instead of 6, while 16% gives 0 (96/101) and 17% gives
        /// 1 (102/101).
        /// </summary>
        protected string BatteryIconGet(uint battPercentage, bool charging)
        {
            string resTxt = "";
            if (charging) resTxt += $"{(char)0xF776}";
            else
            {
                if ((battPercentage >= 0) && (battPercentage <= 100))
                    resTxt += ((int)(6 * battPercentage / 101)).ToString();
                else
                {
                    AS_E($"Battery value out of range: {battPercentage}");
                    resTxt += $"{(char)0xF776}";
                }
            }
            return resTxt;
        }
        /// <summary>
        /// Converts the operator message into J1Operators and stores it with the source message;
        /// returns true only for 1 to 255 entries, since the selected index is kept as a byte, and
        /// otherwise clears the stored state and returns false.
        /// </summary>
        protected bool AnaOperatorsGet(Operatori operators)
        {
            if (operators != null)
            {
                // A missing list yields null, and null compared with >= or <= is false, so it
                // falls to the failure path just like an empty list.
                int? maxOpNum = operators.Operatori_?.Count ?? null;
                if ((maxOpNum >= 1) && (maxOpNum <= 255))
                {
                    var ret = new J1Operators();
                    // Reset before the loop so the index stays null when no entry is selected; if
                    // several are selected, the last one wins.
                    _operatorCurrentIndex = null;
                    for (int i = 0; i < operators.Operatori_.Count; i++)
                    {
                        var item = operators.Operatori_[i];
                        ret.Add(item.OperatoreId, item.Nome, item.Avatar, item.Ordine);
                        if (item.Selezionato) _operatorCurrentIndex = (byte)i;
                    }
                    // The shared fields are replaced only after the whole list has been copied.
                    _operators = ret;
                    _originalOperators = operators;
                    return true;
                }
            }
            AS_W("Can't have a null operator", "ANA OPERATORS");
            _operatorCurrentIndex = null;
            // Empties the existing list in place instead of replacing the object, and does nothing
            // when there is none yet.
            _operators?.List?.Clear();
            _originalOperators = null;
            return false;
        }
        /// <summary>
        /// Maps each system-info entry by its type onto one SdkSysInfo field; text fields fall back
        /// to "" on null, numeric fields keep their default when the value doesn't parse as uint,
        /// unknown types are ignored, and a repeated type overwrites the earlier value.
        /// </summary>
        protected SdkSysInfo SdkInfoVersionGet(ModelDetails details)
        {
            var ret = new SdkSysInfo();
            foreach (var itemVer in details.List)
            {
                switch ((TipoSystemInfo)itemVer.TipoSystemInfo)
                {
                    case TipoSystemInfo.Model:
                        ret.Model = itemVer.Value ?? "";
                        AS_I("New model: " + ret.Model);
                        break;
                    case TipoSystemInfo.Serial:
                        ret.SerialNumber = itemVer.Value ?? "";
                        AS_I("New SerialNumber: " + ret.SerialNumber);
                        break;
                    case TipoSystemInfo.FwVersion:
                        // Strips every leading 'v' and any "sdk_test" text, so "v1.2.3sdk_test"
                        // becomes "1.2.3".
                        ret.VersionFw = itemVer.Value?.TrimStart('v')?.Replace("sdk_test", "") ?? "";
                        AS_I("New FirmwareRelease: " + ret.VersionFw);
                        break;
                    case TipoSystemInfo.SdkVersion:
                        // Continue moves on to the next entry without logging, leaving VersionSdk
                        // at its default; the same pattern is used for each numeric field below.
                        if (!uint.TryParse(itemVer.Value ?? "", out uint sdkVersion))
                            continue; // dont break, can be undefined repres.
                        ret.VersionSdk = sdkVersion;
                        AS_I("New Sdk: " + ret.VersionSdk);
                        break;
                    case TipoSystemInfo.DbVersion:
                        if (!uint.TryParse(itemVer.Value ?? "", out uint dbVersion))
                            continue;
                        ret.VersionDb = dbVersion;
                        AS_I("New Db: " + ret.VersionDb);
                        break;
                    case TipoSystemInfo.ScreenHwRevision:
                        if (!uint.TryParse(itemVer.Value ?? "", out uint screenHwRevision))
                            continue;
                        ret.HwRevisionLcd = screenHwRevision;
                        AS_I("New LcdHw: " + ret.HwRevisionLcd);
                        break;
                    case TipoSystemInfo.BatteryHwRevision:
                        if (!uint.TryParse(itemVer.Value ?? "", out uint batteryHwRevision))
                            continue;
                        ret.HwRevisionBattery = batteryHwRevision;
                        AS_I("New BatteryHw: " + ret.HwRevisionBattery);
                        break;
                    case TipoSystemInfo.InternalConfigVersion:
                        if (!uint.TryParse(itemVer.Value ?? "", out uint internalConfigVersion))
                            continue;
                        ret.VersionInternalCfg = internalConfigVersion;
                        AS_I("New InternalCfg: " + ret.VersionInternalCfg);
                        break;
                    case TipoSystemInfo.CountryVersion:
                        if (!uint.TryParse(itemVer.Value ?? "", out uint countryVersion))
                            continue;
                        ret.VersionCountry = countryVersion;
                        AS_I("New CountryCfg: " + ret.VersionCountry);
                        break;
                    case TipoSystemInfo.ExternalConfigVersion:
                        if (!uint.TryParse(itemVer.Value ?? "", out uint externalConfigVersion))
                            continue;
                        ret.VersionExternalCfg = externalConfigVersion;
                        AS_I("New AnalyzerCfg: " + ret.VersionExternalCfg);
                        break;
                    default:
                        break;
                }
            }
            return ret;
        }
        protected J1Sample SampleGetFromSnap(AnalysisDataElements analysis)
        {
            // Wraps a copy of the snapshot elements in a J1Sample stamped with the current local
            // time and fixed index values.
            return new J1Sample(1, 0, DateTime.Now, 1, AnalysisType.Analysis, analysis.List.ToList(), null);
        }
        /// <summary>
        /// Replaces _infoService, skips every line up to and including the first empty or "." line,
        /// then puts the next six lines into Row0 to Row5; for ["A","B",".","X","Y"] this gives
        /// Row0 "X" and Row1 "Y", and without a separator line no row is set.
        /// </summary>
        protected void InfoserviceGet(AddressDetails infos)
        {
            this._infoService = new InfoService();
            int indRow = 0;
            bool keep = true;
            foreach (var item in infos.List)
            {
                if (keep)
                {
                    if ((String.IsNullOrEmpty(item.Line)) || (item.Line == "."))
                        keep = false;
                    continue;
                }
                // Post-increment, so the first kept line goes to case 0 and lines past the sixth
                // fall to default.
                switch (indRow++)
                {
                    case 0: this._infoService.Row0 = item.Line; break;
                    case 1: this._infoService.Row1 = item.Line; break;
                    case 2: this._infoService.Row2 = item.Line; break;
                    case 3: this._infoService.Row3 = item.Line; break;
                    case 4: this._infoService.Row4 = item.Line; break;
                    case 5: this._infoService.Row5 = item.Line; break;
                    default: break;
                }
            }
        }

        /// <summary>
        /// Matches the user's fuel by Number against FuelsValid: an unknown number is added
        /// whatever its Pattern, a known one with Pattern 255 is removed, and any other known one
        /// is replaced at the same position; the result is always true.
        /// </summary>
        public override Task<bool> FuelUpdateUser(FuelLib userFuel)
        {
            var fuelByUser = userFuel;
            // With duplicate numbers only the first match is updated or removed.
            var existingFuel = FuelsValid.Where(j => j.Number == fuelByUser.Number).FirstOrDefault();
            if (existingFuel == null) // era nuovo (tazza)
            {
                AS_I("Added fuel #" + fuelByUser.Number.ToString(), "FUEL UPDATE");
                FuelsValid.Add(fuelByUser);
            }
            else if (fuelByUser.Pattern == 255)
            {
                AS_I("Removed fuel #" + existingFuel.Number.ToString(), "FUEL UPDATE");
                FuelsValid.Remove(existingFuel);
            }
            else // esisteva
            {
                AS_I("Updated fuel #" + existingFuel.Number.ToString(), "FUEL UPDATE");
                FuelsValid[FuelsValid.IndexOf(existingFuel)] = fuelByUser;
            }
            return Task.FromResult(true);
        }

        #endregion
    }
}
