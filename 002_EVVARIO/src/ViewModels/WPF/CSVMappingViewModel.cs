/*
 * Maps the columns of a CSV source onto database fields, previews the result and imports the
 * checked rows as customers and, for the J1 family, their sites. LoadCSV stores the file path and
 * parsing settings, and setting FamilyChoose builds the Mappings list and the columns of the
 * Examples table. An outside service then calls ProgressNotifier with a source DataTable, and
 * UdpateExampleTable evaluates every mapping for every source row into Examples. It also builds a
 * TabCustomer and a TabSito per row in hidden working columns. ImportData later saves the checked
 * rows through the memories service. Preview and import share cancellationTokenSource, the
 * counters and Examples, so FamilyChoose must be set before any preview arrives.
 */
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using EVVARIO.Models;
using EVVARIO.Services;
using mitevex.j1grpc;
using MvvmCross.Commands;
using MITEVEX.J1Comm;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using MvvmCross.Base;
using MITEVEX.Lang.Core;
using EVVARIO.Interfaces;
using DocumentFormat.OpenXml.Spreadsheet;

namespace EVVARIO.ViewModels.WPF
{
    /// <summary>
    /// Holds the state of one CSV mapping session; its Examples table is both the grid the user
    /// sees and the carrier of the objects that ImportData saves.
    /// </summary>
    public class CSVMappingViewModel : BaseContentViewModel
    {
        /// <summary>
        /// Used only by ImportData, to store each imported customer and, in J1 mode, its site.
        /// </summary>
        private readonly IMemoriesService memories;

        private string csvFileCompletePath;
        private string importLog;
        private bool importDataEnabled;
        private bool mapping;
        private bool mappingConfirmed;
        private int errorsCounter;
        private int rowsCounter;
        /// <summary>
        /// Replaced by the token passed to ProgressNotifier or by a new one in ImportData;
        /// StopImport and ViewDisappearing cancel whichever is current, and UdpateExampleTable
        /// polls it on every row.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        private bool importing;
        private bool csvPreviewMode;
        private readonly System.Collections.ObjectModel.ObservableCollection<CSVMap> mappings;
        private readonly List<string> csvFieldsForBullets;
        private DataTable examples;
        private char separator;
        private char? textQualifier;
        private bool firstRowHeader;
        /// <summary>
        /// Split in half into an opening and a closing delimiter that surround a source column name
        /// inside a mapping expression.
        /// </summary>
        private string tokenizer;
        /// <summary>
        /// Starts at -1 so that CsvFamilyChoosed stays false and no mapping columns exist until the
        /// user picks 0 or 1.
        /// </summary>
        private int familyChoose = -1;

        /// <summary>
        /// Starts in the mapping stage with an empty Examples table; its columns are only created
        /// when FamilyChoose is set.
        /// </summary>
        public CSVMappingViewModel(Microsoft.Extensions.Logging.ILoggerFactory logP, IUtilInfo util, MvvmCross.Plugin.Messenger.IMvxMessenger messenger,
            IPrefService prefs, IUIDialog dialog, MvvmCross.Navigation.IMvxNavigationService navigation, IMemoriesService memo, IVComService vcomService,
            bool showToolbar = true) : base(logP, navigation, util, messenger, prefs, dialog, vcomService, showToolbar)
        {
            memories = memo;
            this.HeaderText = LanguageManager.Instance[Tr.brwsr_add_job, false];
            this.mappings = new System.Collections.ObjectModel.ObservableCollection<CSVMap>();
            Mapping = true;
            this.importing = false;
            this.Progress = 0;
            this.csvFieldsForBullets = new List<string>();
            // The table gets a localized caption as its name but no columns yet.
            Examples = new DataTable(LanguageManager.Instance[Tr.mapping_preview, false]);
        }

