// Stand-in for the maker's licence library SW.ACL (not available). The licence check stays in force and this
// stand-in ALWAYS REFUSES: no key is valid, the level stays the lowest (Open), nothing is unlocked.
// There is no key format and no key is made here.

namespace SW.ACL
{
    /// <summary>Licence levels, lowest first.</summary>
    public enum LicenseType
    {
        Open,
        Demo,
        Full,
        Retailer
    }

    public sealed class LicenseLevelManager
    {
        public static LicenseLevelManager Instance { get; } = new LicenseLevelManager();

        private LicenseLevelManager()
        {
        }

        public LicenseType License { get; private set; } = LicenseType.Open;

        public bool IsRetailerOrMore => License >= LicenseType.Retailer;

        /// <summary>The code of this installation that the About page shows: the system id of the machine.</summary>
        public string AppCode { get; private set; } = string.Empty;

        /// <summary>Takes the machine and the saved key; the key is refused, so the level stays Open. False: no licence granted.</summary>
        public bool Init(ISystemInfo systemInfo, string licenseKey, string productCode)
        {
            AppCode = systemInfo?.GetSystemId() ?? string.Empty;
            License = LicenseType.Open;
            return false;
        }

        /// <summary>Refuses every key: false, and the level does not change.</summary>
        public bool ChangeLicense(string licenseKey)
        {
            return false;
        }
    }
}
