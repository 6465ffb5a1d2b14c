/*
 * Uploads customer memories to the J1 in a logged form that also tracks progress through Count and
 * CountMax. It walks each customer, then its sites, their interventions and their samples in
 * order. Each level is updated when its StillExists record carries an id and created otherwise,
 * and the record the J1 returns replaces StillExists, so children are built with their parent's
 * current J1 id. Unless reset is set, the ids of newly created records are copied into the
 * memories and saved through MemoriesService. The result reports whether every sample had raw
 * data, the analysis id chosen for the caller and the last customer created.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EVVARIO.Models;
using EVVARIO.Models.J1;
using static MITEVEX.Utility.Core.Utility;
using mitevex.j1grpc;

namespace EVVARIO.Services
{
    public abstract partial class JAnalyzerService : AnalyzerService
    {
        public override async Task<UploadReturn> MemoriesUpload(IEnumerable<TabCustomer> customers, uint? idCustomerIn, bool reset, uint? idAnalysis, bool noTryCatch, uint? locationId)
        {
            AS_I(string.Format("Starting MemoriesUpload: Customers={0}; IdCustomerIn={1}; Reset={2}", customers?.Count(), idCustomerIn, reset)
                + string.Format("; AnalysisId={0}; NoTryCatch={1}", idAnalysis, noTryCatch), Constants.MVVM.File);

            // idx only numbers the customers in the log lines.
            int idx = 1;
            // Incremented only for samples skipped because they lack raw data; the result reports
            // success only while it stays 0.
            int uploaded = 0;

            uint? analysisId = null;

            // Holds the J1 id of the most recently created customer; customers that are only
            // updated do not set it.
            uint? forceCreatedCustomerId = null;

            // Count starts at -1 and is incremented once per customer, site, intervention and
            // sample visited, so the first customer brings it to 0. CountMax is the sum of every
            // customer's J1ElementsCount.
            Count = -1;
            CountMax = 0;
            foreach (TabCustomer x in customers)
                CountMax += x.J1ElementsCount;

            foreach (var customer in customers)
            {
                AS_I(string.Format("{0}/{1} {3} [{2}]", idx++, customers.Count(), customer.Id, customer.Name), Constants.MVVM.File);
                CountCustomer = null;

                Count++;

                // A StillExists id greater than 0 means the customer is already on the J1 and is
                // updated.
                if (customer.StillExists?.ClienteId > 0)
                {
                    // If that id disagrees with the stored J1 id, the whole customer, sites
                    // included, is skipped and is not counted in uploaded.
                    if (customer.StillExists.ClienteId != customer.J1IdCliente)
                    {
                        AS_E(string.Format("* Still Exists: MISMATCH s:{0} d:{1}", customer.StillExists.ClienteId, customer.J1IdCliente), null, Constants.MVVM.File);
                        continue;
                    }

                    // The J1 record is rebuilt from the memory before the update, so the local
                    // data overwrites what the device holds.
                    customer.StillExists = customer.ToCliente();
                    customer.StillExists = await AnaJ1ClienteUpdate(customer.StillExists, locationId);
                    AS_I(string.Format("** Still Exists: UPDATED s:{0} d:{1}", customer.StillExists.ClienteId, customer.StillExists.Ragionesociale), Constants.MVVM.File);
                }
                else
                {
                    // A new customer is first filled with the paired device's model and serial and
                    // with the current sensors, fuels, altitude unit and measure list before it is
                    // converted.
                    customer.ToJ1Populate(
                          SessionSrv.PairedDevice?.Model
                        , SessionSrv.PairedDevice?.Serial
                        , Sensors, FuelsAll, AltitudeMU, J1MeasuresListSelected
                    );

                    // With reset, the stored id is cleared before conversion so a fresh customer
                    // is created. The new J1 id is then never written back, leaving the memory
                    // unlinked.
                    if (reset)
                        customer.J1IdCliente = 0;

                    customer.StillExists = customer.ToCliente();
                    customer.StillExists = await AnaJ1ClienteCreate(customer.StillExists, locationId);
                    AS_I(string.Format("** Still Exists: CREATED i:{0} d:{1}", customer.StillExists.ClienteId, customer.StillExists.Ragionesociale), Constants.MVVM.File);
                    forceCreatedCustomerId = customer.StillExists.ClienteId;

                    // Without reset, the new id is saved before the sites are processed, so the
                    // customer stays linked even if later steps stop.
                    if (!reset)
                    {
                        customer.J1IdCliente = customer.StillExists.ClienteId;
                        await MemoriesService.SaveCustomer(customer);

                        AS_D(string.Format("Memories UPDATED: i:{0} CC:{1}", customer.Id, customer.J1IdCliente), Constants.MVVM.File);
                    }
                }

                foreach (var site in customer.Sites)
                {
                    CountCustomer = null;

                    Count++;

                    // Sites follow the customer rule: an existing id is updated, a mismatch skips
                    // the site with its interventions, and otherwise a new site is created under
                    // customer.StillExists.ClienteId.
                    if (site.StillExists?.SitoId > 0)
                    {
                        if (site.StillExists.SitoId != site.J1IdSito)
                        {
                            AS_E(string.Format("* Still Exists: MISMATCH s:{0} d:{1}", site.StillExists.SitoId, site.J1IdSito), null, Constants.MVVM.File);
                            continue;
                        }

                        site.StillExists = site.ToSito(customer.StillExists.ClienteId);
                        site.StillExists = await AnaJ1SitoUpdate(site.StillExists, locationId);
                        AS_I(string.Format("** Still Exists: UPDATED cl:{0} si:{1} n:{2}", customer.StillExists.ClienteId, site.StillExists.SitoId, site.StillExists.Nomegeneratore), Constants.MVVM.File);
                    }
                    else
                    {
                        if (reset)
                            site.J1IdSito = 0;

                        site.StillExists = site.ToSito(customer.StillExists.ClienteId);
                        site.StillExists = await AnaJ1SitoCreate(site.StillExists, locationId);
                        AS_I(string.Format("** Still Exists: CREATED cl:{0} si:{1} n:{2}", customer.StillExists.ClienteId, site.StillExists.SitoId, site.StillExists.Nomegeneratore), Constants.MVVM.File);

                        if (!reset)
                        {
                            site.J1IdSito = site.StillExists.SitoId;
                            await MemoriesService.SaveSito(site);

                            AS_I(string.Format("** Memories UPDATED: i:{0} CS:{1}", site.Id, site.J1IdSito), Constants.MVVM.File);
                        }
                    }

                    // Interventions and analyses are written only when noTryCatch is false;
                    // otherwise just customers and sites are sent.
                    if (noTryCatch == false)
                    {
                        foreach (var work in site.Interventi)
                        {
                            // With idAnalysis set, only the intervention whose local Id equals it
                            // is processed; the others are skipped without advancing Count.
                            if (idAnalysis != null && (work.Id != idAnalysis))
                                continue;

                            // Stays null for new interventions, so every sample of a new
                            // intervention is created rather than matched.
                            Analyses interventi = null;

                            CountCustomer = null;

                            Count++;

                            if (work.StillExists?.InterventoId > 0)
                            {
                                if (work.StillExists.InterventoId != work.J1IdIntervento)
                                {
                                    AS_E(string.Format("* Still Exists: MISMATCH s:{0} d:{1}", work.StillExists.InterventoId, work.J1IdIntervento), null, Constants.MVVM.File);
                                    continue;
                                }

                                AS_D(string.Format("* Still Exists: CHECK cl:{0} in:{1}", customer.StillExists.ClienteId, work.StillExists.InterventoId), Constants.MVVM.File);

                                // The intervention's existing analyses are downloaded before it is
                                // updated, so samples already on the J1 can be matched by
                                // J1IdAnalysis below.
                                interventi = await AnaJ1DownloadAnalisi(work.StillExists.InterventoId, null, locationId);

                                AS_D(string.Format("** Downloaded n. {0} analysis cl:{1} in:{2}", interventi?.Analyses_?.Count, customer.StillExists.ClienteId, work.StillExists.InterventoId), Constants.MVVM.File);

                                work.StillExists = work.ToIntervento(site.StillExists.SitoId);
                                work.StillExists = await AnaJ1InterventoUpdate(work.StillExists, locationId);
                                AS_D(string.Format("** Still Exists: UPDATED cl:{0} in:{1} cb:{2}", customer.StillExists.ClienteId, work.StillExists.InterventoId, work.StillExists.CombustibileId), Constants.MVVM.File);
                            }
                            else
                            {
                                if (reset)
                                    work.J1IdIntervento = 0;

                                work.StillExists = work.ToIntervento(site.StillExists.SitoId);
                                AS_D(string.Format("** Still Exists: CREATING i:{0} Cin:{1} in:{2}", work.Id, work.J1IdIntervento, work.StillExists.InterventoId), Constants.MVVM.File);

                                work.StillExists = await AnaJ1InterventoCreate(work.StillExists, locationId);
                                AS_I(string.Format("** Still Exists: CREATED cl:{0} in:{1} cb:{2}", customer.StillExists.ClienteId, work.StillExists.InterventoId, work.StillExists.CombustibileId), Constants.MVVM.File);

                                if (!reset)
                                {
                                    work.J1IdIntervento = work.StillExists.InterventoId;
                                    await MemoriesService.SaveIntervento(work);

                                    AS_D(string.Format("** Memories UPDATED: Ci:{0} Cin:{1}", work.Id, work.J1IdIntervento), Constants.MVVM.File);
                                }
                            }

                            foreach (var sample in work.Samples)
                            {
                                AS_I(string.Format("Updating Analysis: Ty:{0} Number:{1} Co: {2}", sample.Type, sample.Number, sample.J1IdAnalysis), Constants.MVVM.File);

                                CountCustomer = null;

                                Count++;

                                // A sample whose J1IdAnalysis is found on the J1 only has its
                                // notes copied into that analysis, which is then updated; nothing
                                // new is created.
                                Analysis a = interventi?.Analyses_.FirstOrDefault(x => x.AnalysisId == sample.J1IdAnalysis);
                                if (a != null)
                                {
                                    AS_W(string.Format("* Analysis existing: Ty:{0} Nu:{1} Co:{2} In:{3}", sample.Type, sample.Number, a.AnalysisId, a.InterventoId), Constants.MVVM.File);

                                    a.Usernotes = sample.Notes;
                                    a = await AnaJ1AnalysisUpdate(a, locationId);

                                    AS_D(string.Format("** Analysis Updated: cl:{0}", customer.StillExists.ClienteId)
                                        + string.Format(" in:{0}", work.StillExists.InterventoId)
                                        + string.Format(" cb:{0}", work.StillExists.CombustibileId)
                                        + string.Format("; co:{0}; ty:{1}", a?.AnalysisId, sample.Id), Constants.MVVM.File);

                                    continue;
                                }

                                // A sample with no raw data cannot become an analysis, so it is
                                // logged and counted in uploaded, which makes the result
                                // unsuccessful.
                                if ((sample.RawData?.Length ?? 0) == 0)
                                {
                                    uploaded++;

                                    AS_E(string.Format("! Not Uploaded: cl:{0} Co:{1} RawData==NULL: ", customer.Id, sample.Id), null, Constants.MVVM.File);
                                    continue;
                                }

                                AS_D(string.Format("* Analysis Creating: Ty:{0} Nu:{1} in:{2}", sample.Type, sample.Number, work.StillExists.InterventoId), Constants.MVVM.File);

                                // The sample takes the intervention's current J1 id before
                                // conversion, so the new analysis is attached to that
                                // intervention.
                                sample.J1IdIntervento = work.StillExists.InterventoId;

                                Analysis sl = sample.ToSample();
                                AS_I(string.Format("** Analysis Creating: Ty:{0} Nu:{1} j1AnIn:{2} j1InId:{3}", sample.Type, sample.Number, sl.AnalysisId, sl.InterventoId), Constants.MVVM.File);

                                a = await AnaJ1AnalysisCreate(sl, locationId);

                                // Without reset, the new analysis id is saved into the memory, so
                                // a later upload finds it and updates it instead of creating it
                                // again.
                                if (!reset)
                                {
                                    sample.J1IdAnalysis = a.AnalysisId;
                                    await MemoriesService.SaveSample(sample);

                                    AS_D(string.Format("** Memories UPDATED: ty:{0} co:{1} cin:{2}", sample.Id, sample.J1IdAnalysis, sample.J1IdIntervento), Constants.MVVM.File);
                                }

                                AS_D(string.Format("* Analysis created: cl:{0} cb:{1}", customer.StillExists.ClienteId, work.StillExists.InterventoId)
                                    + string.Format("; co:{0}; ct: {1} ts:{2}", a.AnalysisId, a.Tipo, MITEVEX.Utility.Core.Utility.DateTimeFromJ1(a.Dataora)), Constants.MVVM.File);

                                // analysisId picks one created analysis for the caller. With no
                                // idCustomerIn, every combustion sample, or any sample of a
                                // customer holding exactly one sample, replaces it, so the last
                                // such sample wins. With idCustomerIn 2, the sample numbered 2 is
                                // taken. Otherwise the first analysis created is kept.
                                if (idCustomerIn == null && (sample.Type == AnalysisType.Combustion || customer.Samples.Count == 1))
                                {
                                    AS_I(string.Format("* Analysis Created: SAME TOWER IN A PRIVATE + Return Id:{0} In:{1}", a.AnalysisId, a.InterventoId), Constants.MVVM.File);
                                    analysisId = a.AnalysisId;
                                }
                                else if (idCustomerIn != null && sample.Number == idCustomerIn)
                                {
                                    AS_I(string.Format("* Analysis Created: SMALLEST TOWER IN C Return Id:{0} C#:{1} In:{2}", a.AnalysisId, idCustomerIn, a.InterventoId), Constants.MVVM.File);
                                    analysisId = a.AnalysisId;
                                }
                                else if (!analysisId.HasValue)
                                {
                                    AS_W(string.Format("* Analysis Created: Return First Analysis Id:{0} In:{1}", a.AnalysisId, a.InterventoId), Constants.MVVM.File);
                                    analysisId = a.AnalysisId;
                                }
                            }
                        }
                    }
                    else
                    {
                        AS_D("*** DEBUG SKIP CREATION INTERVENTIONS AND ANALYSES ***", Constants.MVVM.File);
                    }
                }
            }

            // The Failed Uploads figure is the count of samples skipped for missing raw data.
            AS_I(string.Format("Completed MemoriesUpload: Failed Uploads={0}; Customers={1}", uploaded, customers?.Count()), Constants.MVVM.File);

            // forceCreatedCustomerId is null when every customer already existed on the J1.
            return new UploadReturn(uploaded == 0, analysisId, forceCreatedCustomerId);
        }
    }
}
