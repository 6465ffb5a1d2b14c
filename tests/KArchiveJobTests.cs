/*
 * Drives a paired K0 analyzer through the program's view models: pairing through ScreenTests,
 * navigating with Nav, and taking the top screen from the presenter. Archived imports every memory
 * the analyzer offers and waits until the archive lists at least two; the archive tests then
 * print, delete, or edit and upload one of them. Effects are checked on the analyzer side under
 * its Lock, or in the memories database. Commands run without being awaited, so results are polled
 * with Until rather than waited for with fixed delays.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AASW08_Lib.Core.Data.Analyzer;
using EVVARIO.Models;
using EVVARIO.Services;
using EVVARIO.ViewModels;
using MvvmCross;
using Xunit;
using static Tests.ScreenTests;
using K0Analysis = AASW08_Lib.Core.K0.Data.Analyzer.ANALYSIS_LIST_ENUM;
using K0Report = AASW08_Lib.Core.K0.Data.Analyzer.REPORT_LIST_ENUM;

namespace Tests
{
    /// <summary>
    /// The K analyzer's print, archive and measure list jobs through the program's screens (ScreenTests' setup) against the K stand-in.
    /// </summary>
    [Collection("Screens")]
    public class KArchiveJobTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own ScreenTests, built on the shared server fixture and disposed
        /// after the test.
        /// </summary>
        private readonly ScreenTests _screens;

        public KArchiveJobTests(AccountServerFixture server) => _screens = new ScreenTests(server);

        public void Dispose() => _screens.Dispose();

        /// <summary>
        /// Resolved from the static IoC on each use, so it follows the container that the current
        /// ScreenTests set up.
        /// </summary>
        private static IMemoriesService Memories => Mvx.IoCProvider.Resolve<IMemoriesService>();

        /// <summary>
        /// The K0's memories imported into the archive, which then lists them.
        /// </summary>
        private async Task<AnalysisArchiveViewModel> Archived()
        {
            await _screens.Pair(e_AnalyzerType.K0);
            await Nav.Navigate<AnalysesImportViewModel, AnalysesImportInfo>(new AnalysesImportInfo(false, null));
            var import = _screens._setup.Presenter.Top<AnalysesImportViewModel>();
            // The import list fills asynchronously; the test waits for both memories before
            // selecting them.
            await Until(() => import.Recs.Count, c => c >= 2);
            // Every listed memory is selected, so the import brings in all of them.
            foreach (var rec in import.Recs.ToList())
                import.MemoriesSelected.Add(rec);
            import.ImportCommand.Execute();
            // The import navigates to the archive. The archive is returned only once it shows at
            // least the two imported memories.
            return await Until(() => _screens._setup.Presenter.Top<AnalysisArchiveViewModel>(), v => v != null && v.Analyses.Count >= 2);
        }

        [Fact]
        public async Task Print_FromTheAnalysisScreen_ReachesTheAnalyzer_AndTheAnalysisGoesOn()
        {
            await _screens.Pair(e_AnalyzerType.K0);
            await Nav.Navigate<AnalysisViewModel, AnalysisViewModelParameter>(new AnalysisViewModelParameter());
            var analysis = _screens._setup.Presenter.Top<AnalysisViewModel>();
            // Printing waits until live measures have arrived on the analysis screen.
            await Until(() => analysis.Measures.Count, c => c > 0);

            analysis.PrintCommand.Execute(null);

            // Prints are copied under the analyzer's Lock, the same lock the device side uses.
            // Exactly one print must have arrived.
            Assert.Single(await Until(() => { lock (_screens._device.Analyzer.Lock) return _screens.Kx.Prints.ToList(); }, p => p.Count > 0));
            // After the print the session is back in the Snap stage, which shows the analysis goes
            // on.
            Assert.Equal(e_SessionStage.Snap, await Until(() => _screens.Session.Stage, s => s == e_SessionStage.Snap));
        }

        [Fact]
        public async Task ArchivedMemory_Printed_ByTheAnalyzer_AndTheSessionPingsAgain()
        {
            var archive = await Archived();

            archive.PrintCommand.Execute(archive.Analyses.Single(m => m.Name == "ACME Ltd"));

            // The print names a memory number, and that number is matched to the analyzer's memory
            // to check which client was printed.
            var print = Assert.Single(await Until(() => { lock (_screens._device.Analyzer.Lock) return _screens.Kx.Prints.ToList(); }, p => p.Count > 0));
            lock (_screens._device.Analyzer.Lock)
                Assert.Equal("ACME Ltd", _screens._device.Analyzer.Memories.Single(m => m.Number == print.Memory).Client);
            // Printed from the archive, with no analysis running, the session returns to pinging
            // rather than to snapshots.
            Assert.Equal(e_SessionStage.Pinging, await Until(() => _screens.Session.Stage, s => s == e_SessionStage.Pinging));
        }

        [Fact]
        public async Task ArchivedMemoryDeleted_LeavesNeitherItNorItsSamples()
        {
            var archive = await Archived();
            var memory = archive.Analyses.Single(m => m.Name == "ACME Ltd");
            // This precondition shows the memory has samples, so their absence afterwards proves
            // the delete removed them too.
            Assert.NotEmpty((await Memories.GetMemoryAndSamples(memory.Id.Value)).Samples);

            await archive.DeleteCommand.ExecuteAsync(memory);

            Assert.DoesNotContain(await Memories.GetAllMemories(), m => m.Id == memory.Id);
            // A fresh repository on the same directory reads the stored samples directly,
            // bypassing the memories service.
            var repository = new EVVARIO.Repositories.MemoriesRepository(new SessionDoubles.TestSave(_screens._dir));
            Assert.Empty(await repository.GetSamplesBySlot(memory.Id));
        }

        [Fact]
        public async Task EditedMemory_UploadedFromTheArchive_IsStoredByTheAnalyzer()
        {
            var archive = await Archived();
            var memory = archive.Analyses.Single(m => m.Name == "Smith house");
            await Nav.Navigate<AnalysisEditViewModel, AnalysisEditInfo>(new AnalysisEditInfo(memory.Id.Value, true, false, false));
            var edit = _screens._setup.Presenter.Top<AnalysisEditViewModel>();
            // The slot name loads asynchronously; waiting for it means the rename starts from the
            // stored memory.
            await Until(() => edit.SlotName, n => n == "Smith house");
            edit.SlotName = "Jones house";
            await edit.SaveCommand.ExecuteAsync(false);
            // The memory is picked again from the archive's list by its id after the save, then
            // selected for upload.
            archive.MemoriesSelected.Add(archive.Analyses.Single(m => m.Id == memory.Id));

            archive.UploadSelectedMemoriesCommand.Execute(null);

            // The memory is found on the analyzer by its new name. Its two O2 values show that its
            // samples went with it.
            var stored = await Until(() => { lock (_screens._device.Analyzer.Lock) return _screens._device.Analyzer.Memories.FirstOrDefault(m => m.Client == "Jones house"); }, m => m != null);
            Assert.NotNull(stored);
            Assert.Equal(new[] { 6.2m, 6.0m }, stored.Samples.Select(s => s.O2));
        }

        [Fact]
        public async Task K0MeasureList_Saved_IsReadBackFromTheAnalyzer()
        {
            await _screens.Pair(e_AnalyzerType.K0);
            await Nav.Navigate<EVVARIO.ViewModels.WPF.K0.MeasuresListViewModel>();
            var list = _screens._setup.Presenter.Top<EVVARIO.ViewModels.WPF.K0.MeasuresListViewModel>();
            await Until(() => list.Scontrino1, r => r == "Service centre"); // the headers are read in Initialize, not awaited by the navigation
            // Remembers the second measure, which MoveUp should bring to the first place.
            var moved = ((MITEVEX.Lang.EnumTrans<K0Analysis>)list.LoadedMeasures[1]).Enum;
            list.LoadedMeasureSelected = list.LoadedMeasures[1];
            list.MoveUpCommand.Execute(null);
            // Lambda is added to the measure list and to the report list, so both should end with
            // it after the save.
            list.AvailableMeasureSelected = list.AvailableMeasures.Single(m => ((MITEVEX.Lang.EnumTrans<K0Analysis>)m).Enum == K0Analysis.ANALYSIS_LIST_Lambda);
            list.AddMeasureCommand.Execute(null);
            list.AvailableMeasureReportSelected = list.AvailableMeasuresReport.Single(m => ((MITEVEX.Lang.EnumTrans<K0Report>)m).Enum == K0Report.REPORT_LIST_Lambda);
            list.AddMeasureReportCommand.Execute(null);
            list.Scontrino1 = "Heating Ltd";

            list.SaveCommand.Execute(null);

            // The save closes the screen. Waiting until it has left the top means the write is
            // over before the re-read.
            Assert.Null(await Until(() => _screens._setup.Presenter.Top<EVVARIO.ViewModels.WPF.K0.MeasuresListViewModel>(), v => v == null));
            // Bootstrapping the paired device again makes the reopened screen load what the
            // analyzer now holds.
            await _screens.Session.Bootstrap(_screens.Session.PairedDevice, false, true);
            await Nav.Navigate<EVVARIO.ViewModels.WPF.K0.MeasuresListViewModel>();
            list = _screens._setup.Presenter.Top<EVVARIO.ViewModels.WPF.K0.MeasuresListViewModel>();
            Assert.Equal(moved, ((MITEVEX.Lang.EnumTrans<K0Analysis>)list.LoadedMeasures[0]).Enum);
            Assert.Equal(K0Analysis.ANALYSIS_LIST_Lambda, list.LoadedMeasures.Cast<MITEVEX.Lang.EnumTrans<K0Analysis>>().Last().Enum);
            Assert.Equal(K0Report.REPORT_LIST_Lambda, list.LoadedMeasuresReport.Cast<MITEVEX.Lang.EnumTrans<K0Report>>().Last().Enum);
            Assert.Equal("Heating Ltd", await Until(() => list.Scontrino1, r => r == "Heating Ltd"));
        }
    }
}
