/*
 * Generates analyzer reports for a list of customer records and hands the resulting file to the
 * registered IShare service. ShareReportAsync picks file locations through Windows folder or save
 * dialogs, depending on the split strategy in the settings. It calls IReportService.GenerateReport
 * once per file or once for the whole list and returns a status code: 0 when it finishes, 1 when a
 * single file would mix families, 2 when a dialog yields no path, 3 when generation fails and 256
 * for an unknown strategy. Both services are looked up in the MvvmCross container on every access.
 */
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Report;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Report;
using EVVARIO.Services;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using System.Windows.Forms;
using Microsoft.Win32;
using EVVARIO.Functions;
using MITEVEX.WPF;

namespace SYBENO.Interfaces
{
    public class ShareServiceW10 : IShareService
    {
        private IReportService reportService { get => Mvx.IoCProvider.Resolve<IReportService>(); }
        private IShare share { get => Mvx.IoCProvider.Resolve<IShare>(); }

        /// <summary>
        /// An empty list throws from First before anything is logged or generated. Only the path of
        /// the last generated report is shared.
        /// </summary>
        public async Task<Int32> ShareReportAsync(List<TabCustomer> memories, AnalyzerReportType reportFormat, ReportSettings reportSettings)
        {
            // The extension is the lowercased enum name, so a value named Csv would give csv;
            // Default maps to Constants.PDF instead.
            String reportExtension = reportFormat.ToString().ToLowerInvariant();
            if (reportFormat == AnalyzerReportType.Default)
            {
                reportExtension = Constants.PDF;
            }

            var family = memories.First().Family;
            Log("Generating reports for " + memories.Count + " " + family + "s using the strategy \"" + reportSettings.FileSplitStrategy + "\"");
            String reportPath = null;
            switch (reportSettings.FileSplitStrategy)
            {
                case AnalyzerReportFileCreationType.MultipleFiles:
                    // Several records are written into one chosen folder with one file each, while
                    // a lone record gets a save dialog so its file name can be edited.
                    if (memories.Count > 1)
                    {
                        var directory = SelectDirectory();
                        if (String.IsNullOrEmpty(directory))
                        {
                            LogError("Multiple files generation failed: provided empty directory");
                            return 2;
                        }
                        else
                        {
                            reportPath = "";
                            foreach (var memory in memories)
                            {
                                // Site and intervention go into the file name only when there is
                                // exactly one of each; otherwise null is passed and ToFileName
                                // builds the name without them.
                                var firstSite = (memory.Sites.Count == 1) ? memory.Sites.First() : null;
                                var firstSiteIntervention = (firstSite?.Interventi.Count == 1) ? firstSite.Interventi.First() : null;
                                var memoryFileName = memory.ToFileName(firstSite, firstSiteIntervention);
                                var reportFilePath = Path.Combine(directory, memoryFileName + Constants.DOT + reportExtension);
                                reportPath = reportService.GenerateReport(new List<TabCustomer> { memory }, reportFilePath, reportFormat, reportSettings, out String languageCode);
                                // A failed file is only logged and the loop goes on, unlike the
                                // single-record branches, which return 3. reportPath then holds
                                // the last result, possibly empty, and the final check skips
                                // sharing a blank path.
                                if (String.IsNullOrEmpty(reportPath))
                                {
                                    LogError("Failed to save memory \"" + reportFilePath + "\"");
                                }
                            }
                            // This break leaves the switch directly; the break at the end of the
                            // case serves the single-record branch.
                            break;
                        }
                    }
                    else
                    {
                        var firstMemory = memories.First();
                        var firstMemorySite = (firstMemory.Sites.Count == 1) ? firstMemory.Sites.First() : null;
                        var firstMemorySiteIntervention = (firstMemorySite?.Interventi.Count == 1) ? firstMemorySite.Interventi.First() : null;
                        var memoryFileName = firstMemory.ToFileName(firstMemorySite, firstMemorySiteIntervention);
                        // A cancelled save dialog returns null, which ends the method with code 2.
                        var reportFilePath = SelectFilePath(memoryFileName, reportExtension);

                        if (String.IsNullOrEmpty(reportFilePath))
                        {
                            LogError("Multiple files generation failed: provided empty report file path");
                            return 2;
                        }

                        reportPath = reportService.GenerateReport(new List<TabCustomer> { memories.First() }, reportFilePath, reportFormat, reportSettings, out String languageCode);
                        if (String.IsNullOrEmpty(reportPath))
                        {
                            LogError("Failed to save memory \"" + reportFilePath + "\"");
                            return 3;
                        }
                    }
                    break;
                case AnalyzerReportFileCreationType.SingleFile:
                    foreach (var memory in memories)
                    {
                        // Every record must match the first record's family or the method returns
                        // 1 before any dialog opens; the MultipleFiles strategy makes no such
                        // check.
                        if (memory.Family != family)
                        {
                            LogError("Single file generation failed: multiple families selected, expected just one");
                            return 1;
                        }
                    }
                    if (memories.Count == 1)
                    {
                        var singleMemory = memories[0];
                        var singleMemorySite = (singleMemory.Sites.Count == 1) ? singleMemory.Sites[0] : null;
                        var singleMemorySiteIntervention = (singleMemorySite?.Interventi.Count == 1) ? singleMemorySite.Interventi.First() : null;
                        var memoryFileName = singleMemory.ToFileName(singleMemorySite, singleMemorySiteIntervention);
                        var singleMemoryReportFilePath = SelectFilePath(memoryFileName, reportExtension);
                        if (String.IsNullOrEmpty(singleMemoryReportFilePath))
                        {
                            LogError("Single memory generation failed: provided empty report file path");
                            return 2;
                        }
                        else
                        {
                            reportPath = reportService.GenerateReport(memories, singleMemoryReportFilePath, reportFormat, reportSettings, out String languageCode);
                            if (String.IsNullOrEmpty(reportPath))
                            {
                                LogError("Failed to save memory \"" + singleMemoryReportFilePath + "\"");
                                return 3;
                            }
                        }
                    }
                    else
                    {
                        // With several records, the first record's site is kept in the name only
                        // when every record has the first record's Id and, if that record has
                        // exactly one site, the same first-site Id. For example, two records A
                        // with site S give a name with S, while A and B give A's name plus
                        // Constants.UNDERSCORE and the localized SYS_SITE text.
                        var sameSites = true;
                        var firstMemory = memories[0];
                        var firstMemorySite = (firstMemory.Sites.Count == 1) ? firstMemory.Sites[0] : null;
                        for (Int32 i = 1; i < memories.Count; i++)
                        {
                            // FirstOrDefault makes a later record with no sites yield null instead
                            // of throwing.
                            if (firstMemory.Id != memories[i].Id || (firstMemorySite != null && firstMemorySite.Id != memories[i].Sites.FirstOrDefault()?.Id))
                            {
                                sameSites = false;
                                break;
                            }
                        }

                        String memoryFileName;
                        if (sameSites)
                        {
                            memoryFileName = firstMemory.ToFileName(firstMemorySite, null);
                        }
                        else
                        {
                            memoryFileName = firstMemory.ToFileName(null, null) + Constants.UNDERSCORE + LanguageManager.Instance[LangIndex.SYS_SITE];
                        }

                        // Several records in one file use a folder dialog with the computed name
                        // instead of a save dialog; cancelling returns code 2.
                        var singleMemoryReportDirectoryPath = SelectDirectory();
                        if (String.IsNullOrEmpty(singleMemoryReportDirectoryPath))
                        {
                            LogError("Single memory generation failed: provided empty report directory");
                            return 2;
                        }
                        else
                        {
                            var singleMemoryReportFilePath = Path.Combine(singleMemoryReportDirectoryPath, memoryFileName + Constants.DOT + reportExtension);
                            reportPath = reportService.GenerateReport(memories, singleMemoryReportFilePath, reportFormat, reportSettings, out String languageCode);
                            if (String.IsNullOrEmpty(reportPath))
                            {
                                LogError("Failed to save memory \"" + singleMemoryReportFilePath + "\"");
                                return 3;
                            }
                        }
                    }
                    break;
                default:
                    LogError("Failed to save report \"" + reportSettings.FileSplitStrategy + "\": unknown report split strategy");
                    return 256;
            }

            // Only a non-blank path is passed to IShare, with no content type, and the method then
            // returns 0.
            if (!String.IsNullOrWhiteSpace(reportPath))
            {
                await share.Share(reportPath, null);
            }

            return 0;
        }

