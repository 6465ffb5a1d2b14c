/*
 * Holds one analyzer report as tables of strings: a header table, a data table of measures per
 * sample, and a list of plant-measure tables, plus language, family, record info and per-tag alarm
 * flags. The lookup methods scan these tables by the tag in column 0 and return an empty string
 * when nothing matches. The print methods turn rows into PrintMeasure objects for one sample or
 * for the first sample column, skipping blank tags and values that start with LangConsts.NA_VALUE.
 * The alarm dictionary is cleared by SerializationInit and restored by SerializationPost.
 */
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using AASW08_Lib.Core.Utils;
using mitevex.j1grpc;
using MITEVEX.Lang.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;

namespace AASW08_Lib.Core.Report
{
    /// <summary>
    /// Book containing the report read from the analyzer customized for a specific language
    /// </summary>
    public class ReportData
    {
        /// <summary>
        /// Every table shares one column layout: tag in column 0, label in column 1, unit in column
        /// 2, and values from column 3 (MU_COLUMN_INDEX + 1). In the data table each column from 3
        /// on is one sample.
        /// </summary>
        public static readonly int TAG_COLUMN_INDEX = 0;
        public static readonly int LABEL_COLUMN_INDEX = 1;
        public static readonly int MU_COLUMN_INDEX = 2;
        public static readonly int DESCRIPTION_COLUMN_INDEX = 1;
        public static readonly int VALUE_COLUMN_INDEX = 2;
        /// <summary>
        /// In the data table, row 0 holds each sample's header text, rows 1 and 2 hold date and
        /// time, and measure rows start at row 3 (DATA_TIME_ROW_INDEX + 1).
        /// </summary>
        public static readonly int DATA_DATE_ROW_INDEX = 1;
        public static readonly int DATA_TIME_ROW_INDEX = 2;
        public static readonly int HEADER_MODEL_ROW_INDEX = 1;
        public static readonly int HEADER_SERIAL_NUMBER_ROW_INDEX = 2;
        public static readonly int HEADER_CUSTOMER_PHONE_ROW_INDEX = 7;
        public static readonly int HEADER_BURNER_PHONE_ROW_INDEX = 12;
        public static readonly int HEADER_CONDITIONS_PHONE_ROW_INDEX_LAST = 17;
        public static readonly int HEADER_ROWS_TOTAL = 20;
        public static readonly int HEADER_NUMBER_ROW_INDEX = 0;
        public static readonly int DATA_NUMBER_ROW_INDEX = 0;
        public static readonly int QR_HEADER_ROWS_LENGTH = 13;
        public static readonly int QR_HEADER_CLIENT_START_INDEX = 0;
        /// <summary>
        /// The QR header ranges follow from these sums: client starts at 0, burner at 6, operator
        /// at 9, and the operator end is 14.
        /// </summary>
        public static readonly int QR_HEADER_BURNER_START_INDEX = QR_HEADER_CLIENT_START_INDEX + 6;
        public static readonly int QR_HEADER_OPERATOR_START_INDEX = QR_HEADER_BURNER_START_INDEX + 3;
        public static readonly int QR_HEADER_OPERATOR_END_INDEX = QR_HEADER_OPERATOR_START_INDEX + 5;

        /// <summary>
        /// Header table read by GetValueOfHeaderMatrix and HasModelAndSerialNumber. It stays null
        /// until assigned through HeaderMatrix.
        /// </summary>
        private string[,] mHeaderMatrix;

        /// <summary>
        /// Sample measures matrix
        /// </summary>
        private string[,] mDataMatrix;

        /// <summary>
        /// Created on demand by the PlantMeasures getter. GetValueOfPlantMeasures reads this field
        /// directly, so it returns "" while the list was never created.
        /// </summary>
        private List<string[,]> mPlantMeasures;

        private readonly bool _mQr;

        private string mIsoCodeComplete;

        /// <summary>
        /// Maps a measure tag to its alarm state. Only the analysis constructor creates it, so
        /// after the inventory constructor it stays null until SerializationPost sets it.
        /// </summary>
        private ConcurrentDictionary<string, bool> _alarmsVolatile;

