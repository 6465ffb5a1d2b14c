/*
 * Builds a ReportData for a QR-based report. The header matrix comes from the customer, burner and
 * operator fields passed to GetReportData, and the data matrix comes from the triples parsed by
 * QrReport. Each header row pairs a ReportStringsManager tag with a localized label and the
 * caller's value, and an empty or null value is shown as "-". The data matrix holds only the
 * parsed items whose description is non-empty, in their original order. The instance is created
 * through its internal constructor with the dealer, and that dealer chooses both the strings
 * manager and the burner labels.
 */
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.K1.Data.Analyzer;
using mitevex.j1grpc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Xml.Serialization;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;

namespace AASW08_Lib.Core.Report
{
    public class QrReportManager : ReportManager
    {
        /// <summary>
        /// The analyzer type passed to the base is UNKNOWN, and a QrReportStringsManager for the
        /// same dealer replaces the strings manager.
        /// </summary>
        internal QrReportManager(DEALER_ENUM? dealer) : base(dealer, e_AnalyzerType.UNKNOWN)
        {
            reportStringsManager = new QrReportStringsManager(dealer);
        }

        /// <summary>
        /// Parses qrRaw first, then fills 13 header rows in a fixed order, then copies the filtered
        /// QR items into the data matrix and returns the new ReportData.
        /// </summary>
        public ReportData GetReportData(string siteName, string name, string surname, string address, string phone, 
            string email, string boilerName, string boilerAddress, string boilerPhone, string operatorName, string operatorAddress, 
            string operatorPhone, string operatorEmail, string qrRaw) 
        {
            var qrReport = new QrReport(qrRaw);

            var rd = new ReportData(LanguageManager.Instance.Culture.Name, true, family);

            // Header
            int headerRows = ReportData.QR_HEADER_ROWS_LENGTH;
            // Each three-line block writes one row, and headerIndex advances only on the
            // value-column write, so that write must stay last in its block. Thirteen rows are
            // written, so QR_HEADER_ROWS_LENGTH must be at least 13 or the array index overflows.
            int headerIndex = 0;
            rd.HeaderMatrix = new string[headerRows, 3];

            rd.HeaderMatrix[headerIndex, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_LOCATION;
            rd.HeaderMatrix[headerIndex, ReportData.DESCRIPTION_COLUMN_INDEX] = LanguageManager.Instance[3188];
            rd.HeaderMatrix[headerIndex++, ReportData.VALUE_COLUMN_INDEX] = cleaner(siteName);

            rd.HeaderMatrix[headerIndex, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_NAME;
            rd.HeaderMatrix[headerIndex, ReportData.DESCRIPTION_COLUMN_INDEX] = LanguageManager.Instance[262];
            rd.HeaderMatrix[headerIndex++, ReportData.VALUE_COLUMN_INDEX] = cleaner(name);

            rd.HeaderMatrix[headerIndex, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_SURNAME;
            rd.HeaderMatrix[headerIndex, ReportData.DESCRIPTION_COLUMN_INDEX] = LanguageManager.Instance[3133];
            rd.HeaderMatrix[headerIndex++, ReportData.VALUE_COLUMN_INDEX] = cleaner(surname);

            rd.HeaderMatrix[headerIndex, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_ADDRESS;
            rd.HeaderMatrix[headerIndex, ReportData.DESCRIPTION_COLUMN_INDEX] = LanguageManager.Instance[268];
            rd.HeaderMatrix[headerIndex++, ReportData.VALUE_COLUMN_INDEX] = cleaner(address);

            rd.HeaderMatrix[headerIndex, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_PHONE;
            rd.HeaderMatrix[headerIndex, ReportData.DESCRIPTION_COLUMN_INDEX] = LanguageManager.Instance[269];
            rd.HeaderMatrix[headerIndex++, ReportData.VALUE_COLUMN_INDEX] = cleaner(phone);

            rd.HeaderMatrix[headerIndex, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_EMAIL;
            rd.HeaderMatrix[headerIndex, ReportData.DESCRIPTION_COLUMN_INDEX] = LanguageManager.Instance[3331];
            rd.HeaderMatrix[headerIndex++, ReportData.VALUE_COLUMN_INDEX] = cleaner(email);

            rd.HeaderMatrix[headerIndex, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_BURNER;
            // The burner labels come from LangConsts for the current dealer instead of a fixed
            // LanguageManager entry, so they can differ per dealer.
            rd.HeaderMatrix[headerIndex, ReportData.DESCRIPTION_COLUMN_INDEX] = LangConsts.Burner((byte?)this.dealer);
            rd.HeaderMatrix[headerIndex++, ReportData.VALUE_COLUMN_INDEX] = cleaner(boilerName);

            rd.HeaderMatrix[headerIndex, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_BURNER_ADDRESS_1;
            rd.HeaderMatrix[headerIndex, ReportData.DESCRIPTION_COLUMN_INDEX] = LangConsts.BurnerAddress((byte?)this.dealer);
            rd.HeaderMatrix[headerIndex++, ReportData.VALUE_COLUMN_INDEX] = cleaner(boilerAddress);

            rd.HeaderMatrix[headerIndex, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_BURNER_PHONE;
            rd.HeaderMatrix[headerIndex, ReportData.DESCRIPTION_COLUMN_INDEX] = LanguageManager.Instance[271];
            rd.HeaderMatrix[headerIndex++, ReportData.VALUE_COLUMN_INDEX] = cleaner(boilerPhone);

            rd.HeaderMatrix[headerIndex, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_OPERATOR;
            rd.HeaderMatrix[headerIndex, ReportData.DESCRIPTION_COLUMN_INDEX] = LanguageManager.Instance[265];
            rd.HeaderMatrix[headerIndex++, ReportData.VALUE_COLUMN_INDEX] = cleaner(operatorName);

            rd.HeaderMatrix[headerIndex, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_OPERATOR_ADDRESS;
            rd.HeaderMatrix[headerIndex, ReportData.DESCRIPTION_COLUMN_INDEX] = LanguageManager.Instance[3168];
            rd.HeaderMatrix[headerIndex++, ReportData.VALUE_COLUMN_INDEX] = cleaner(operatorAddress);

            rd.HeaderMatrix[headerIndex, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_OPERATOR_PHONE;
            rd.HeaderMatrix[headerIndex, ReportData.DESCRIPTION_COLUMN_INDEX] = LanguageManager.Instance[3155];
            rd.HeaderMatrix[headerIndex++, ReportData.VALUE_COLUMN_INDEX] = cleaner(operatorPhone);

            rd.HeaderMatrix[headerIndex, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_OPERATOR_EMAIL;
            rd.HeaderMatrix[headerIndex, ReportData.DESCRIPTION_COLUMN_INDEX] = LanguageManager.Instance[3150];
            rd.HeaderMatrix[headerIndex++, ReportData.VALUE_COLUMN_INDEX] = cleaner(operatorEmail);

            // Data
            int dataRows = qrReport.Items.Where(x => !string.IsNullOrEmpty(x.Description)).Count();
            int dataIndex = 0;
            rd.DataMatrix = new string[dataRows, 3];

            foreach(var item in qrReport.Items)
            {
                if (string.IsNullOrEmpty(item.Description))
                    continue;

                // The column constants are used only as positions here: the description goes in
                // the tag column, the value in the description column and the unit in the value
                // column.
                rd.DataMatrix[dataIndex, ReportData.TAG_COLUMN_INDEX] = item.Description;
                rd.DataMatrix[dataIndex, ReportData.DESCRIPTION_COLUMN_INDEX] = item.Value;
                rd.DataMatrix[dataIndex++, ReportData.VALUE_COLUMN_INDEX] = item.UM;
            }

            return rd;
        }

        /// <summary>
        /// Turns a null or empty header value into "-" and returns every other string unchanged,
        /// whitespace included.
        /// </summary>
        string cleaner(string v)
        {
            if (string.IsNullOrEmpty(v))
                return "-";

            return v;
        }

        protected override ReportData BindReportData(MemorySlotLib record, byte[] analysesList, string model, string serialNum, 
            List<SensorLib> sensors, Configuration5 cfg5, FuelLib fuel, byte altitudeMu, 
            ANALYSIS_AVAIL_ENUM fraAnalysisAvailable, bool H2, K1AnalyzerData k1Adata, 
            string notesForRecord = null, Dictionary<uint, string> notes1based = null, IEnumerable<AnalysisDataElement> j1MeasList = null)
        {
            throw new NotImplementedException();
        }
    }
}