        /// <summary>
        /// Shows a Windows Forms folder picker and returns its path only on OK; cancelling or any
        /// other result gives null. The dialog is disposed on both paths.
        /// </summary>
        private String SelectDirectory()
        {
            using (var dialog = new FolderBrowserDialog())
            {
                DialogResult result = dialog.ShowDialog();
                if (result == DialogResult.OK)
                {
                    return dialog.SelectedPath;
                }
            }

            return null;
        }

        /// <summary>
        /// Opens a WPF save dialog filtered to the report extension, so pdf would give the filter
        /// PDF|*.pdf. The file name is prefilled as the sanitized name plus Constants.DOT and the
        /// extension. It returns the chosen path, or null when ShowDialog gives false or null.
        /// </summary>
        private String SelectFilePath(String filePath, String reportExtension)
        {
            //--- Create SaveFileDialog with specific filter
            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                Filter = reportExtension.ToUpperInvariant() + "|*." + reportExtension
            };

            //--- Set the selected file
            dialog.FileName = Utility.SafeFileName(filePath) + Constants.DOT + reportExtension;

            //--- Display dialog
            if (true == dialog.ShowDialog())
            {
                return dialog.FileName;
            }

            return null;
        }

        /// <summary>
        /// CallerMemberName fills callerName with the calling member's name, such as
        /// ShareReportAsync, which is joined to the text by Constants.SPACE and logged at info
        /// level under the app tag.
        /// </summary>
        private void Log(String text, [System.Runtime.CompilerServices.CallerMemberName] String callerName = "SHAREW_I")
        {
            Logger.I(callerName + Constants.SPACE + text, Constants.APP_LOG_TAG);
        }

        private void LogError(String text, [System.Runtime.CompilerServices.CallerMemberName] String callerName = "SHAREW_I")
        {
            // Uses the same prefixing as Log, but logs at error level with no exception attached.
            Logger.E(callerName + Constants.SPACE + text, null, Constants.APP_LOG_TAG);
        }
    }
}
