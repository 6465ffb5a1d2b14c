/*
 * Pulls the analyses stored on the J1 and files them in the local archive under one new
 * intervention, and separately repackages a snapshot as a read request for the session.
 * AnaJDownloadAnalisi builds the intervention from the current operator, fuel, data-logger mode,
 * altitude and humidity. It attaches that intervention either to a freshly made customer and site
 * or to the ones passed in. It then saves customer, site, intervention and each sample in that
 * order, because each child takes the database id its parent gets on save. DecodeDataOutput takes
 * a snapshot and hands it to SessionSrv.r with a success or failure code.
 */
using static AASW08_Lib.Core.LibSessionManager;
using AASW08_Lib.Core.Communication;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using EVVARIO.Models;
using EVVARIO.Models.J1;
using mitevex.j1grpc;
using AASW08_Lib.Core.Data.Analyzer;

namespace EVVARIO.Services
{
    public abstract partial class JAnalyzerService : AnalyzerService
    {
        /// <summary>
        /// Downloads the Analyses contained in the J1 and saves them with their customer, site and intervention
        /// </summary>
        /// <param name="ct"></param>
        /// <param name="customerCurrent"></param>
        /// <param name="siteCurrent"></param>
        /// <param name="sensorsSnapped"></param>
        /// <returns></returns>
        public async Task<(TabCustomer, TabIntervento)> AnaJDownloadAnalisi(CancellationToken ct, TabCustomer customerCurrent, TabSito siteCurrent, Dictionary<uint, string> sensorsSnapped)
        {
            AS_I("Begin AnaJDownloadAnalisi", src);
            Analyses analyses = await AnaJ1DownloadAnalisi(0, null, ct);
            AS_I($"Analyses count: {analyses?.Analyses_?.Count}", src);
            // A null download ends here with an empty pair, so nothing is written to the archive.
            if (analyses == null)
            {
                AS_E("AnaJDownloadAnalisi return null !!!", null, src);
                return (null, null);
            }
            // The id of the first analysis only labels the names of a new customer and site. It is
            // null when the list is empty, and the concatenation then leaves the name ending in "
            // - ".
            Nullable<uint> InterventoId = analyses.Analyses_?.FirstOrDefault()?.AnalysisId;
            Intervento intervento = new Intervento
            {
                InterventoId = 0, //Always zero it's necessary
                SitoId = 0, //It's filled by calling library
                Dataora = MITEVEX.Utility.Core.Utility.DateTimeToJ1(DateTime.Now),
                Nomeoperatore = OperatorCurrentName,
                CombustibileId = FuelCurrent.Number,
                CombustibileStruct = ByteString.CopyFrom(FuelCurrent.ToRawByte()),
                Modalita = (int)JDataLoggerMode,
                Altitude = (double)Altitude,
                Rhair = (int)RhAir
            };
            // The archive row built here, not the gRPC object, is the one later given the site id
            // and the samples.
            TabIntervento tabIntervento = intervento.ToTabIntervento(AltitudeMU);

            TabCustomer customer;
            TabSito sito;
            // If either value is missing, a whole new customer and site are made, named by the
            // translated new-customer and new-site texts plus the analysis id. Otherwise the given
            // site gets the intervention and the given customer is refreshed with the paired
            // device and current settings.
            if (customerCurrent == null || siteCurrent == null)
            {
                Cliente cl = new Cliente
                {
                    Ragionesociale = LanguageManager.Instance[(int)TId.NewCustomer] + " - " + InterventoId
                };
                customer = cl.ToTabCustomer(DateTime.Now, SessionSrv.PairedDevice?.Model, SessionSrv.PairedDevice?.Serial, Sensors, FuelsAll, AltitudeMU, J1MeasuresListSelected);
                sito = new Sito
                {
                    Nomegeneratore = LanguageManager.Instance[(int)TId.NewSito] + " - " + InterventoId
                }.ToTabSito();
                sito.Interventi.Add(tabIntervento);
                customer.Sites.Add(sito);
            }
            else
            {
                customer = customerCurrent;
                customer.ToJ1Populate(SessionSrv.PairedDevice?.Model, SessionSrv.PairedDevice?.Serial, Sensors, FuelsAll, AltitudeMU, J1MeasuresListSelected);
                sito = siteCurrent;
                sito.Interventi.Add(tabIntervento);
            }

            await MemoriesService.SaveCustomer(customer);
            // Id.Value throws if the save left Id null, so each parent is saved before its child
            // reads that id.
            sito.Customer = customer.Id.Value;
            await MemoriesService.SaveSito(sito);
            tabIntervento.Site = sito.Id.Value;
            await MemoriesService.SaveIntervento(tabIntervento);
            foreach (Analysis item in analyses.Analyses_)
            {
                TabSample t = item.ToTabSample();
                // Samples hang off the intervention rather than a memory, so MemoryId is cleared
                // and InterventoId is taken from the saved intervention.
                t.MemoryId = null;
                t.InterventoId = tabIntervento.Id;

                // Sensor assignment
                string note = null;
                // A sample whose Number is a key of sensorsSnapped takes that text as its notes. A
                // null dictionary or a missing key leaves Notes as it was.
                if (sensorsSnapped?.TryGetValue(t.Number, out note) ?? false)
                {
                    t.Notes = note;
                }

                //Sample
                tabIntervento.Samples.Add(t);
                await MemoriesService.SaveSample(t);
            }
            return (customer, tabIntervento);
        }

        public async void DecodeDataOutput(CancellationToken ct)
        {
            DataOutput dataOutput = await AnaSnap(ct);
            // The snapshot travels in the UserState of a Read request with an empty payload, and a
            // null snapshot is reported as KO.
            ExitCode exitCode = dataOutput != null ? ExitCode.SuccessOK : ExitCode.KO;
            Request reqMain = Request.New(new byte[0], "", CommunicationEnums.e_AnalyzerSessionPath.Read);
            reqMain.UserState = dataOutput;
            SessionSrv.r(exitCode, null, reqMain);
        }
    }
}