        /// <summary>
        /// Cancelling here stops a running preview or import loop when the view goes away, since
        /// both loops check the token on every row.
        /// </summary>
        public override void ViewDisappearing()
        {
            base.ViewDisappearing();
            cancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// Cleared and refilled each time FamilyChoose changes to a supported family.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<CSVMap> Mappings => mappings;
        /// <summary>
        /// Refilled with the source column names whenever ProgressNotifier receives a table; the
        /// list itself raises no change notifications.
        /// </summary>
        public List<string> CSVFieldsForBullets => this.csvFieldsForBullets;

        /// <summary>
        /// The source preview datatable (data of rows) and working objects (in added columns, the customer one hidden for user)
        /// </summary>
        public DataTable Examples
        {
            get { return examples; }
            private set { examples = value; }
        }

        public string CSVFileCompletePath => this.csvFileCompletePath;

        /// <summary>
        /// Shows only the file name of the loaded file, or a localized placeholder when no path is
        /// stored.
        /// </summary>
        public string CSVFile
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(this.csvFileCompletePath))
                {
                    return Path.GetFileName(this.csvFileCompletePath);
                }
                return LanguageManager.Instance[Tr.glb_file, false];
            }
        }

        public char CSVSeparator
        {
            get { return separator; }
            private set { separator = value; }
        }

        public char? CSVTextQualifier
        {
            get { return textQualifier; }
            private set { textQualifier = value; }
        }

        public bool CSVFirstRowHeader
        {
            get { return firstRowHeader; }
            private set { firstRowHeader = value; }
        }

        public string CSVTokenizer
        {
            get { return tokenizer; }
            private set { tokenizer = value; }
        }

        /// <summary>
        /// Takes the first half of the tokenizer; with "{{}}" the opening delimiter is "{{".
        /// LoadCSV must have set a non-null tokenizer before this is read.
        /// </summary>
        public string CSVTokenizerOpen => this.CSVTokenizer.Substring(0, this.CSVTokenizer.Length / 2);

        /// <summary>
        /// Takes the second half; with "{{}}" the closing delimiter is "}}", and with "[]" the pair
        /// is "[" and "]".
        /// </summary>
        public string CSVTokenizerClose => this.CSVTokenizer.Substring(this.CSVTokenizer.Length / 2, CSVTokenizer.Length / 2);
        /// <summary>
        /// True for any non-negative family, but the FamilyChoose setter only raises its change
        /// notification for 0 and 1.
        /// </summary>
        public bool CsvFamilyChoosed => this.FamilyChoose >= 0;
        public bool CsvFileLoaded => !string.IsNullOrWhiteSpace(this.csvFileCompletePath);

        public bool CSVPreviewMode
        {
            get { return csvPreviewMode; }
            set { this.SetProperty(ref this.csvPreviewMode, value); }
        }


        public bool Mapping
        {
            get { return mapping; }
            set { this.SetProperty(ref this.mapping, value); }
        }

        public bool MappingConfirmed
        {
            get { return mappingConfirmed; }
            set { this.SetProperty(ref this.mappingConfirmed, value); }
        }
        public bool Importing
        {
            get { return importing; }
            set { this.SetProperty(ref this.importing, value); }
        }

        public string ImportLog
        {
            get { return importLog; }
            set { this.SetProperty(ref this.importLog, value); }
        }
        /// <summary>
        /// Has no field of its own; the ErrorsCounter setter raises its change notification
        /// whenever the count actually changes.
        /// </summary>
        public bool ImportLogVisible => this.ErrorsCounter > 0;
        public bool ImportDataEnabled
        {
            get { return importDataEnabled; }
            set { this.SetProperty(ref this.importDataEnabled, value); }
        }

        public int ErrorsCounter
        {
            get { return errorsCounter; }
            set { if (this.SetProperty(ref this.errorsCounter, value)) { this.RaisePropertyChanged(() => ImportLogVisible); } }
        }

        public int RowsCounter
        {
            get { return rowsCounter; }
            set { this.SetProperty(ref this.rowsCounter, value); }
        }
        public string BrowseFileTooltip
        {
            get
            {
                if (!this.CsvFileLoaded) return LanguageManager.Instance[Tr.glb_file, false];
                return LanguageManager.Instance[Tr.map_tooltip_click_change, false];
            }
        }
        /// <summary>
        /// Stores the file and parsing settings without reading any data; the separator, qualifier,
        /// header flag and tokenizer raise no notifications, so only the file-related properties
        /// are refreshed here.
        /// </summary>
        public void LoadCSV(string csvFile, char csvSeparator, char? csvTextqualifier, bool csvFirstRowHeader, string csvTokenizer)
        {
            try
            {
                // A path that does not exist is stored as null, which makes CsvFileLoaded false
                // and CSVFile fall back to the placeholder.
                csvFileCompletePath = (File.Exists(csvFile) ? csvFile : null);
                this.CSVSeparator = csvSeparator;
                this.CSVTextQualifier = csvTextqualifier;
                this.CSVFirstRowHeader = csvFirstRowHeader;
                this.CSVTokenizer = csvTokenizer;
                this.RaisePropertyChanged(() => CSVFile);
                this.RaisePropertyChanged(() => CsvFileLoaded);
                this.RaisePropertyChanged(() => BrowseFileTooltip);
                ImportLog = "";
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so the caller keeps whatever settings were
                // assigned before the exception.
                Logger.E(ex, Tr.map_load_fatal_warning);
            }
        }

        /// <summary>
        /// Called by AASW services for each attempt of mapping or import
        /// </summary>
        public void ProgressNotifier(bool previewMode, int rowIndex1based, Exception pex, int progressPercent, DataTable table, int rowErrorsCounter, bool done, CancellationTokenSource cancelToken)
        {
            try
            {


                // Import becomes available only on the final call of a non-preview attempt that
                // brought no exception; a new preview also withdraws any earlier confirmation of
                // the mapping.
                CSVPreviewMode = previewMode;
                ImportDataEnabled = pex == null && !previewMode && done;
                Mapping = previewMode;
                if (previewMode)
                {
                    MappingConfirmed = false;
                }
                // A row index of 0 or 1 marks the start of a new attempt, so the log is reset and
                // the busy state is switched on.
                if (rowIndex1based <= 1)
                {
                    // Initialize log
                    Importing = true;
                    ImportLog = "";
                }
                this.Progress = progressPercent;
                // The service's count overwrites the local one; UdpateExampleTable may then add
                // its own evaluation errors on top of it.
                this.ErrorsCounter = rowErrorsCounter;
                if (pex != null)
                {
                    // The row number is padded to five characters, so row 7 appears as "    7" and
                    // log lines stay aligned.
                    this.ImportLog += LanguageManager.Instance[Tr.map_row, false] + " " + rowIndex1based.ToString().PadLeft(5) + " " + LanguageManager.Instance[Tr.glb_error, false] + " " + Utility.Linefy(pex.Message) + Environment.NewLine;
                }

                if (done)
                {
                    // On the final call the last reported row index becomes the row total shown to
                    // the user.
                    this.RowsCounter = rowIndex1based;
                }
                // Stored before the table is processed because UdpateExampleTable reads
                // IsCancellationRequested from this field for every row.
                this.cancellationTokenSource = cancelToken;
                if (table != null)
                {
                    // The bullet list is rebuilt from scratch, so it always lists the columns of
                    // the latest source table only.
                    this.CSVFieldsForBullets.Clear();
                    foreach (DataColumn col in table.Columns)
                    {
                        CSVFieldsForBullets.Add(col.ColumnName);
                    }
                    this.UdpateExampleTable(table, previewMode);
                }
                if (done)
                {
                    Importing = false;
                }

                // The result dialog appears only once, at the end of a non-preview attempt;
                // previews and intermediate calls return here.
                if (previewMode || !done) return;
                if (pex != null)
                    this._Dialog.PromptDisplayOnMainThread(AlertMessage.ErrorNotice(LanguageManager.Instance[Tr.glb_error, false] + " " + pex.Message));
                else
                    this._Dialog.PromptDisplayOnMainThread(AlertMessage.InfoNotice(LanguageManager.Instance[Tr.map_import_done, false] + Environment.NewLine +
                        LanguageManager.Instance[Tr.map_rows, false] + " " + this.RowsCounter.ToString() + Environment.NewLine +
                        LanguageManager.Instance[Tr.map_errors, false] + " " + this.ErrorsCounter.ToString()));
            }
            catch (Exception ex)
            {
                // Also reached when UdpateExampleTable throws OperationCanceledException, so a
                // cancelled preview is logged and shown like any other error and leaves import
                // disabled.
                Logger.E(ex, Tr.map_load_notify_error);
                ImportDataEnabled = false;
                Importing = false;
                this.ImportLog += LanguageManager.Instance[Tr.glb_error, false] + " " + Utility.Linefy(ex.Message) + Environment.NewLine;
                this._Dialog.PromptDisplayOnMainThread(AlertMessage.ErrorNotice(LanguageManager.Instance[Tr.glb_error, false] + " " + ex.Message));
            }
        }



        /// <summary>
        /// Prepare the preview table (and mapped data for import) from the source data table
        /// </summary>
        /// <param name="source">Source data</param>
        /// <param name="previewMode">Preview mode</param>
        private void UdpateExampleTable(DataTable source, bool previewMode)
        {
            // Only the rows are removed; DataTable.Clear keeps the columns built by FamilyChoose,
            // so their CSVMap definitions survive between attempts.
            this.UISafe(this.ClearExamples, true);
            Logger.I(Tr.map, Tr.map_job);
            if (!previewMode)
            {
                Progress = 0;
            }
            // Incremented before use, so erow and i are 1-based row numbers matching the numbers
            // written to the log.
            int i = 0;
            foreach (DataRow row in source.Rows)
            {
                // Throws out of the loop, leaving the rows added so far in Examples.
                if (cancellationTokenSource.IsCancellationRequested) throw new OperationCanceledException();
                var erow = ++i;
                DataRow rownew;
                // Each source row gets its own new customer with one new site, named with a
                // localized default; the site is already in the customer's Sites list before any
                // field is mapped.
                TabCustomer tc = new TabCustomer();
                TabSito ts = Models.J1.J1DTOExtensions.ToTabSito(new Sito() { Nomegeneratore = LanguageManager.Instance[Tr.mapping_new_site, false] });
                tc.Sites.Add(ts);

                rownew = Examples.NewRow();
                // Copies the first two source values into the check and row-number columns, so the
                // source table is expected to start with values convertible to bool and int.
                rownew[0] = row[0];
                rownew[1] = row[1];
                if (!previewMode)
                {
                    // Update progress (if not preview)
                    int percent = (int)(100d * i) / (source.Rows.Count);
                    if (percent != this.Progress)
                    {
                        this.Progress = percent;
                        // The row counter is only refreshed when the percentage changes, so it
                        // moves in steps on large files.
                        this.RowsCounter = i;
                    }
                }

                // Starts at 4 to skip the check, row, WorkingData and WorkingSite columns; every
                // later column carries the CSVMap stored in its extended properties.
                for (int col = 4; col < Examples.Columns.Count; col++)
                {
                    CSVMap cm = Examples.Columns[col].ExtendedProperties["CSVMap"] as CSVMap;
                    // Every placeholder made of the delimiters around a source column name is
                    // replaced with that row's value; with tokenizer "{{}}", the template
                    // "{{Name}} {{Surname}}" and the values Ada and Lovelace, the text becomes
                    // "Ada Lovelace" before evaluation.
                    string ciccio = cm?.CSVColumn;
                    foreach (DataColumn item in source.Columns)
                    {
                        ciccio = ciccio?.Replace(this.CSVTokenizerOpen + item.ColumnName + this.CSVTokenizerClose, row[item].ToString());
                    }
                    // Eval turns the expanded text into the column's value; a positive error code
                    // is also a localization key and is put in front of the description.
                    rownew[col] = cm.Eval(ciccio, out var errorcode, out var errordesc);
                    if (errorcode > 0)
                    {
                        errordesc = LanguageManager.Instance[errorcode, false] + ": " + errordesc;
                    }

                    // Family 0 fills only customer fields; every other value takes the J1 path,
                    // which also fills the site.
                    if (FamilyChoose == 0)
                    {
                        this.EvalChemist(tc, rownew, cm.DatabaseColumn, col);
                    }
                    else
                    {
                        this.EvalNovo(tc, ts, rownew, cm.DatabaseColumn, col);
                    }

                    // Any evaluation error clears the row's check mark, so ImportData skips the
                    // row, and the error is counted and logged with the row number and the target
                    // field.
                    if (!String.IsNullOrEmpty(errordesc))
                    {
                        ErrorsCounter++;
                        rownew[0] = false;
                        ImportLog += LanguageManager.Instance[Tr.map_row, false] + " " + erow.ToString().PadLeft(5) +
                                     " " + LanguageManager.Instance[Tr.glb_error, false] + " " + cm.DatabaseColumn.ToString() + ": " + errordesc + Environment.NewLine;
                    }
                }
                // The row keeps the objects built above so that ImportData can save them without
                // evaluating anything again.
                rownew["WorkingData"] = tc;
                rownew["WorkingSite"] = ts;
                // Rows are added through the same UISafe wrapper used for clearing.
                this.UISafe(() => Examples.Rows.Add(rownew), true);
            }
            // After the loop the counter holds the number of source rows processed, whatever the
            // percentage steps were.
            this.RowsCounter = i;
            Logger.I(nameof(Tr.mapping_preview), Tr.map_job);
        }

        /// <summary>
        /// - for AnalyserFamily.Chemist field mapping evaluation
        /// </summary>
        private void EvalChemist(TabCustomer t, DataRow row, e_DatabaseMappableFields db, int col)
        {
            // Copies one evaluated column into the customer; fields outside this list are ignored.
            // JOB_DATE is cast directly, so its evaluated value must be a DateTime.
            switch (db)
            {
                case e_DatabaseMappableFields.JOB_DATE: t.Date = (DateTime)row[col]; break;
                // FILE ONLY
                case e_DatabaseMappableFields.FILE_ANALYSER_MODEL: t.AnalyserModel = row[col]?.ToString(); break;
                case e_DatabaseMappableFields.FILE_ANALYSER_SN: t.AnalyserSN = row[col]?.ToString(); break;
                // UNIFIED ANALYSER FIELDS
                case e_DatabaseMappableFields.OPERATOR_NAME: t.Operator = row[col]?.ToString(); break;
                case e_DatabaseMappableFields.OPERATOR_ADDRESS: t.OperatorAddress = row[col]?.ToString(); break;
                case e_DatabaseMappableFields.OPERATOR_PHONE: t.OperatorPhone = row[col]?.ToString(); break;
                case e_DatabaseMappableFields.OPERATOR_EMAIL: t.OperatorEmail = row[col]?.ToString(); break;
                case e_DatabaseMappableFields.CLIENT_FIRSTNAME: t.Name = row[col]?.ToString(); break;
                case e_DatabaseMappableFields.CLIENT_LASTNAME: t.Surname = row[col]?.ToString(); break;
                case e_DatabaseMappableFields.CLIENT_ADDRESS: t.Address = row[col]?.ToString(); break;
                case e_DatabaseMappableFields.CLIENT_PHONE: t.Phone = row[col]?.ToString(); break;
                case e_DatabaseMappableFields.CLIENT_EMAIL: t.Email = row[col]?.ToString(); break;
                case e_DatabaseMappableFields.SITE_NAME: t.SiteName = row[col]?.ToString(); break;
                case e_DatabaseMappableFields.BOILER_NAME: t.Boiler = row[col]?.ToString(); break;
                case e_DatabaseMappableFields.BOILER_ADDRESS: t.BoilerAddress = row[col]?.ToString(); break;
                case e_DatabaseMappableFields.BOILER_PHONE: t.BoilerPhone = row[col]?.ToString(); break;
                case e_DatabaseMappableFields.JOB_NOTES: t.Notes = row[col]?.ToString(); break;
                default: return;
            }
        }

        /// <summary>
        /// - for AnalyserFamily.J1 field mapping evaluation
        /// </summary>
        private void EvalNovo(TabCustomer t, TabSito sito, DataRow row, e_DatabaseMappableFields db, int col)
        {
            // Marks the customer as J1 on every call; site-related fields go to the site object,
            // and customer fields go to the customer.
            t.Family = e_AnalyzerType.J1;
            switch (db)
            {
                // Unified analyser fields
                case e_DatabaseMappableFields.JOB_DATE: t.Date = (DateTime)row[col]; break;
                // FILE ONLY
                case e_DatabaseMappableFields.FILE_ANALYSER_MODEL: t.AnalyserModel = row[col]?.ToString(); break;
                case e_DatabaseMappableFields.FILE_ANALYSER_SN: t.AnalyserSN = row[col]?.ToString(); break;
                // J1
                case e_DatabaseMappableFields.SITE_CODEGENERATOR: sito.Tag = row[col]?.ToString(); break;
                case e_DatabaseMappableFields.SITE_CODEDEALER: sito.Manufacturer = row[col]?.ToString(); break;
                case e_DatabaseMappableFields.BOILER_MODEL: sito.Model = row[col]?.ToString(); break;
                case e_DatabaseMappableFields.BOILER_SN: sito.SerialNumber = row[col]?.ToString(); break;
                case e_DatabaseMappableFields.SITE_TECHNICIAN_CODE: sito.Notes = row[col]?.ToString(); break;

                // Customer
                case e_DatabaseMappableFields.OBJECT_NAME: t.Name = row[col]?.ToString(); break; // NAME = first name
                case e_DatabaseMappableFields.OBJECT_CONTACT: t.Contact = row[col]?.ToString(); break;
                case e_DatabaseMappableFields.CLIENT_ADDRESS: t.Address = row[col]?.ToString(); break;
                case e_DatabaseMappableFields.OBJECT_CITY: t.City = row[col]?.ToString(); break;
                case e_DatabaseMappableFields.OBJECT_STATEPROVINCE: t.StateProvince = row[col]?.ToString(); break;
                case e_DatabaseMappableFields.OBJECT_ZIP: t.Zip = row[col]?.ToString(); break;
                case e_DatabaseMappableFields.OBJECT_COUNTRY: t.Country = row[col]?.ToString(); break;
                case e_DatabaseMappableFields.CLIENT_PHONE: t.Phone = row[col]?.ToString(); break;
                case e_DatabaseMappableFields.CLIENT_EMAIL: t.Email = row[col]?.ToString(); break;
                case e_DatabaseMappableFields.JOB_NOTES: t.Notes = row[col]?.ToString(); break;
                default: return;
            }
        }
        /// <summary>
        /// Mapping properties
        /// </summary>
        public IMvxCommand<int> SelectCommand => new MvxCommand<int>(this.Select);
        /// <summary>
        /// Each get returns a new command instance bound to the same handler.
        /// </summary>
        public IMvxCommand ImportDataCommand => new MvxCommand(this.ImportData);
        public IMvxCommand StopImportCommand => new MvxCommand(this.StopImport);

        /// <summary>
        /// - If 0 = chemist mode
        /// - If 1 = novo mode
        /// - If greater or lesser = unsupported choices and this could help view
        /// </summary>
        public int FamilyChoose
        {
            get { return this.familyChoose; }
            set
            {
                // Only a real change of value passes; 0 and 1 raise the dependent notifications
                // and rebuild everything, and any other value is stored without rebuilding,
                // leaving the previous columns in place.
                if (this.SetProperty(ref this.familyChoose, value))
                {
                    switch (FamilyChoose)
                    {
                        case 0:
                            this.RaisePropertyChanged(() => CsvFamilyChoosed);
                            this.RaisePropertyChanged(() => FamilyChooseLabel);
                            break;
                        case 1:
                            this.RaisePropertyChanged(() => CsvFamilyChoosed);
                            this.RaisePropertyChanged(() => FamilyChooseLabel);
                            break;
                        default:
                            return;
                    }
                    // The column order set here is the layout that UdpateExampleTable relies on:
                    // check, row number, WorkingData, WorkingSite, then one column per mappable
                    // field.
                    this.Mappings.Clear();
                    Examples.Columns.Clear();
                    Examples.Columns.Add(LanguageManager.Instance[Tr.mapping_inside_preview, false], typeof(bool));
                    Examples.Columns.Add(LanguageManager.Instance[Tr.glb_row, false], typeof(int));
                    Examples.Columns.Add("WorkingData", typeof(TabCustomer)).ColumnMapping = MappingType.Hidden;
                    Examples.Columns.Add("WorkingSite", typeof(TabSito));
                    foreach (e_DatabaseMappableFields item in Enum.GetValues(typeof(e_DatabaseMappableFields)))
                    {
                        // A field gets a mapping and a column only if it belongs to the chosen
                        // family, in enumeration order.
                        if ((item.ChemistMode() && FamilyChoose == 0) || (item.J1Mode() && FamilyChoose == 1))
                        {
                            // Each mapping starts with an empty expression that the user fills in;
                            // the column definition comes from the mapping itself.
                            CSVMap cm = new CSVMap(this.DealerOrLocale, item, "");
                            Mappings.Add(cm);
                            Examples.Columns.Add(cm.GetColumnDefinition());
                        }
                    }
                }
            }
        }
        public string FamilyChooseTooltip => LanguageManager.Instance[Tr.map_tooltip_family, false];
        public string FamilyChooseLabel
        {
            get
            {
                // Any family other than 0 or 1 has an empty label.
                switch (FamilyChoose)
                {
                    case 0: return LanguageManager.Instance[Tr.glb_family_chemist, false];
                    case 1: return LanguageManager.Instance[Tr.glb_family_novo, false];
                    default: return "";
                }
            }
        }

        private void ClearExamples()
        {
            // Removes all rows but keeps the columns and their mapping definitions.
            Examples.Clear();
        }

        /// <summary>
        /// Select action handler (checks or unchecks all rows for import)
        /// </summary>
        /// <param name="index">0 unchecks all rows, any other value checks them</param>
        private async void Select(int index)
        {
            try
            {
                // Index 0 clears every check box and any other index sets them all, including rows
                // unchecked because of errors.
                foreach (DataRow row in Examples.Rows)
                {
                    row[0] = index != 0;
                }
            }
            catch (Exception ex)
            {
                Logger.E(ex, "Failed to select rows");
                await this.PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[Tr.glb_error, false], ex.Message, LanguageManager.Instance[Tr.glb_ok, false], false));
            }
        }

        /// <summary>
        /// Import action handler
        /// </summary>
        private async void ImportData()
        {
            try
            {
                // A new source is made for each import so that StopImport cancels this run and not
                // an earlier preview.
                CancellationTokenSource cancelToken = new CancellationTokenSource();
                this.cancellationTokenSource = cancelToken;
                this.Importing = true;
                this.Mapping = false;
                this.ImportLog = "";
                Progress = 0;
                int imported = 0;
                Logger.I(Tr.import, Tr.map_job);
                for (int i = 0; i < Examples.Rows.Count; i++)
                {
                    cancelToken.Token.ThrowIfCancellationRequested();
                    // Measured before the row is handled: row 0 of 200 gives 0, raised to 1, and
                    // row 50 gives 25; 100 is only set after the loop.
                    var progress = (int)((((double)i) * 100) / Examples.Rows.Count);
                    if (progress < 1) progress = 1;
                    if (progress != Progress)
                    {
                        Progress = progress;
                        // The counter shows rows imported so far, not rows scanned.
                        this.RowsCounter = imported;
                        Logger.I(Tr.loop + i + Tr.of + Progress + Tr.percent, Tr.map_job);
                    }
                    // Only rows whose first column holds true are saved; unchecked rows and rows
                    // with evaluation errors are skipped.
                    if (Examples.Rows[i][0] is bool selected && selected)
                    {
                        TabCustomer tc = Examples.Rows[i]["WorkingData"] as TabCustomer;
                        // The customer is saved first because the site's owner is taken from
                        // tc.Id, which must have a value by the time the site is saved.
                        await memories.SaveCustomer(tc); // For each customer save customer info
                        // In chemist mode only the customer is saved, and the working site object
                        // is left unused.
                        if (FamilyChoose == 1)
                        {                       // Novo site-relation mode:
                            if (Examples.Rows[i]["WorkingSite"] is TabSito ts)
                            {
                                ts.Customer = tc.Id.Value;  // Force site owner
                                await memories.SaveSito(ts);      // Save site
                            }
                        }
                        imported++;
                        tc = null;
                    }
                }
                Logger.I(Tr.mapping_tot_rows + imported, Tr.map_job);
                Progress = 100;
                this.RowsCounter = imported;
                await this.PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[Tr.glb_job_done, false], LanguageManager.Instance[Tr.glb_import_done, false] + "," + Environment.NewLine + LanguageManager.Instance[Tr.map_rows, false] + " " + imported.ToString(), LanguageManager.Instance[Tr.glb_ok, false], false));
                // After the summary dialog, this view closes and the archive view opens.
                await NavigationService.Close(this);
                await NavigateTo<AnalysisArchiveViewModel>();
            }
            catch (OperationCanceledException)
            {
                // Cancellation shows no dialog, and rows saved before it are not undone here.
                Logger.W(Tr.import_cancelled, Tr.map_job);
            }
            catch (Exception ex)
            {
                Logger.E(ex, Tr.fail_to_map_import);
                await this.PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[Tr.glb_error, false], ex.Message, LanguageManager.Instance[Tr.glb_ok, false], false));
            }
            finally
            {
                // Runs on success, cancellation and failure alike, so the busy state always ends.
                Importing = false;
            }
        }

        private void StopImport()
        {
            try
            {
                // Cancels the token from the latest preview or import; when none has been set,
                // nothing happens.
                cancellationTokenSource?.Cancel();
            }
            catch (Exception ex)
            {
                Logger.E(ex, Tr.fail_to_stop_map_import);
            }
        }

        /// <summary>
        /// CSV archive import mode (0 - Chemist, 1 - Novo)
        /// </summary>
        public enum e_CSVArchiveMode
        {
            Chemist = 0,
            Novo = 1
        }
    }
}
