/*
 * Fills the program's memories from a J1 connection and reports transfer progress. The customer
 * download fetches each customer complete, converts it together with its interventions, and sets
 * last-operation dates on the customer and its sites. The single-record download fetches one
 * analysis by key and wraps it in a TabIntervento attached to the given customer and site. The
 * progress callbacks turn each received frame's remaining-frame count into a percentage against a
 * total fixed on the first frame, and publish it through Messenger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;
using EVVARIO.Functions;
using EVVARIO.Models;
using mitevex.j1grpc;

namespace EVVARIO.Services
{
    /// <summary>
    /// Members of JAnalyzerService.cs whose bodies call what is written nowhere in the parts: an IJ1CommService (ConnClientAnaSrv /
    /// ConnAnalyzerSrv with CancellationTokenWrapper, AnalysisDownloadCriterias), CloudInfo, e_DataSource and the TabCustomer/TabIntervento
    /// forms built on them (processRichClienteFromJAnalyzer, ExtendedData...), and the obfuscated frame counters awj..awm of the progress
    /// callbacks. Kept apart, out of the build; JBleAnalyzerService.Members.cs holds the bodies built in their place.
    /// </summary>
    public abstract partial class JAnalyzerService
    {
        public override async Task<List<TabCustomer>> AnaJ1DownloadClientiFull(List<Cliente> clientiLight, CancellationToken cancelToken)
        {
            var tabClientsToAdd = new List<TabCustomer>();
            uint count = 0;
            foreach (var itemLight in clientiLight)
            {
                // Each customer gets its own token wrapper and progress message, which carries the
                // serial number, the customer id and the customer's name for listeners.
                var tokenWrapper = new CancellationTokenWrapper(cancelToken);
                string serialNumber = SerialNumber;
                var operationForProgress = new MessageProgressMemory(this, e_ProgressType.Analyzer_Synch_Clients_Queue);
                operationForProgress.SerialNumber = serialNumber;
                operationForProgress.FindOneBy = e_ProgressFindOneBy.ByCustomerID;
                operationForProgress.CustomerID = itemLight.ClienteId;
                uint totCli = (uint)clientiLight.Count;
                operationForProgress.OperationMessage = itemLight.Nome;
                var t1_fullInfo = await _IJ1CommService.ConnClientAnaSrv.DownloadClienteCompleteAsync(new Cliente { ClienteId = itemLight.ClienteId }, tokenWrapper);
                // The complete download is converted into a TabCustomer, and its interventions
                // into a list that AnapostProcessIntervDateTime then adjusts together with the
                // customer.
                var tabCust = new TabCustomer(e_DataSource.FromAnalyzer, processRichClienteFromJAnalyzer(t1_fullInfo.Cliente), serialNumber);
                var tabInesito = new List<TabIntervento>(processRichClienteInterventiFromJAnalyzer(tabCust, t1_fullInfo.Cliente?.Interventi));
                AnapostProcessIntervDateTime(tabCust, tabInesito);
                // With no interventions, the last-operation dates are left untouched.
                if (tabInesito.Count > 0)
                {
                    // The customer's date is the latest visit among all its interventions. A site
                    // with interventions takes its own latest visit, and a site without any takes
                    // the customer's date.
                    tabCust.ExtendedData.DateLastOpOrGetPriority = tabInesito.Max(j => j.DateTimeVisita);
                    foreach (var itemSite in tabCust.Sites)
                    {
                        itemSite.ExtendedData.DateLastOpOrGetPriority = (itemSite.Interventi.Count == 0)
                            ? tabCust.ExtendedData.DateLastOpOrGetPriority
                            : itemSite.Interventi.Max(j => j.DateTimeVisita);
                    }
                }
                tabClientsToAdd.Add(tabCust);
                Messenger.Publish(operationForProgress);
            }
            return tabClientsToAdd;
        }

        /// <summary>
        /// The published percent is the done share of progressTot plus one step, clamped to 0..100,
        /// all in integer division. For example, oneStepValue 100, progressCount 3 and progressTot
        /// 10 give 30 + 10 = 40; with oneStepValue 5 the step 5/10 is 0, is raised to 1, and gives
        /// 31. A total of 0 or less publishes nothing.
        /// </summary>
        private void updatePercent(int oneStepValue, int progressCount, int progressTot, string opThis)
        {
            if (progressTot <= 0) return;
            var progPerc = 100 * progressCount / progressTot;
            var stepNow = oneStepValue / progressTot;
            if (stepNow == 0) stepNow = 1;
            int percToSet = progPerc + stepNow;
            if (percToSet < 0) percToSet = 0;
            if (percToSet > 100) percToSet = 100;
            var operationForProgress = new MessageProgressMemory(this, e_ProgressType.Analyzer_Working, percToSet, opThis, opThis);
            Messenger.Publish(operationForProgress);
        }

        /// <summary>
        /// The key passed as bogus selects the analysis to download. Its data goes through the snap
        /// conversions with the 1-based sample notes, and the returned customer is the one held by
        /// the new intervention.
        /// </summary>
        public override async Task<(TabCustomer, TabIntervento)> AnalysisDownloadSingleRecord(ushort bogus, Dictionary<uint, string> sampleNotes1Based, TabCustomer j1CustomerToAttach, TabSito j1SiteToAttach, CancellationToken cancelToken)
        {
            var tkwrap = new CancellationTokenWrapper(cancelToken);
            var respAna = await _IJ1CommService.ConnAnalyzerSrv.DownloadAnalysisAsync(new AnalysisDownloadCriterias { KeyData = bogus }, tkwrap);
            var analysisData = respAna.Data;
            var analSample = SampleGetFromSnap(analysisData);
            var snap = SampleSnapGetFromSample(analSample, sampleNotes1Based);
            var tabJ1Interv = new TabIntervento(j1CustomerToAttach, j1SiteToAttach, snap, e_DataSource.FromAnalyzer, this.SerialNumber, CloudInfo.Shared.SelfUserEmail);
            return (tabJ1Interv.Cliente, tabJ1Interv);
        }

        protected void progressDownloadAll(byte[] rawData, Request callerRequest)
        {
            // Any exception while reading the frame is caught and dropped, so the callback never
            // throws into the transfer that calls it; that frame just publishes no progress.
            try
            {
                if (rawData != null)
                {
                    var curLen = rawData.Length;
                    if (curLen > 0)
                    {
                        var remFrames = CommandExtensions.GetRemainingFrames(rawData, e_DeviceFamily.MT, base.h.Layer);
                        var rFram = (int)remFrames;
                        // awj is set only while null, so the first frame fixes the total at
                        // remaining + 1. For example, 9 remaining gives a total of 10 and 10%, and
                        // the frame with 0 remaining gives 100%.
                        if (awj == null)
                        {
                            awj = rFram + 1;
                        }
                        var totPack = awj ?? 1;
                        int per = -1;
                        if (totPack > 0)
                        {
                            per = (100 * (totPack - rFram)) / totPack;
                        }
                        AS_D($"Received_{rFram}/{totPack} : {per}%", "SCARICO");
                        if (per >= 0)
                        {
                            var operationForProgress = new MessageProgressMemory(this, e_ProgressType.Analyzer_Download_Working, per);
                            Messenger.Publish(operationForProgress);
                        }
                    }
                }
            }
            catch { }
        }

        protected void progressUpload(byte[] rawData, Request request)
        {
            try
            {
                if (rawData != null)
                {
                    var curLen = rawData.Length;
                    if (curLen > 0)
                    {
                        var remFrames = CommandExtensions.GetRemainingFrames(rawData, e_DeviceFamily.MT, base.h.Layer);
                        var rFram = (int)remFrames;
                        // Upload progress uses awm the way downloads use awj: the total is fixed
                        // on the first frame, then each frame reports 100 * (total - remaining) /
                        // total.
                        if (awm == null)
                        {
                            awm = rFram + 1;
                        }
                        var totPack = awm ?? 1;
                        int per = -1;
                        if (totPack > 0)
                        {
                            per = (100 * (totPack - rFram)) / totPack;
                        }
                        // goodPerc is 100 * awl / awk, or -1 when awk is not positive; it only
                        // appears in the log line.
                        int goodPerc = awk > 0 ? 100 * awl / awk : -1;
                        AS_E($"Received_{rFram}/{totPack} : {per}% --//-- {goodPerc}%");
                        if (per >= 0)
                        {
                            var operationForProgress = new MessageProgressMemory(this, e_ProgressType.Analyzer_Upload_Working, per);
                            Messenger.Publish(operationForProgress);
                        }
                    }
                }
            }
            catch { }
        }
    }
}
