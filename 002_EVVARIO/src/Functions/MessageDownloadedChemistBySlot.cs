using EVVARIO.Models;
using MvvmCross.Plugin.Messenger;

namespace EVVARIO.Functions
{
    /// <summary>
    /// A memory slot was looked for on the analyzer and downloaded (SelectedChemist) or not found.
    /// </summary>
    public sealed class MessageDownloadedChemistBySlot : MvxMessage
    {
        public TabCustomer SelectedChemist { get; private set; }

        public bool SlotFound { get; private set; }

        public MessageDownloadedChemistBySlot(object sender, TabCustomer selectedChemist, bool slotFound) : base(sender)
        {
            SelectedChemist = selectedChemist;
            SlotFound = slotFound;
        }
    }
}
