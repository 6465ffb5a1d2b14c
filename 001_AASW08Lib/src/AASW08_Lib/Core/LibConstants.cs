using AASW08_Lib.Core.Data.Analyzer;

namespace AASW08_Lib.Core
{
    public static partial class LibConstants
    {
        /// <summary>
        /// Manufacturer / dealer configurations (product family, trademark, dealer) whose devices this library serves;
        /// the version data of a device with another one fail the validation (e_VersionDataValidation.MANUFACTURER / DEALER).
        /// </summary>
        public static readonly DataStructs.CONFIGURATION_TYPE[] ACCEPTED_CONFS = BuildAcceptedConfs();

        /// <summary>
        /// Version of the XML files the library writes (console/SDK export); a beta build marks it.
        /// </summary>
        public const string VERSION = "1.0";
        public const bool BETA_VERSION = false;
        public const string BETA_VERSION_MARKER = " BETA";

        /// <summary>
        /// Default banner of the printed reports: beside the program, or (mobile platforms) in the application data.
        /// </summary>
        public static string BannerPdfMobile => System.IO.Path.Combine(System.AppContext.BaseDirectory, "banner.pdf");
        public static string BannerPdfPath => System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "banner.pdf");

        /// <summary>
        /// A K1 analyzer (<paramref name="k1"/>) is served only for the dealers of <see cref="ACCEPTED_CONFS"/> (the program then treats it as a
        /// demonstration analyzer: no remote lock, pump or memory deletion); other families are never on the list.
        /// </summary>
        public static bool K1WhiteList(DEALER_ENUM? dealer, bool k1)
        {
            if (!k1)
                return false;
            if (dealer == null)
                return false;
            foreach (var conf in ACCEPTED_CONFS)
                if (conf.dealer == (byte)dealer.Value)
                    return true;
            return false;
        }

        private static DataStructs.CONFIGURATION_TYPE[] BuildAcceptedConfs()
        {
            PRODUCT_FAMILY_ENUM[] families = new[] { PRODUCT_FAMILY_ENUM.ANALYZER, PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_H20010, PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_H20020, PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_H20021 };
            TRADEMARK_ENUM[] trademarks = new[] { TRADEMARK_ENUM.SWITZERLAND, TRADEMARK_ENUM.GERMANY };
            DEALER_ENUM[] dealers = new[] { DEALER_ENUM.DEALER_GALRELIA, DEALER_ENUM.DEALER_GALRELIA_GMBH, DEALER_ENUM.DEALER_GALRELIA_AMERICAS };

            var result = new System.Collections.Generic.List<DataStructs.CONFIGURATION_TYPE>();
            foreach (var family in families)
                foreach (var trademark in trademarks)
                    foreach (var dealer in dealers)
                        result.Add(new DataStructs.CONFIGURATION_TYPE(family, (byte)trademark, (byte)dealer));
            return result.ToArray();
        }
    }
}
