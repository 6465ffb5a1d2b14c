/*
 * Persists analyzer customers (memories) and the data nested under them through the injected
 * repository. Customers of family J1 hold sites, each site holds interventi, and each intervento
 * holds samples; customers of other families hold their samples directly. Save methods cascade
 * downward, storing each parent before its children so the parent's Id can be written into them as
 * the link. Delete methods first remove the item from its parent's in-memory list and touch the
 * repository only when that removal succeeds. Creating from an analyzer record or from QR text
 * builds a customer, saves it, then attaches and saves its first samples.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using EVVARIO.Models;
using EVVARIO.Repositories;
using EVVARIO.ViewModels;
using MITEVEX.Utility.Core;
using AASW08_Lib.Core.Data;
using static EVVARIO.Functions.Prefs;
using Microsoft.AppCenter.Analytics;
using AASW08_Lib.Core.Data.Analyzer;

namespace EVVARIO.Services
{
    /// <summary>
    /// The persistence contract that callers use instead of MemoriesService, so the repository and
    /// preference service stay hidden behind it.
    /// </summary>
    public interface IMemoriesService
    {
        /// <summary>
        /// Add a new record for the analyzer manage in the form to the database
        ///  with all the information: customer, analyzer, interventions samples, etc.
        /// </summary>
        /// <param name="family">Family of the analyzer</param>
        /// <returns>The new customer</returns>
        Task<TabCustomer> AddNewRecord(e_AnalyzerType family, 
                                       String analyzerModel,
                                       String analyzerSerialNum,
                                       String site,
                                       String name,
                                       String surname,
                                       String address,
                                       String phone,
                                       String email,
                                       String burner,
                                       String burnerAddress,
                                       String burnerPhone,
                                       String notes,
                                       String operatorName,
                                       String operatorAddress,
                                       String operatorPhone,
                                       String operatorEmail,
                                       Byte[] analysisPhoto,
                                       Record record,
                                       AnalyzerData aData,
                                       Dictionary<uint, string> notes1based,
                                       List<SensorLib> sensors);
        /// <summary>
        /// Add a new customer based on a new QR code
        /// </summary>
        /// <param name="qrRaw">Raw readed qr code</param>
        /// <returns>The new customer</returns>
        Task<TabCustomer> AddNewMemoryQR(string qrRaw,
                                         string site = "",
                                         string name = "",
                                         string surname = "",
                                         string address = "",
                                         string phone = "",
                                         string email = "",
                                         string burner = "",
                                         string burnerAddress = "",
                                         string burnerPhone = "",
                                         string notes = "",
                                         string operatorName = "",
                                         string operatorAddress = "",
                                         string operatorPhone = "",
                                         string operatorEmail = "");

        /// <summary>
        /// Delete a customer
        /// </summary>
        /// <param name="customer">Customer to delete</param>
        Task DeleteCustomer(TabCustomer customer);

        /// <summary>
        /// Get all customers
        /// </summary>
        Task<List<TabCustomer>> GetAllMemories();

        /// <summary>
        /// Get a customer and its samples
        /// </summary>
        /// <param name="memoryId">If of the memory</param>
        /// <returns>The customer with its samples</returns>
        Task<TabCustomer> GetMemoryAndSamples(uint memoryId);

        /// <summary>
        /// Save a customer
        /// </summary>
        /// <param name="customer">Customer to save</param>
        Task SaveCustomer(TabCustomer customer);

        /// <summary>
        /// Save a customer with its list of sites
        /// </summary>
        /// <param name="customer">The customer to save</param>
        /// <param name="siti">The list of sites of this customer</param>
        Task SaveCustomer(TabCustomer customer, List<TabSito> siti);

        /// <summary>
        /// Save a sample 
        /// </summary>
        /// <param name="sample">Sample to save</param>
        Task SaveSample(TabSample sample);

        /// <summary>
        /// Save a sito
        /// </summary>
        /// <param name="sito">Sito to save</param>
        Task SaveSito(TabSito sito);

        /// <summary>
        /// Save a sito with its list of interventi
        /// </summary>
        /// <param name="sito">The sito to save</param>
        /// <param name="interventi">The interventi of the site</param>
        Task SaveSito(TabSito sito, List<TabIntervento> interventi);

        /// <summary>
        /// Save an intervento
        /// </summary>
        /// <param name="inter">Intervento to save</param>
        Task SaveIntervento(TabIntervento inter);

        /// <summary>
        /// Save an intervento with its samples
        /// </summary>
        /// <param name="inter">Intervento to save</param>
        /// <param name="samples">Samples of the intervento</param>
        Task SaveIntervento(TabIntervento inter, List<TabSample> samples);

        /// <summary>
        /// Delete a sito
        /// </summary>
        /// <param name="customer">The customer of the site</param>
        /// <param name="sito">The sito to delete</param>
        Task DeleteSito(TabCustomer customer, TabSito sito);

        /// <summary>
        /// Delete an intervento
        /// </summary>
        /// <param name="sito">The site of the intervento</param>
        /// <param name="inter">The intervento</param>
        Task DeleteIntervento(TabSito sito, TabIntervento inter);

        /// <summary>
        /// Delete a sample
        /// </summary>
        /// <param name="inter">The intervento of the sample</param>
        /// <param name="sample">The sample</param>
        Task DeleteSampleAndAverage(TabIntervento inter, TabSample sample);

        /// <summary>
        /// Delete a sample from a family chemist
        /// </summary>
        /// <param name="customer">The customer of the sample</param>
        /// <param name="sample">The sample</param>
        Task DeleteSampleAndAverageChemist(TabCustomer customer, TabSample sample);
    }

    /// <summary>
    /// Holds no state of its own besides the two injected services, so every read and write goes
    /// through repo and the in-memory lists of the objects passed in.
    /// </summary>
    public class MemoriesService : IMemoriesService
    {
        /// <summary>
        /// Both dependencies are stored as given; prefs is read only when a customer is saved.
        /// </summary>
        public MemoriesService(IMemoriesRepository repo, IPrefService prefs)
        {
            this.repo = repo;
            this.prefs = prefs;
        }

        /// <summary>
        /// Backing store for customers, sites, interventi and samples; each save and delete below
        /// ends in one of its calls.
        /// </summary>
        private readonly IMemoriesRepository repo;
        /// <summary>
        /// Source of the APP_SURNAME_FIRST preference applied on each customer save.
        /// </summary>
        private readonly IPrefService prefs;

        /// <summary>
        /// Builds the customer from the analyzer data, saves it, then walks the slot samples of
        /// record and turns each into a stored TabSample attached to the returned customer.
        /// </summary>
        async public Task<TabCustomer> AddNewRecord(e_AnalyzerType family,
                                                    String analyzerModel,
                                                    String analyzerSerialNum,
                                                    String site,
                                                    String name,
                                                    String surname,
                                                    String address,
                                                    String phone,
                                                    String email,
                                                    String burner,
                                                    String burnerAddress,
                                                    String burnerPhone,
                                                    String notes,
                                                    String operatorName,
                                                    String operatorAddress,
                                                    String operatorPhone,
                                                    String operatorEmail,
                                                    Byte[] analysisPhoto,
                                                    Record record,
                                                    AnalyzerData aData,
                                                    Dictionary<uint, string> notes1based,
                                                    List<SensorLib> sensors)
        {
            TabCustomer cust = new TabCustomer(family, analyzerModel, analyzerSerialNum, 
                site, name, surname, address, phone, email,
                burner, burnerAddress, burnerPhone, notes, 
                operatorName, operatorAddress, operatorPhone, operatorEmail,
                analysisPhoto, record, aData, sensors);

            // The customer is stored before any sample below is created against it.
            await this.SaveCustomer(cust);

            Logger.I(string.Format("create new customer and slot id:{0} customer->Name:{1} surname:{2}",
                cust.Id, name, surname), "Analisi Acqua");
            // The Record is read through its MemorySlotLib view to reach the slot's sample list.
            MemorySlotLib memSlt = record;

            // record must be non-null: with a null record the ?. yields a null collection and the
            // foreach throws on it.
            foreach (MemorySlotSampleLib s in memSlt?.Samples)
            {
                // Notes are matched to samples by sample Number; a null dictionary or a missing
                // key leaves the note null. For example, notes {1:"a"} with samples numbered 1 and
                // 2 gives sample 1 the note "a" and sample 2 none.
                string SampleNotesLocal = null;
                if (notes1based?.ContainsKey(s.Number) ?? false)
                    SampleNotesLocal = notes1based[s.Number];

                // The calculation bytes and version are filled only when the slot sample is a
                // Sample that has a Calculation; otherwise both are passed as null.
                TabSample newSample = new TabSample(cust, s,
                                                    s.Number, s.Datetime,
                                                    s.ToRawByte(), s.Version,
                                                    (s as Sample)?.Calculation?.ToRawByte(), 
                                                    (s as Sample)?.Calculation?.Version, SampleNotesLocal);
                // Adding to the list lets the returned customer carry its samples without
                // reloading them.
                cust.Samples.Add(newSample);

                // Samples are stored one at a time, each after the customer, through SaveSample so
                // each save is logged.
                await this.SaveSample(newSample);
            }

            return cust;
        }

        /// <summary>
        /// It creates a new <see cref="TabCustomer"/> whose first sample holds <paramref name="qrRaw"/> and saves it in db.
        /// </summary>
        /// <param name="qrRaw">The raw text of the qr code, stored as the first sample.</param>
        async public Task<TabCustomer> AddNewMemoryQR(string qrRaw,
                                                      string site = "",
                                                      string name = "",
                                                      string surname = "",
                                                      string address = "",
                                                      string phone = "",
                                                      string email = "",
                                                      string burner = "",
                                                      string burnerAddress = "",
                                                      string burnerPhone = "",
                                                      string notes = "",
                                                      string operatorName = "",
                                                      string operatorAddress = "",
                                                      string operatorPhone = "",
                                                      string operatorEmail = "")
        {
            // This constructor receives no analyzer data; all contact fields default to empty
            // strings.
            var Customer = new TabCustomer(site, name, surname, address, phone, email,
                                           burner, burnerAddress, burnerPhone, notes,
                                           operatorName, operatorAddress, operatorPhone, operatorEmail);

            // SaveCustomer also applies the surname-first preference and saves any samples already
            // in the list.
            await this.SaveCustomer(Customer);

            // The QR sample is created only after the customer has been saved, and uses the
            // customer's own Date as its time.
            TabSample qrSample = new TabSample(Customer, 1, Customer.Date, qrRaw, 1, null);
            Customer.Samples.Add(qrSample);
            // Saved straight through repo rather than SaveSample, so no "save sample" log line is
            // written for it.
            await repo.Save(qrSample);

            Logger.I("create new customer and login slot(from QR) id:" + 
                Customer.Id.ToString(), "Analisi Acqua");
            return Customer;
        }

        /// <summary>
        /// Removes the customer together with everything stored under it, children before parent in
        /// each branch.
        /// </summary>
        async public Task DeleteCustomer(TabCustomer customer)
        {
            // Delete intervento if exists
            if (customer.Family == e_AnalyzerType.J1)
            {
                // The site tree is reloaded from the repository here, replacing whatever Sites
                // list the caller had, so the deletion covers what is stored rather than what is
                // in memory.
                customer.Sites = await repo.GetSitesFor(customer);

                foreach (var sito in customer.Sites)
                {
                    sito.Interventi = await repo.GetInterventiFor(sito);
                    foreach (var inter in sito.Interventi)
                    {
                        // Deletion runs bottom-up: every sample of an intervento, then the
                        // intervento, then after all interventi the sito.
                        inter.Samples = await repo.GetSamplesByIntervento(inter.Id);
                        foreach (var s in inter.Samples)
                            await repo.Delete(s);

                        await repo.Delete(inter);
                    }

                    await repo.Delete(sito);
                }
            } else
            {
                // Samples of non-J1 customers are removed by customer Id in one repository call.
                repo.DeleteSamplesForChemist(customer.Id);
            }

            // The customer row itself is deleted last, after its children in either branch.
            await repo.Delete(customer);
        }

        /// <summary>
        /// Loads one customer and fills its children in the same shape DeleteCustomer walks: the
        /// full site, intervento and sample tree for J1, or the flat sample list by slot Id for
        /// other families.
        /// </summary>
        async public Task<TabCustomer> GetMemoryAndSamples(uint memoryId)
        {
            var mem = await repo.GetMemory(memoryId);

            if (mem.Family == e_AnalyzerType.J1)
            {
                mem.Sites = await repo.GetSitesFor(mem);
                foreach (var sito in mem.Sites)
                {
                    sito.Interventi = await repo.GetInterventiFor(sito);
                    foreach (var inter in sito.Interventi)
                    {
                        // One repository query runs per intervento, so the number of calls grows
                        // with the size of the tree.
                        inter.Samples = await repo.GetSamplesByIntervento(inter.Id);
                    }
                }
            } else
            {
                // Other families keep samples on the customer itself, looked up by the customer's
                // Id as slot.
                mem.Samples = await repo.GetSamplesBySlot(mem.Id);
            }

            return mem;
        }

        /// <summary>
        /// It returns all the customers stored in db.
        /// </summary>
        public Task<List<TabCustomer>> GetAllMemories()
        {
            // Returns the repository task as is; the nested sites and samples that
            // GetMemoryAndSamples fills are not loaded here.
            return repo.GetAll();
        }

        async public Task SaveCustomer(TabCustomer customer)
        {
            // Customer info is recomputed from its Record on every save using the
            // APP_SURNAME_FIRST preference, so the stored fields follow the setting at save time.
            customer.SetCustomerInfo(customer.Record, prefs.Get<APP_SURNAME_FIRST>(true));
            await repo.Save(customer);

            Logger.I("save current memory data=" + 
                customer.Id + " c->Name=" +
                customer.Name + " c->Surname=" + 
                customer.Surname, "Analizer Repository");

            // Each sample currently in the customer's list is saved after the customer row.
            foreach (var s in customer.Samples)
                await this.SaveSample(s);
        }

        /// <summary>
        /// Saves the customer, then each sito with its interventi and their samples, linking each
        /// level to the Id of the level above.
        /// </summary>
        async public Task SaveCustomer(TabCustomer customer, List<TabSito> siti)
        {
            await this.SaveCustomer(customer);
            foreach (var s in siti)
            {
                // Id.Value requires the customer to have an Id after the save above; a null Id
                // throws InvalidOperationException here.
                s.Customer = customer.Id.Value;
                // Each sito's own Interventi list is passed down, so it must not be null.
                await this.SaveSito(s, s.Interventi);
            }
        }

        async public Task SaveSample(TabSample sample)
        {
            await repo.Save(sample);
            Logger.I($"save sample in db {sample.Id} {sample.Number} {sample.DateFormatted}", "db");
        }

        /// <summary>
        /// The plain save of a single sito row, with no cascade.
        /// </summary>
        async public Task SaveSito(TabSito sito)
        {
            await repo.Save(sito);
            // The change flag is cleared only after the repository save returns; if the save
            // throws, the sito stays marked as changed.
            sito.IsChanged = false;
            Logger.I($"save sito {sito.Id} tag {sito.Tag} in customer {sito.Customer}", "db");

        }

        /// <summary>
        /// The sito is stored first so that sito.Id.Value is available to stamp on each intervento
        /// before that intervento and its samples are saved.
        /// </summary>
        async public Task SaveSito(TabSito sito, List<TabIntervento> interventi)
        {
            await this.SaveSito(sito);
            foreach (var inter in interventi)
            {
                inter.Site = sito.Id.Value;
                await this.SaveIntervento(inter, inter.Samples);
            }
        }

        async public Task SaveIntervento(TabIntervento inter)
        {
            await repo.Save(inter);
            // As with sites, IsChanged is reset only after a save that did not throw.
            inter.IsChanged = false;
            Logger.I($"save intervento {inter.Id} date {inter.Date}", "db");
        }

        /// <summary>
        /// Saves the intervento and re-parents the given samples under it.
        /// </summary>
        async public Task SaveIntervento(TabIntervento inter, List<TabSample> samples)
        {
            await this.SaveIntervento(inter);
            foreach (var s in samples)
            {
                // A sample here belongs to the intervento instead of a customer slot: MemoryId is
                // cleared and InterventoId set. For example, a sample with MemoryId 7 saved under
                // intervento 12 ends with MemoryId null and InterventoId 12.
                s.MemoryId = null;
                s.InterventoId = inter.Id;
                await this.SaveSample(s);
            }
        }

        async public Task DeleteSito(TabCustomer customer, TabSito sito)
        {
            // Nothing is deleted when the sito is not in the customer's Sites list.
            if (customer.Sites.Remove(sito))
            {
                await repo.Delete(sito);

                Logger.I($"delete sito {sito.Id} in customer {customer.Id}", "db");
            }
        }

        /// <summary>
        /// Removes the intervento from its site and deletes its samples before the intervento row.
        /// </summary>
        async public Task DeleteIntervento(TabSito sito, TabIntervento inter)
        {
            if (sito.Interventi.Remove(inter)) 
            {
                // A null or empty Samples list skips straight to deleting the intervento.
                if (inter.Samples?.Count > 0)
                {
                    foreach (var s in inter.Samples)
                    {
                        await repo.Delete(s);
                        Logger.I($"delete sample {s.Id} in intervento {inter.Id}", "db");
                    }
                    // The list is cleared only after every sample delete has completed.
                    inter.Samples.Clear();
                }
                await repo.Delete(inter);
                Logger.I($"delete intervento {inter.Id} in sito {sito.Id}", "db");
            }
        }

        /// <summary>
        /// After deleting the chosen sample, every remaining sample of the intervento whose Type is
        /// AnalysisAverage is deleted too; nothing happens if the sample is not in the list.
        /// </summary>
        async public Task DeleteSampleAndAverage(TabIntervento inter, TabSample sample)
        {
            if (inter.Samples.Remove(sample))
            {
                await repo.Delete(sample);
                Logger.I($"sample deleted {sample.Id} from intervento {inter.Id}", "Analysis");
                for (int i = 0; i < inter.Samples.Count; i++)
                {
                    if (inter.Samples[i].Type == mitevex.j1grpc.AnalysisType.AnalysisAverage)
                    {
                        await repo.Delete(inter.Samples[i]);
                        // The log line runs before RemoveAt so the index still points at the
                        // deleted sample.
                        Logger.I($"sample (manual) deleted {inter.Samples[i].Id} from intervento {inter.Id}", "Analysis");
                        // i-- makes the loop check the element that shifts into position i. For
                        // [A, Avg1, Avg2, B], Avg1 is removed at i=1, i returns to 1 and Avg2 is
                        // removed, then B is checked.
                        inter.Samples.RemoveAt(i--);
                    }
                }
            }
        }

        /// <summary>
        /// Same removal as DeleteSampleAndAverage, applied to the flat sample list of a non-J1
        /// customer instead of an intervento.
        /// </summary>
        async public Task DeleteSampleAndAverageChemist(TabCustomer customer, TabSample sample)
        {
            if (customer.Samples.Remove(sample))
            {
                await repo.Delete(sample);
                Logger.I($"sample deleted {sample.Id} from slot {customer?.Id}", "Chimico");
                for (int i = 0; i < customer.Samples.Count; i++)
                {
                    if (customer.Samples[i].Type == mitevex.j1grpc.AnalysisType.AnalysisAverage)
                    {
                        await repo.Delete(customer.Samples[i]);
                        Logger.I($"sample (manual) deleted {customer.Samples[i].Id} from slot {customer?.Id}", "Chimico");
                        // The same i-- step keeps consecutive average samples from being skipped.
                        customer.Samples.RemoveAt(i--);
                    }
                }
            }
        }
    }
}
