/*
 * Holds one import option, whether analyses come from an archive, false unless set.
 */
namespace EVVARIO.ViewModels.WPF
{
    public class AnalysesImportInfo
    {
        public bool FromArchive { get; set; } = false;
    }
}
