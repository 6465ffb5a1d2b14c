/*
 * Turns a list of customer memories into a report file on disk and returns its path, passing the
 * MIME type back through the out parameter. A report creator and MIME type are chosen from the
 * format. Report data is then gathered per memory through a QR or per-family report manager. That
 * data goes to either the QR or the plain export call. When the export yields several files, they
 * are zipped beside completePath, the loose files are deleted and the archive path is returned.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Report;
using System.IO.Compression;
using System.IO;
using EVVARIO.Report;

namespace EVVARIO.Services
{
    public class ReportService : IReportService
    {
        /// <summary>
        /// Resolved from the IoC container on every access rather than cached, so the Hrf case uses
        /// whatever creator is registered when the report is generated.
        /// </summary>
        private IReportCreator CreatorInstance => MvvmCross.Mvx.IoCProvider.Resolve<IReportCreator>();

        public string GenerateReport(List<Models.TabCustomer> memories, string completePath,
            AnalyzerReportType reportFormat, ReportSettings reportSettings, out string mime)
        {
            IReportCreator creator;
            // Every case sets both creator and mime; an unknown format throws before any memory is
            // read.
            switch (reportFormat)
            {
                case AnalyzerReportType.Hrf:
                    creator = CreatorInstance;
                    mime = @"application/vnd.telrelin.data.pck.txt";
                    break;
                case AnalyzerReportType.Csv:
                    creator = CSVReportCreator.Instance;
                    mime = @"application/vnd.telrelin.data.csv";
                    break;
                case AnalyzerReportType.Xml:
                    creator = XMLReportCreator.Instance;
                    mime = @"application/vnd.telrelin.data.xml";
                    break;
                case AnalyzerReportType.Ade:
                    creator = new AdEReportCreator(Functions.Constants.AdeTemplateGenerate);
                    mime = @"application/vnd.telrelin.data.pdf";
                    break;
                default:
                    throw new Exception(@"Invalid type selection val:" + reportFormat);
            }



            var data = new List<ReportData>();
            foreach (var memory in memories)
            {
                // A QR sample takes precedence over the family check. The J1 branch reads only the
                // first site, its first intervention and that intervention's samples, and First
                // throws if any of those collections is empty.
                if (memory.HasQrSample)
                {
                    using (var rm = ReportManager.QrFactory(Functions.PrefProvider.Instance.DealerLastRemember))
                        data.AddRange(memory.PrintGenerationChemist(rm));
                }
                else if (memory.Family == e_AnalyzerType.J1)
                {
                    data.AddRange(memory.PrintGenerationJ1(memory.Sites.First(), memory.Sites.First().Interventi.First(),
                        memory.Sites.First().Interventi.First().Samples));
                }
                else
                {
                    // Each report manager is disposed as soon as that memory's data has been
                    // added.
                    using (var rm = ReportManager.Factory(memory.Family, Functions.PrefProvider.Instance.DealerLastRemember))
                    {
                        data.AddRange(memory.PrintGenerationChemist(rm));
                    }
                }
            }

            List<string> results = null;
            // If even one entry is flagged Qr, the whole list goes through ExportDataQr inside a
            // QR manager scope that lasts for the export.
            if (data.Count(qs => qs.Qr) > 0)
            {
                using (ReportManager.QrFactory(Functions.PrefProvider.Instance.DealerLastRemember))
                {
                    // An empty data list, for example from an empty memories list, returns null
                    // without exporting.
                    if (data?.Count > 0)
                        results = creator.ExportDataQr(data, completePath, reportSettings);
                    else
                        return null;
                }
            }
            else
            {
                if (data?.Count > 0)
                    results = creator.ExportData(data, completePath, reportSettings);
                else
                    return null;
            }

            if (results?.Count > 1)
            {
                var target = Path.ChangeExtension(completePath, @".zip");
                // ZipFile.Open in Create mode fails on an existing file, so a leftover archive is
                // removed first.
                if (File.Exists(target))
                    File.Delete(target);
                // Example: results of a.csv and b.csv with completePath report.csv produce
                // report.zip holding both files under their bare names.
                using (var archive = ZipFile.Open(target, ZipArchiveMode.Create))
                {
                    foreach (var file in results)
                    {
                        archive.CreateEntryFromFile(file, Path.GetFileName(file), CompressionLevel.Optimal);
                    }
                }
                // Sources are deleted only after the archive has been disposed and written.
                foreach (var file in results)
                {
                    if (File.Exists(file))
                        File.Delete(file);
                }

                mime = @"application/vnd.telrelin.data.xml";
                return target;
            }

            // A single exported file is returned as is; null or empty results give null.
            return results != null && results.Count != 0 ? results.First() : null;
        }
    }
}
