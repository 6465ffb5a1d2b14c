/*
 * Immutable carrier for an analyses import that records whether it comes from an archive and holds
 * the customers, both set once by the constructor.
 */
using EVVARIO.Models;
using System.Collections.Generic;

namespace EVVARIO.ViewModels
{
    public class AnalysesImportInfo
    {
        public AnalysesImportInfo
        (
            bool fromArchive,
            IEnumerable<TabCustomer> appJ1Clients
        )
        {
            FromArchive = fromArchive;
            AppJ1Clients = appJ1Clients;
        }

        public bool FromArchive { get; }
        public IEnumerable<TabCustomer> AppJ1Clients { get; }
    }
}
