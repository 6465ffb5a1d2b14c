/*
 * Design-time view model that shows one mocked customer record through string slot properties and
 * its site list. The getters use null-conditional access, so they return null if no customer is
 * set. The setters write straight through to that same customer object.
 */
using EVVARIO.Models;
using System.Collections.Generic;

namespace SYBENO.DesignData.J1
{
    public class CustomerEditViewModelDD
    {
        private readonly TabCustomer _customer;

        public CustomerEditViewModelDD()
        {
            // Takes element 0 of the mocked list, so the mock call must return at least one
            // customer.
            _customer = EVVARIO.MockupUI.MockingUtils.MockCustomersV7(1)[0];
        }

        public string SlotDate => _customer?.DateFormatted;
        public string SlotAnalyserSN => _customer?.AnalyserSN;

        public string SlotCustomer
        {
            get => _customer?.Name;
            set => _customer.Name = value;
        }

        public string SlotSurname
        {
            get => _customer?.Surname;
            set => _customer.Surname = value;
        }

        public string SlotNotes
        {
            get => _customer?.Notes;
            set => _customer.Notes = value;
        }

        public string SlotAddress
        {
            get => _customer?.Address;
            set => _customer.Address = value;
        }

        public List<TabSito> Sites => _customer?.Sites;
        /// <summary>
        /// Fixed at true, so the sites section always shows in the designer.
        /// </summary>
        public bool SitesAreVisibles => true;
    }   
}
