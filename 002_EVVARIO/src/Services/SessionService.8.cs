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
                log(string.Format(@"🔴 ⏳ SessionService Stage 🔴 🟠 🟡 🟢🟢🟢 🟡 ⏳ FORCED (SLOT:{0}/SSN:{1}/DID:{2})", slot, ssn, did));

                for (int i = 40; i < 100; i++)
                {
                    await Task.Delay(200);

                    Publisher.Publish(new MessageProgressPrinting(this, i, slot, ssn, did));
                }
            }
            catch (Exception e)
            {
                logError(@"TimerBeginnningPrint ⛔ exception 〽️", e);
            }
        }

        async Task<bool> Bootstrap(uint? slot, uint? ssn, uint? did)
        {
            try
            {
                log(string.Format(@"🔴 ⏳ SessionService Stage 🔴 🟠 🟡 🟢 Executing STAGE Bootstrap (SLOT:{0}/SSN:{1}/DID:{2})", slot, ssn, did));

                ayrBootstrapStarted = false;

                for (int i = 40; i < 100; i++)
                {
                    if (this.AnaSrv?.Family == e_AnalyzerType.Aye9107)
                    {
                        await Task.Delay(500);
                    }
                    else
                    {
                        await Task.Delay(1000);
                    }

                    logDebug(string.Format("🔴 ⚠️ SessionService Stage 🔴 Send MessageProgressPrinting At {0}% ⚠️ (SLOT:{1}/SSN:{2}/DID:{3})", i, slot, ssn, did));

                    Publisher.Publish(new MessageProgressPrinting(this, i, slot, ssn, did));
                }

                bool completed = false;

                while (ayrSToken?.IsCancellationRequested == false && Stage == e_SessionStage.Print)
                {
                    this.AnaSrv?.Stop();

                    await Task.Delay(500);

                    var allDone = await Bootstrap(currentDevice, false, false).ConfigureAwait(continueOnCapturedContext: false);

                    if (allDone.Item1 && allDone.Item2)
                    { logInfo(@"🔴 ✅ SessionService Stage 🔴 Completed"); completed = true; break; }

                    log(@"🔴 ❌ SessionService Stage 🔴 Failed");

                    await Task.Delay(1000, ayrSToken.Token);
                }

                return completed;
            }
            catch (Exception e) { logError(@"🔴 ⚠️ SessionService Stage 🔴 Exception", e); return false; }
        }

        async Task<bool> TimerSearchNewRecord(ushort today, int i)
        {
            try
            {
                TabCustomer customer = null;

                while (customer == null && i-- > 0)
                {
                    logInfo(string.Format(@"🔴 ⚠️ SessionService Stage 🔴 🟠 🟡 🟢 AnalysisDownloadSingleRecord (SLOT:{0} LEFT:{1})", today, i));

                    customer = (await this.AnaSrv.AnalysisDownloadSingleRecord(today, null, null, null, token: this.ayrSToken.Token)).Item1;

                    logInfo(string.Format(@"🔴 SessionService Stage 🔴 AnalysisDownloadSingleRecord result {0}", customer));
                }

                if (customer == null)
                {
                    logError(string.Format(@"🔴 ⛔ SessionService Stage 🔴 🟠 🟡 🟢 AnalysisDownloadSingleRecord NOT FOUND (SLOT:{0} LEFT:{1})", today, i), null);

                    Publisher.Publish(new MessageDownloadedChemistBySlot(this, selectedChemist: null, slotFound: false));
                    return false;
                }

                Publisher.Publish(new MessageDownloadedChemistBySlot(this, selectedChemist: customer, slotFound: true));
                return true;
            }
            catch (Exception e)
            {
                logError(@"🔴 ⚠️ SessionService Stage 🔴 TimerSearchNewRecord exception", e);
                return false;
            }
        }
    }
}
