/*
 * Drives the CSV import screen through ScreenSetup and its presenter. The test navigates to the
 * left menu, runs its CSV import command and waits for the mapping view model. It then loads a
 * file, maps two columns, runs the loader's check twice, imports, and reads the memories back.
 * Each test uses its own temp directory, which Dispose removes.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using EVVARIO.Models;
using EVVARIO.Services;
using EVVARIO.ViewModels;
using EVVARIO.ViewModels.WPF;
using MITEVEX.WPF.CSV;
using MvvmCross;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The CSV import screen (left menu, CSV import) as 003's CSVMappingView drives it: the file loaded with the loader of 016, the mapping, the import.
    /// </summary>
    [Collection("Screens")]
    public class CsvImportTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "CsvImportTests_" + Guid.NewGuid().ToString("N"));
        private readonly ScreenSetup _setup;

        public CsvImportTests()
        {
            _setup = new ScreenSetup(_dir);
            _setup.Initialize();
        }

        public void Dispose()
        {
            try { Directory.Delete(_dir, true); } catch { }
        }

        [Fact]
        public async Task CsvOfTwoCustomers_MappedAndImported_AreInTheMemories()
        {
            string csv = Path.Combine(Directory.CreateDirectory(_dir).FullName, "customers.csv");
            // A header line, a quoted address that contains a comma, a plain row, and a row with
            // only a name. Only the two full rows must end up in the memories, with the comma kept
            // inside the address.
            File.WriteAllLines(csv, new[] { "Name,Address", "Mario,\"Via Roma 1, Milano\"", "Anna,Via Po 2", "Luca" });
            await Mvx.IoCProvider.Resolve<MvvmCross.Navigation.IMvxNavigationService>().Navigate<LeftMenuViewModel>();
            _setup.Presenter.Top<LeftMenuViewModel>().CSVImportCommand.Execute(null);
            var map = await ScreenTests.Until(() => _setup.Presenter.Top<CSVMappingViewModel>(), v => v != null);
            // Comma delimiter, double-quote quoting and a header row. The last argument is passed
            // as written.
            map.LoadCSV(csv, ',', '"', true, "{}"); // what the CSV loader dialog (016's frmCsvLoader) hands over
            map.FamilyChoose = 0;
            // Columns are named by their header text in braces.
            map.Mappings.Single(m => m.DatabaseColumn == e_DatabaseMappableFields.CLIENT_FIRSTNAME).CSVColumn = "{Name}";
            map.Mappings.Single(m => m.DatabaseColumn == e_DatabaseMappableFields.CLIENT_ADDRESS).CSVColumn = "{Address}";

            // Each loader reports through map.ProgressNotifier. Running it twice and still finding
            // a single log line shows the log is cleared on each run.
            new CsvExcelLoader(csv, ',', '"', false, true, map.ProgressNotifier); // the check button
            new CsvExcelLoader(csv, ',', '"', false, true, map.ProgressNotifier); // and again: the log starts anew
            Assert.True(map.ImportDataEnabled, map.ImportLog);
            // The one log line is for the "Luca" row with its single field, and import must stay
            // enabled despite it.
            Assert.Single(map.ImportLog.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries)); // the row of one field
            map.ImportDataCommand.Execute(null);

            // The import ends on the archive screen. Waiting for that screen makes sure the import
            // has finished before the memories are read.
            Assert.NotNull(await ScreenTests.Until(() => _setup.Presenter.Top<AnalysisArchiveViewModel>(), v => v != null));
            var memories = await Mvx.IoCProvider.Resolve<IMemoriesService>().GetAllMemories();
            // Sorted, so the check does not depend on the order the memories come back in.
            Assert.Equal(new[] { "Anna|Via Po 2", "Mario|Via Roma 1, Milano" }, memories.Select(m => m.Name + "|" + m.Address).OrderBy(s => s));
        }
    }
}
