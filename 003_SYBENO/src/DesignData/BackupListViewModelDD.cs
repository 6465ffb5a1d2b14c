/*
 * Fills an ObservableCollection with three BackupItem entries, "Backup 1" to "Backup 3", and
 * exposes them with fixed state: the selection is the collection's first item, SomethingSelected
 * follows from it, and Busy is always false.
 */
using EVVARIO.Services;
using Microsoft.Extensions.Logging;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading;
using EVVARIO.Models;
using EVVARIO;

namespace SYBENO.DesignData
{
    public class BackupListViewModelDD
    {
        private IMemoriesService _MemoriesService;
        ObservableCollection<BackupItem> _Backups;
        BackupItem _backupSelected;
        CancellationTokenSource _DataLoadCancellation;

        public BackupListViewModelDD()
        {
            _Backups = new ObservableCollection<BackupItem>();
            _DataLoadCancellation = new CancellationTokenSource();

            _Backups.Add(new BackupItem("Backup 1"));
            _Backups.Add(new BackupItem("Backup 2"));
            _Backups.Add(new BackupItem("Backup 3"));
        }

        public ObservableCollection<BackupItem> Backups => _Backups;

        /// <summary>
        /// Computed on each read rather than stored, so it is "Backup 1" while that item stays
        /// first, and null once the collection is empty.
        /// </summary>
        public BackupItem BackupSelected => _Backups?.FirstOrDefault();

        public bool SomethingSelected => BackupSelected != null;

        public bool Busy => false;

    }
}