        /// <summary>
        /// These readonly values are set only by the analysis constructor and keep their defaults
        /// after the other constructors.
        /// </summary>
        private readonly DateTime _mRecDate;

        private readonly uint _mRecnumber;
        private readonly e_AnalyzerType _family;
        private readonly bool _isAde;

        /// <summary>
        /// Builds an inventory-style report using the current culture name, no QR, and the default
        /// analyzer family.
        /// </summary>
        [Obsolete]
        public ReportData()
            : this(LanguageManager.Instance.Culture.Name, false, default(e_AnalyzerType))
        {
        }

        /// <summary>
        /// Metodo de creacion para la categoria Inventario
        /// </summary>
        /// <param name="isoCodeComplete"></param>
        /// <param name="qr"></param>
        public ReportData(string isoCodeComplete, bool qr, e_AnalyzerType family)
        {
            // No alarm dictionary is created here, so AlarmsVolatile stays null for reports built
            // only through this constructor.
            IsoCodeComplete = isoCodeComplete;
            _mQr = qr;
            _family = family;
        }

        /// <summary>
        /// Metodo de creacion para la categoria Analisis
        /// </summary>
        /// <param name="recDate">Date and time of the last book readed</param>
        /// <param name="recNumber">Last book readed</param>
        /// <param name="isoCodeComplete">Language being used</param>
        public ReportData(string isoCodeComplete, DateTime recDate, uint recNumber, e_AnalyzerType family, bool isAde)
            : this(isoCodeComplete, false, family)
        {
            // Chains to the inventory constructor with qr set to false, then adds the alarm
            // dictionary and record data.
            _alarmsVolatile = new ConcurrentDictionary<string, bool>();
            _mRecDate = recDate;
            _mRecnumber = recNumber;
            _isAde = isAde;
        }

        public bool Qr
        {
            get { return _mQr; }
        }

        public string IsoCodeComplete
        {
            get { return mIsoCodeComplete; }
            set { mIsoCodeComplete = value; }
        }

        #region Matrix

        public string[,] HeaderMatrix
        {
            get { return mHeaderMatrix; }
            set { mHeaderMatrix = value; }
        }

        public string[,] DataMatrix
        {
            get { return mDataMatrix; }
            set { mDataMatrix = value; }
        }

        public List<string[,]> PlantMeasures
        {
            get
            {
                if (mPlantMeasures == null)
                {
                    mPlantMeasures = new List<string[,]>();
                }
                return mPlantMeasures;
            }
        }
        #endregion Matrix


        /// <summary>
        /// Alarms during analysis, not serialized to data base still
        /// </summary>
        [Description("Note for EVVARIO: Do not serialize to database. Set to NULL before serializing")]
        public ConcurrentDictionary<string, bool> AlarmsVolatile
        {
            // This is null after SerializationInit, or when only the inventory constructor ran.
            // GetSnapPrintMeasures dereferences it, so it must be set before that call.
            get
            {
                return _alarmsVolatile;
            }
            internal set
            {
                _alarmsVolatile = value;
            }
        }

        public DateTime RecDate
        {
            get { return _mRecDate; }
        }

        public uint Recnumber
        {
            get { return _mRecnumber; }
        }

        public e_AnalyzerType Family
        {
            get { return _family; }
        }

        public bool IsAde
        {
            get { return _isAde; }
        }

        /// <summary>
        /// Use before serializing (EVVARIO)
        /// </summary>
        public void SerializationInit()
        {
            // The alarms must be null before serialization, as the Description attribute requires.
            // The caller keeps its own reference if it needs to restore them.
            AlarmsVolatile = null;
        }

        /// <summary>
        /// Use after deserializing (EVVARIO)
        /// </summary>
        public void SerializationPost(ConcurrentDictionary<string,bool> alarmsVolatile)
        {
            // Restores the alarms after deserialization. The internal setter takes the given
            // instance as is, including null.
            AlarmsVolatile = alarmsVolatile;
        }

