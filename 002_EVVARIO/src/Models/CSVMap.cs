/*
 * Maps one CSV column to one mappable database column and converts the CSV text for that column
 * during import. A CSVMap is built with a dealer, a target field and the CSV header.
 * GetColumnDefinition then produces a DataColumn that carries the map itself in its
 * ExtendedProperties, and Eval turns each raw cell into the value to store. Eval first applies the
 * optional Trim window, then either parses a date for JOB_DATE or truncates text to the field's
 * maximum length, and reports problems through an error message id and details. The same map is
 * also shown as a bullet item and raises change notifications when its editable settings change.
 */
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using EVVARIO.Models.Charts;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Runtime.Serialization.Json;



namespace EVVARIO.Models
{
    /// <summary>
    /// Mapping tra campo CSV e colonna di database con logica di trasformazione.
    /// </summary>
    public class CSVMap : INotifyPropertyChanged, IBullet
    {
        /// <summary>
        /// Dealer passed to DatabaseColumnName; among the shown fields it only changes the labels
        /// of the two burner fields.
        /// </summary>
        private DEALER_ENUM? dealer;
        private e_DatabaseMappableFields databaseColumn;
        private string _CSVcolumn;
        private string _format;
        private int _TrimStartIndex;
        private int _TrimLength;
        /// <summary>
        /// Read from the column given to the constructor and never recomputed, so assigning
        /// DatabaseColumn later leaves this limit unchanged.
        /// </summary>
        private int DatabaseColumnMaxLength;

        /// <summary>
        /// Mapping tra campo CSV e colonna di database con logica di trasformazione.
        /// </summary>
        /// <param name="databaseColumn">Mappable database column</param>
        /// <param name="cSVColumn">CSV column</param>
        public CSVMap(DEALER_ENUM? dealer, e_DatabaseMappableFields databaseColumn, string cSVColumn)
        {
            this.dealer = dealer;
            this.databaseColumn = databaseColumn;
            _CSVcolumn = cSVColumn;

            // Only JOB_DATE gets a default exact-parse format; for any other field Format stays
            // null, and Eval's non-date branch never reads it.
            if (this.databaseColumn == e_DatabaseMappableFields.JOB_DATE)
            {
                _format = @"d.M.yyyy H:mm:ss";
            }

            // A TrimLength of zero turns trimming off, so a new map passes cell text through
            // unchanged.
            _TrimStartIndex = 0;
            _TrimLength = 0;
            DatabaseColumnMaxLength = databaseColumn.GetMaxLength();
        }
        #region Properties
        public e_DatabaseMappableFields DatabaseColumn
        {
            get
            {
                return databaseColumn;
            }
            set
            {
                if (databaseColumn != value)
                {
                    databaseColumn = value;
                    NotifyPropertyChanged("Column");
                }
            }
        }

        /// <summary>
        /// Localized display name of the target field, computed on every read from the current
        /// DatabaseColumn and the dealer.
        /// </summary>
        public string DatabaseColumnTrans
        {
            get
            {
                return DatabaseColumnName(dealer, DatabaseColumn);
            }
        }

        public string CSVColumn
        {
            get
            {
                return _CSVcolumn;
            }
            set
            {
                if (_CSVcolumn != value)
                {
                    _CSVcolumn = value;
                    NotifyPropertyChanged("CSVColumn");
                }
            }
        }

        /// <summary>
        /// Vuoto se non lo deve gestire diversamente dallo standard.
        /// </summary>
        public string Format
        {
            // Format is used only by Eval for JOB_DATE, through DateTime.TryParseExact under the
            // invariant culture; if it is blank, Eval returns the current time without an error.
            get
            {
                return _format;
            }
            set
            {
                if (_format != value)
                {
                    _format = value;
                    NotifyPropertyChanged("Format");
                }
            }
        }

        /// <summary>
        /// TrimStartIndex and TrimLength define a substring window that Trim applies before any
        /// conversion; Trim handles values that fall outside the text.
        /// </summary>
        public int TrimStartIndex
        {
            get
            {
                return _TrimStartIndex;
            }
            set
            {
                if (_TrimStartIndex != value)
                {
                    _TrimStartIndex = value;
                    NotifyPropertyChanged("TrimStartIndex");
                }
            }
        }

        public int TrimLength
        {
            get
            {
                return _TrimLength;
            }
            set
            {
                if (_TrimLength != value)
                {
                    _TrimLength = value;
                    NotifyPropertyChanged("TrimLength");
                }
            }
        }

        #endregion

        #region IBullet

        public string Description
        {
            // Bullets list the source CSV header rather than the database field name.
            get { return CSVColumn; }
        }

