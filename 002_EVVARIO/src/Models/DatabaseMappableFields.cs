namespace EVVARIO.Models
{
    /// <summary>
    /// The archive fields a CSV column can be imported into (CSVMap, WPF/CSVMappingViewModel): the memory (TabCustomer) fields of
    /// the K analyzers' archive (ChemistMode) and the customer/site (TabSito) fields of the J1 one (J1Mode).
    /// </summary>
    public enum e_DatabaseMappableFields
    {
        JOB_DATE,
        FILE_ANALYSER_MODEL,
        FILE_ANALYSER_SN,
        OPERATOR_NAME,
        OPERATOR_ADDRESS,
        OPERATOR_PHONE,
        OPERATOR_EMAIL,
        CLIENT_FIRSTNAME,
        CLIENT_LASTNAME,
        CLIENT_ADDRESS,
        CLIENT_PHONE,
        CLIENT_EMAIL,
        SITE_NAME,
        BOILER_NAME,
        BOILER_ADDRESS,
        BOILER_PHONE,
        JOB_NOTES,
        SITE_CODEGENERATOR,
        SITE_CODEDEALER,
        BOILER_MODEL,
        BOILER_SN,
        SITE_TECHNICIAN_CODE,
        OBJECT_NAME,
        OBJECT_CONTACT,
        OBJECT_CITY,
        OBJECT_STATEPROVINCE,
        OBJECT_ZIP,
        OBJECT_COUNTRY,

        // The fields CSVMap also names, which no archive of this program holds (neither mode offers them).
        BD2, BD3, BD4, BD5,
        CusQuestionName, CusQuestionSurname, CusQuestionBirth, CusQuestionLicenseId, CusQuestionMail, CusQuestionPhone,
        CusQuestionBurner1, CusQuestionBurner2, CusQuestionVehicle, CusQuestionLitersCum, CusQuestionMjCum, CusQuestionNotes,
        CusQuestionFreq, ActivationDate, DPFCusQuestionType, DPFCusQuestionTimeBetweenRegenerationsId, DPFCusQuestionSensorOk,
        DPFCusQuestionSafeMode, DPFCusQuestionLed, DPFCusQuestionLogBookCheck, DPFCusQuestionForcedRigenerationDone,
        DPFCusQuestionNotes, DateYymmdd, AnalyzerId,
    }

    public static class DatabaseMappableFieldsExtensions
    {
        /// <summary>
        /// Offered when importing into the K analyzers' archive (WPF/CSVMappingViewModel.EvalChemist).
        /// </summary>
        public static bool ChemistMode(this e_DatabaseMappableFields field)
            => field <= e_DatabaseMappableFields.JOB_NOTES;

        /// <summary>
        /// Offered when importing into the J1 archive (WPF/CSVMappingViewModel.EvalNovo).
        /// </summary>
        public static bool J1Mode(this e_DatabaseMappableFields field)
        {
            switch (field)
            {
                case e_DatabaseMappableFields.JOB_DATE:
                case e_DatabaseMappableFields.FILE_ANALYSER_MODEL:
                case e_DatabaseMappableFields.FILE_ANALYSER_SN:
                case e_DatabaseMappableFields.CLIENT_ADDRESS:
                case e_DatabaseMappableFields.CLIENT_PHONE:
                case e_DatabaseMappableFields.CLIENT_EMAIL:
                case e_DatabaseMappableFields.JOB_NOTES:
                    return true;
                default:
                    return field >= e_DatabaseMappableFields.SITE_CODEGENERATOR && field <= e_DatabaseMappableFields.OBJECT_COUNTRY;
            }
        }

        /// <summary>
        /// The length of the archive column the field is stored in (the MaxLength of TabCustomer / TabSito).
        /// </summary>
        public static int GetMaxLength(this e_DatabaseMappableFields field)
        {
            switch (field)
            {
                case e_DatabaseMappableFields.OPERATOR_ADDRESS:
                case e_DatabaseMappableFields.CLIENT_ADDRESS:
                case e_DatabaseMappableFields.BOILER_ADDRESS:
                    return 146;
                case e_DatabaseMappableFields.JOB_NOTES:
                    return 128;
                case e_DatabaseMappableFields.OBJECT_ZIP:
                    return 12;
                case e_DatabaseMappableFields.SITE_CODEGENERATOR:
                case e_DatabaseMappableFields.SITE_CODEDEALER:
                case e_DatabaseMappableFields.BOILER_MODEL:
                case e_DatabaseMappableFields.BOILER_SN:
                case e_DatabaseMappableFields.SITE_TECHNICIAN_CODE:
                case e_DatabaseMappableFields.OBJECT_CONTACT:
                case e_DatabaseMappableFields.OBJECT_CITY:
                case e_DatabaseMappableFields.OBJECT_STATEPROVINCE:
                case e_DatabaseMappableFields.OBJECT_COUNTRY:
                    return 40;
                default:
                    return 48;
            }
        }
    }

    /// <summary>
    /// Colours of the bullets (IBullet.ForeColorHex), as #RRGGBB.
    /// </summary>
    public static class Cs
    {
        public const string DarkGreen = "#006400";
    }
}