        public string GetValueOfHeaderMatrix(string tag)
        {
            string tagValue = "";

            // The table needs at least four columns, so that value column 3 exists. Otherwise the
            // result is "".
            if (!String.IsNullOrEmpty(tag) && mHeaderMatrix != null && mHeaderMatrix.GetLength(1) > MU_COLUMN_INDEX + 1)
            {
                for (int r = 0; r < mHeaderMatrix.GetLength(0); r++)
                {
                    if (String.IsNullOrEmpty(mHeaderMatrix[r, TAG_COLUMN_INDEX]))
                    {
                        continue;
                    }
                    // A matching row whose value is null or equals LangConsts.DEFAULT_VALUE is
                    // passed over. The search then goes on, so a later row with the same tag can
                    // still supply the value.
                    if (mHeaderMatrix[r, TAG_COLUMN_INDEX].CompareTo(tag) == 0 && mHeaderMatrix[r, MU_COLUMN_INDEX + 1] != null)
                    {
                        if (mHeaderMatrix[r, MU_COLUMN_INDEX + 1].CompareTo(LangConsts.DEFAULT_VALUE) != 0)
                        {
                            tagValue = mHeaderMatrix[r, MU_COLUMN_INDEX + 1];
                            break;
                        }
                    }
                }
            }

            return tagValue;
        }

        /// <summary>
        /// index is a column number, for example 3 for the first sample. If the table has no such
        /// column, no row can match and "" is returned.
        /// </summary>
        public string GetValueOfDataMatrix(string tag, int index)
        {
            string tagValue = "";

            if (!String.IsNullOrEmpty(tag) && mDataMatrix != null)
            {
                for (int r = 0; r < mDataMatrix.GetLength(0); r++)
                {
                    if (String.IsNullOrEmpty(mDataMatrix[r, TAG_COLUMN_INDEX]))
                    {
                        continue;
                    }
                    if (mDataMatrix[r, TAG_COLUMN_INDEX].CompareTo(tag) == 0 && mDataMatrix.GetLength(1) > index)
                    {
                        // The first row with the tag wins, and the cell is returned even when it
                        // is null.
                        tagValue = mDataMatrix[r, index];
                        break;
                    }
                }
            }

            return tagValue;
        }

        public string GetValueOfPlantMeasures(string tag)
        {
            string tagValue = "";
            bool tagFound = false;

            if (!String.IsNullOrEmpty(tag) && mPlantMeasures != null)
            {
                foreach (string[,] plantMeasures in mPlantMeasures)
                {
                    // Tables with fewer than four columns are skipped entirely, since they have no
                    // value column 3.
                    if (plantMeasures.GetLength(1) > MU_COLUMN_INDEX + 1)
                    {
                        for (int r = 0; r < plantMeasures.GetLength(0); r++)
                        {
                            // Only null tag cells are skipped here. An empty tag is still
                            // compared, though it cannot equal the non-empty tag required above.
                            if (plantMeasures[r, TAG_COLUMN_INDEX] == null)
                            {
                                continue;
                            }

                            if (plantMeasures[r, TAG_COLUMN_INDEX].CompareTo(tag) == 0)
                            {
                                tagValue = plantMeasures[r, MU_COLUMN_INDEX + 1];
                                tagFound = true;
                                // The first match in list order wins. The outer break below stops
                                // the scan of the remaining tables.
                                break;
                            }
                        }
                    }

                    if (tagFound)
                    {
                        break;
                    }
                }
            }

            return tagValue;
        }

        /// <summary>
        /// Samples are the columns after the unit column. For example, a six-column data table
        /// gives 6 - 3 = 3 samples.
        /// </summary>
        public int GetSamplesCount(bool countingAlsoAvg = true)
        {
            int val = 0;
            if (mDataMatrix != null)
            {
                int cols = mDataMatrix.GetLength(1);
                int valAux = MU_COLUMN_INDEX + 1;
                if (cols > valAux)
                {
                    val = mDataMatrix.GetLength(1) - (MU_COLUMN_INDEX + 1);

                    // Leaving out the average lowers the count by one only when an average column
                    // exists. With 3 columns, one of them the average, the result is 2.
                    if (!countingAlsoAvg)
                    {
                        if (GetAvgSample().HasValue)
                        {
                            val--;
                        }
                    }
                }
            }

            return val;
        }