        public string ForeColorHex
        {
            get { return Cs.DarkGreen; }
        }

        public string MeasUnit
        {
            get { return ""; }
        }

        #endregion

        #region Implementazione INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Names that are null, empty or whitespace raise nothing; every caller here passes an
        /// explicit name, so CallerMemberName only supplies the default.
        /// </summary>
        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] String propertyName = "")
        {
            if (!String.IsNullOrWhiteSpace(propertyName))
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Public functions


        /// <summary>
        /// Colonna per il datatable per l'import da CSV.
        /// </summary>
        /// <returns></returns>
        public DataColumn GetColumnDefinition()
        {
            DataColumn dc;
            // JOB_DATE columns are typed DateTime so they can hold the DateTime that Eval returns
            // for that field; every other field gets a string column holding Eval's text, which
            // may be truncated.
            if (this.DatabaseColumn == e_DatabaseMappableFields.JOB_DATE)
            {
                dc = new DataColumn(DatabaseColumnName(dealer, DatabaseColumn), typeof(DateTime));
            }
            else
            {
                dc = new DataColumn(DatabaseColumnName(dealer, DatabaseColumn), typeof(String));
            }
            // Storing the map under the "CSVMap" key lets code that holds only the DataColumn get
            // the map back and call its Eval; each call builds a new column, so the key is added
            // once per column.
            dc.ExtendedProperties.Add("CSVMap", this);
            return dc;
        }
        #endregion


        /// <summary>
        /// Cuts the window from TrimStartIndex of up to TrimLength characters, clipping at the end
        /// of the string. With "ABCDEFG": start 2 and length 3 give "CDE"; start 2 and length 10
        /// give "CDEFG"; start 7 is past the last index 6, so the text comes back whole. Null or
        /// empty text, or a zero length, returns the input as it is; negative values make Substring
        /// throw, and Eval catches that.
        /// </summary>
        private string Trim(string toEvaluate)
        {
            if (!string.IsNullOrEmpty(toEvaluate) && TrimLength != 0)
            {
                if (TrimStartIndex > toEvaluate.Length - 1)
                {
                    return toEvaluate;
                }
                if (TrimStartIndex + TrimLength > toEvaluate.Length)
                {
                    return toEvaluate.Substring(TrimStartIndex);
                }
                else
                {
                    return toEvaluate.Substring(TrimStartIndex, TrimLength);
                }
            }
            else
            {
                return toEvaluate;
            }
        }


        /// <summary>
        /// Converts one raw CSV cell for this map's field and catches exceptions from its own
        /// steps, so the outcome comes back through the out parameters. errorMessageId is -1 when
        /// nothing went wrong and a message id otherwise, and errorDetails then describes the
        /// offending text. Both branches trim first, so the date format and the length limit apply
        /// to the trimmed text.
        /// </summary>
        public object Eval(string eval, out int errorMessageId, out string errorDetails)
        {
            switch (DatabaseColumn)
            {
                case e_DatabaseMappableFields.JOB_DATE:
                    try
                    {
                        eval = Trim(eval);
                        // A blank cell or a map with no Format is not treated as an error: the
                        // branch falls through and returns DateTime.Now with id -1.
                        if (!string.IsNullOrWhiteSpace(eval) && !string.IsNullOrWhiteSpace(Format))
                        {
                            if (DateTime.TryParseExact(eval, Format, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
                            {
                                errorMessageId = -1;
                                errorDetails = "";
                                return date;
                            }
                            else
                            {
                                // A failed parse still returns DateTime.Now, so the DateTime
                                // column always receives a value, while the details pair the
                                // rejected text with the format it was tried against.
                                errorMessageId = 3320; // Il dato non può essere importato.
                                errorDetails = eval + " - " + Format;
                                return DateTime.Now;
                            }
                        }
                        else
                        {
                            errorMessageId = -1;
                        }
                        errorDetails = "";
                        return DateTime.Now;
                    }
                    catch (Exception ex)
                    {
                        errorMessageId = 3346;  // Si è verificato un problema di importazione dati. Impossibile aprire il file.
                        errorDetails = ex.Message;
                        Logger.E(ex.Message, ex);
                        return DateTime.Now;
                    }
                default:
                    try
                    {
                        eval = Trim(eval);
                        errorMessageId = -1;
                        errorDetails = "";
                        // Null input skips this check because eval?.Length is null and the
                        // comparison is false, so null is returned as it is.
                        if (eval?.Length > this.DatabaseColumnMaxLength)
                        {
                            errorMessageId = 3347; // Lunghezza della stringa {0} maggiore dei caratteri consentiti.
                            errorDetails = eval.Linefy(32) + " - " + eval.Remove(this.DatabaseColumnMaxLength).Linefy() + ".";
                            // Text longer than the limit is cut to its first
                            // DatabaseColumnMaxLength characters and is still returned, with the
                            // id marking the truncation; with a limit of 5, "ABCDEFGH" becomes
                            // "ABCDE".
                            eval = eval.Remove(this.DatabaseColumnMaxLength);
                        }
                        return eval;
                    }
                    catch (Exception ex)
                    {
                        errorMessageId = 3348; // Il dato non può essere importato
                        errorDetails = ex.Message;
                        Logger.E(ex.Message, ex);
                        // Returns eval as it stood when the exception occurred, which is the
                        // untrimmed input if Trim threw.
                        return eval;
                    }

            }
        }

        /// <summary>
        /// Gives the localized label for a field from LanguageManager or LangConsts. It also names
        /// the DataColumn built by GetColumnDefinition, so the import table's column names are
        /// these labels. A field with no case here falls back to its enum member name.
        /// </summary>
        public static string DatabaseColumnName(DEALER_ENUM? dealer, e_DatabaseMappableFields dbField)
        {
            switch (dbField)
            {
                case e_DatabaseMappableFields.AnalyzerId:
                    return LanguageManager.Instance[261];
                case e_DatabaseMappableFields.BD2:
                    return LanguageManager.Instance[265];
                case e_DatabaseMappableFields.BD3:
                    return LanguageManager.Instance[3328];
                case e_DatabaseMappableFields.BD4:
                    return LanguageManager.Instance[3329];
                case e_DatabaseMappableFields.BD5:
                    return LanguageManager.Instance[3330];
                case e_DatabaseMappableFields.CusQuestionName:
                    return LangConsts.Name;
                case e_DatabaseMappableFields.CusQuestionSurname:
                    return LangConsts.Surname;
                case e_DatabaseMappableFields.CusQuestionBirth:
                    return LanguageManager.Instance[268];
                case e_DatabaseMappableFields.CusQuestionLicenseId:
                    return LanguageManager.Instance[269];
                case e_DatabaseMappableFields.CusQuestionMail:
                    return LanguageManager.Instance[3331];
                case e_DatabaseMappableFields.CusQuestionPhone:
                    return LanguageManager.Instance[3188];
                case e_DatabaseMappableFields.CusQuestionBurner1:
                    // The dealer, cast to a nullable byte, is passed to LangConsts.Burner; the two
                    // burner fields differ only by the " 1" or " 2" suffix.
                    return LangConsts.Burner((byte?)dealer) + " 1";
                case e_DatabaseMappableFields.CusQuestionBurner2:
                    return LangConsts.Burner((byte?)dealer) + " 2";
                case e_DatabaseMappableFields.CusQuestionVehicle:
                    return LanguageManager.Instance[271];
                case e_DatabaseMappableFields.CusQuestionLitersCum:
                    return LanguageManager.Instance[122];
                case e_DatabaseMappableFields.CusQuestionMjCum:
                    return LanguageManager.Instance[123];
                case e_DatabaseMappableFields.CusQuestionNotes:
                    return LanguageManager.Instance[277];
                case e_DatabaseMappableFields.CusQuestionFreq:
                    return LanguageManager.Instance[881];
                case e_DatabaseMappableFields.ActivationDate:
                    return LanguageManager.Instance[3703];
                case e_DatabaseMappableFields.DPFCusQuestionType:
                    return LanguageManager.Instance[3705];
                case e_DatabaseMappableFields.DPFCusQuestionTimeBetweenRegenerationsId:
                    return LanguageManager.Instance[3711];
                case e_DatabaseMappableFields.DPFCusQuestionSensorOk:
                    return LanguageManager.Instance[3704];
                case e_DatabaseMappableFields.DPFCusQuestionSafeMode:
                    return LanguageManager.Instance[3706];
                case e_DatabaseMappableFields.DPFCusQuestionLed:
                    return LanguageManager.Instance[3721];
                case e_DatabaseMappableFields.DPFCusQuestionLogBookCheck:
                    return LanguageManager.Instance[3722];
                case e_DatabaseMappableFields.DPFCusQuestionForcedRigenerationDone:
                    return LanguageManager.Instance[3723];
                case e_DatabaseMappableFields.DPFCusQuestionNotes:
                    return LanguageManager.Instance[3724];
                case e_DatabaseMappableFields.DateYymmdd:
                    return LanguageManager.Instance[3725];
                default:
                    return dbField.ToString();
            }
        }


    }
}
