/*
 * Sort orders for the analysis archive, pairing ascending and descending for each field.
 */
using AASW08_Lib.Core.Data.Analyzer;

namespace EVVARIO.ViewModels {
  public enum e_AnalysisArchiveOrder {
    DateAsc, DateDes,
    NameAsc, NameDes,
    SurnameAsc, SurnameDes,
    NotesAsc, NotesDes,
    AddressAsc, AddressDes,
    BurnerAsc, BurnerDes
  }
}
