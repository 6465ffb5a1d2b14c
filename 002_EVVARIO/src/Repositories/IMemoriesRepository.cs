/*
 * Save and Delete are overloaded by record type and all return tasks; samples are looked up by
 * slot or by intervention, sites by customer and interventions by site.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using EVVARIO.Models;

namespace EVVARIO.Repositories
{
    /// <summary>
    /// The local database of the memories: customers (memory slots), their samples, J1 sites and interventions.
    /// </summary>
    public interface IMemoriesRepository
    {
        Task Delete(TabCustomer memory);

        Task Delete(TabSample sample);

        Task<List<TabCustomer>> GetAll();

        Task<TabCustomer> GetMemory(uint memoryId);

        Task<List<TabSample>> GetSamplesBySlot(uint? slotId);

        Task<List<TabSample>> GetSamplesByIntervento(uint? interventoId);

        Task Save(TabCustomer memory);

        Task Save(TabSample sample);

        Task Save(TabSito sito);

        Task Delete(TabSito sito);

        Task<List<TabSito>> GetSitesFor(TabCustomer memory);

        Task Save(TabIntervento inter);

        Task Delete(TabIntervento inter);

        Task<List<TabIntervento>> GetInterventiFor(TabSito site);

        /// <summary>
        /// This is the only synchronous member: it returns no task, so a caller cannot await it,
        /// and its slot id may be null.
        /// </summary>
        void DeleteSamplesForChemist(uint? memorySlotId);
    }
}