        /// <summary>
        /// Obtiene la muestra de tipo Medio
        /// Lo hace por orden de aparicion
        /// </summary>
        /// <returns></returns>
        public int? GetAvgSample()
        {
            // This call uses the default countingAlsoAvg = true, which never calls GetAvgSample.
            // Passing false here would make the two methods call each other without end.
            int samples = GetSamplesCount();

            if (samples > 0)
            {
                int measures = GetMeasuresCount();
                // A table with columns but zero rows has no row 0, so reading the headers would
                // fail without this check.
                if (measures > 0)
                {
                    for (int colMeasured = MU_COLUMN_INDEX + 1; colMeasured < MU_COLUMN_INDEX + 1 + samples; colMeasured++)
                    {
                        // Compares each sample header in row 0 with localized string 1132. The
                        // result is the table column index, not the sample ordinal: a match in the
                        // third sample column returns 5.
                        if (DataMatrix[0, colMeasured] == LanguageManager.Instance[1132, false])
                        {
                            return colMeasured;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The count includes the three header rows (sample header, date, time), not just the
        /// measure rows.
        /// </summary>
        public int GetMeasuresCount()
        {
            bool res = mDataMatrix != null && mDataMatrix.GetLength(0) > 0;
            if (res)
            {
                return mDataMatrix.GetLength(0);
            }

            return 0;
        }

        /// <summary>
        /// Checks only the table's shape: at least four columns, and at least three rows so that
        /// serial-number row 2 exists. The cell contents are not checked.
        /// </summary>
        public bool HasModelAndSerialNumber()
        {
            return (mHeaderMatrix?.GetLength(1) ?? 0) > MU_COLUMN_INDEX + 1
                && (mHeaderMatrix?.GetLength(0) ?? 0) > HEADER_SERIAL_NUMBER_ROW_INDEX;
        }

        /// <summary>
        /// Returns false for text beginning with LangConsts.NA_VALUE. A null description throws.
        /// </summary>
        public bool IsValid(string description)
        {            
            return !description.StartsWith(LangConsts.NA_VALUE);
        }

        /// <summary>
        /// Reads only the first sample column (column 3) of each measure row and builds a map keyed
        /// by tag.
        /// </summary>
        public Dictionary<string, PrintMeasure> GetSnapPrintMeasures()
        {
            var measures = new Dictionary<string, PrintMeasure>();

            if (GetSamplesCount() > 0)
            {
                // Starts after the sample-header, date and time rows.
                for (int iMeasure = DATA_TIME_ROW_INDEX + 1; iMeasure < DataMatrix.GetLength(0); iMeasure++)
                {
                    if (String.IsNullOrWhiteSpace(DataMatrix[iMeasure, TAG_COLUMN_INDEX]))
                    {
                        continue;
                    }
                    if (!IsValid(DataMatrix[iMeasure, MU_COLUMN_INDEX + 1]))
                    {
                        continue;
                    }
                    //snap, samples repeat data
                    if (measures.ContainsKey(DataMatrix[iMeasure, TAG_COLUMN_INDEX]))
                    {
                        continue;
                    }

                    // A tag missing from the alarm map reads as not alarmed.
                    AlarmsVolatile.TryGetValue(DataMatrix[iMeasure, TAG_COLUMN_INDEX], out bool alarmed);

                    // The tag "PTV" is included in the result but flagged to be hidden on screen.
                    measures.Add(DataMatrix[iMeasure, TAG_COLUMN_INDEX], new PrintMeasure()
                    {
                        Name = DataMatrix[iMeasure, TAG_COLUMN_INDEX],
                        Description = DataMatrix[iMeasure, LABEL_COLUMN_INDEX],
                        Unit = DataMatrix[iMeasure, MU_COLUMN_INDEX],
                        Value = DataMatrix[iMeasure, MU_COLUMN_INDEX + 1],
                        Alarmed = alarmed,
                        HideOnScreen = DataMatrix[iMeasure, TAG_COLUMN_INDEX] == "PTV",
                    });
                }
            }

            return measures;
        }

        /// <summary>
        /// Builds the printable list for the sample whose row-0 header text equals
        /// sampleNumberOrAVG, then appends plant measures.
        /// </summary>
        public List<PrintMeasure> GetValidPrintMeasuresForSampleNumber(string sampleNumberOrAVG, Nullable<AnalysisType> sampleType)
        {
            var printMeasures = new List<PrintMeasure>();
            bool sampleFound = false;

            // Other families always search the sample columns. The J1 family searches them only
            // when sampleType counts as a sample or an average.
            if (Family != e_AnalyzerType.J1 || Record.IsSample(sampleType) || Record.IsAverage(sampleType))
            {
                for (int iSample = MU_COLUMN_INDEX + 1; iSample < (mDataMatrix?.GetLength(1) ?? 0); iSample++)
                {
                    // Exact string match against the header text. The first matching column is
                    // used and the loop stops after it.
                    if (mDataMatrix[0, iSample] == sampleNumberOrAVG)
                    {
                        sampleFound = true;

                        for (int iMeasure = DATA_TIME_ROW_INDEX + 1; iMeasure < mDataMatrix.GetLength(0); iMeasure++)
                        {
                            if (String.IsNullOrWhiteSpace(mDataMatrix[iMeasure, TAG_COLUMN_INDEX]))
                            {
                                continue;
                            }

                            // Cells are checked per sample column, so a measure can appear for one
                            // sample and be left out for another.
                            if (!IsValid(mDataMatrix[iMeasure, iSample]))
                            {
                                continue;
                            }

                            printMeasures.Add(new PrintMeasure()
                            {
                                Name = mDataMatrix[iMeasure, TAG_COLUMN_INDEX],
                                Description = mDataMatrix[iMeasure, LABEL_COLUMN_INDEX],
                                Unit = mDataMatrix[iMeasure, MU_COLUMN_INDEX],
                                Value = mDataMatrix[iMeasure, iSample],
                            });
                        }
                        break;
                    }
                }
            }

            // Uses the property, so a missing list becomes an empty one. Plant measures are
            // appended even when no sample column matched.
            foreach (string[,] plantMeasures in PlantMeasures)
            {
                // For J1, the only tables used are those whose cell [0,0] is "auxmethod_" plus the
                // auxiliary measure title for sampleType, with "</u>" removed and lowercased.
                if ((Family == e_AnalyzerType.J1) && (plantMeasures[0, 0] != "auxmethod_" + Utils.Globalization.AuxiliaryMeasureTitle(0, sampleType).Replace("</u>", "").ToLowerInvariant()))
                {
                    continue;
                }

                // When sample rows were added, the table's title cell [0,1] goes in first as an
                // entry with an empty name, separating it from the sample measures.
                if (sampleFound)
                {
                    printMeasures.Add(new PrintMeasure()
                    {
                        Name = "",
                        Value = plantMeasures[0, 1]
                    });
                }

                // Starts at row 0, so the title row is also listed when its label is valid and its
                // value column is not blank. Every table must have at least four columns here.
                for (int iMeasure = 0; iMeasure < plantMeasures.GetLength(0); iMeasure++)
                {
                    if (String.IsNullOrWhiteSpace(plantMeasures[iMeasure, LABEL_COLUMN_INDEX]))
                    {
                        continue;
                    }

                    if (!IsValid(plantMeasures[iMeasure, LABEL_COLUMN_INDEX]))
                    {
                        continue;
                    }

                    // Rows without a value in column 3 are left out of the print list.
                    if (String.IsNullOrWhiteSpace(plantMeasures[iMeasure, MU_COLUMN_INDEX + 1]))
                    {
                        continue;
                    }

                    printMeasures.Add(new PrintMeasure()
                    {
                        Name = plantMeasures[iMeasure, TAG_COLUMN_INDEX],
                        Description = plantMeasures[iMeasure, LABEL_COLUMN_INDEX],
                        Unit = plantMeasures[iMeasure, MU_COLUMN_INDEX],
                        Value = plantMeasures[iMeasure, MU_COLUMN_INDEX + 1],
                    });
                }
            }            

            return printMeasures;
        }

    }
}
