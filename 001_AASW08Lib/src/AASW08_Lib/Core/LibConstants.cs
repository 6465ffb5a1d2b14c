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
