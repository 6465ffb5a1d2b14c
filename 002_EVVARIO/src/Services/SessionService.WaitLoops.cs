/*
 * Runs staged progress and retry loops for the print session and publishes MessageProgressPrinting
 * through the messenger. Each progress loop sends percentages 40 to 99, one per delay. Bootstrap
 * then repeats the three-argument Bootstrap overload while the stage stays Print and _analysisCts
 * is not cancelled, stopping AnaSrv before each try. TimerSearchNewRecord polls AnaSrv for a
 * record and announces whether one was found.
 */
using System;
using System.Net.NetworkInformation;

using MITEVEX.Lang;
using System.Threading.Tasks;

using EVVARIO.Models;

using AASW08_Lib.Core.Data.Analyzer;

using SW.ACL;
using Newtonsoft.Json;
using EVVARIO.Functions;

namespace EVVARIO.Services
{
    public sealed partial class SessionService : ISessionService
    {
        async Task SessionForcedTimeoutLog(uint? slot, uint? ssn, uint? did)
        {
            try
            {
                LogI(string.Format(@"🔴 ⏳ SessionService Stage 🔴 🟠 🟡 🟢🟢🟢 🟡 ⏳ FORCED (SLOT:{0}/SSN:{1}/DID:{2})", slot, ssn, did));

                // Sixty steps of 200 ms take about 12 seconds, from 40% to 99%.
                for (int i = 40; i < 100; i++)
                {
                    await Task.Delay(200);

                    _messenger.Publish(new MessageProgressPrinting(this, i, slot, ssn, did));
                }
            }
            catch (Exception e)
            {
                LogE(@"TimerBeginnningPrint ⛔ exception 〽️", e);
            }
        }

        async Task<bool> Bootstrap(uint? slot, uint? ssn, uint? did)
        {
            try
            {
                LogI(string.Format(@"🔴 ⏳ SessionService Stage 🔴 🟠 🟡 🟢 Executing STAGE Bootstrap (SLOT:{0}/SSN:{1}/DID:{2})", slot, ssn, did));

                _bootstrapStarted = false;

                for (int i = 40; i < 100; i++)
                {
                    // The delay is chosen at each step: 500 ms while the family is UNKNOWN (30 s
                    // for all 60 steps) and 1000 ms otherwise (60 s). A null AnaSrv compares
                    // unequal to UNKNOWN and so waits 1000 ms.
                    if (this.AnaSrv?.Family == e_AnalyzerType.UNKNOWN)
                    {
                        await Task.Delay(500);
                    }
                    else
                    {
                        await Task.Delay(1000);
                    }

                    LogD(string.Format("🔴 ⚠️ SessionService Stage 🔴 Send MessageProgressPrinting At {0}% ⚠️ (SLOT:{1}/SSN:{2}/DID:{3})", i, slot, ssn, did));

                    _messenger.Publish(new MessageProgressPrinting(this, i, slot, ssn, did));
                }

                bool completed = false;

                // If _analysisCts is null, the lifted comparison null == false is false. No
                // attempt is made and false is returned.
                while (_analysisCts?.IsCancellationRequested == false && Stage == e_SessionStage.Print)
                {
                    this.AnaSrv?.Stop(nameof(Bootstrap));

                    await Task.Delay(500);

                    var allDone = await Bootstrap(_pairedDevice, false, false).ConfigureAwait(continueOnCapturedContext: false);

                    if (allDone.Item1 && allDone.Item2)
                    { LogI(@"🔴 ✅ SessionService Stage 🔴 Completed"); completed = true; break; }

                    LogI(@"🔴 ❌ SessionService Stage 🔴 Failed");

                    // Cancelling during this wait throws, and the catch turns that into false.
                    await Task.Delay(1000, _analysisCts.Token);
                }

                return completed;
            }
            catch (Exception e) { LogE(@"🔴 ⚠️ SessionService Stage 🔴 Exception", e); return false; }
        }

        async Task<bool> TimerSearchNewRecord(ushort today, int i)
        {
            try
            {
                TabCustomer customer = null;

                // The post-decrement allows at most i attempts, with no pause between them. With i
                // = 3 the checks see 3, 2 and 1, and a full miss ends with i at -1, which the NOT
                // FOUND log shows as LEFT.
                while (customer == null && i-- > 0)
                {
                    LogI(string.Format(@"🔴 ⚠️ SessionService Stage 🔴 🟠 🟡 🟢 AnalysisDownloadSingleRecord (SLOT:{0} LEFT:{1})", today, i));

                    customer = (await this.AnaSrv.AnalysisDownloadSingleRecord(today, null, null, null, _analysisCts.Token)).Item1;

                    LogI(string.Format(@"🔴 SessionService Stage 🔴 AnalysisDownloadSingleRecord result {0}", customer));
                }

                if (customer == null)
                {
                    LogE(string.Format(@"🔴 ⛔ SessionService Stage 🔴 🟠 🟡 🟢 AnalysisDownloadSingleRecord NOT FOUND (SLOT:{0} LEFT:{1})", today, i), null);

                    _messenger.Publish(new MessageDownloadedChemistBySlot(this, selectedChemist: null, slotFound: false));
                    return false;
                }

                _messenger.Publish(new MessageDownloadedChemistBySlot(this, selectedChemist: customer, slotFound: true));
                return true;
            }
            catch (Exception e)
            {
                // An exception returns false without publishing MessageDownloadedChemistBySlot.
                LogE(@"🔴 ⚠️ SessionService Stage 🔴 TimerSearchNewRecord exception", e);
                return false;
            }
        }
    }
}
