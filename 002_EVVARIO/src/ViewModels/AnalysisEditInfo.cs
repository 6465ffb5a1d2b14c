/*
 * Holds immutable settings for an analysis edit page, built either from a header text alone or
 * from a memory id plus three navigation flags; the new-customer mode is derived from the header.
 */
namespace EVVARIO.ViewModels {
    public class AnalysisEditInfo {
        private readonly string pageHeaderText;
        private readonly uint? memoryId;
        private readonly bool showBack, gotoArchive;
        private readonly bool showNext;
        /// <summary>
        /// Chains with a null id and false flags, then sets the header.
        /// </summary>
        public AnalysisEditInfo(string pageHeaderText) : this(null, false, false, false) {
            this.pageHeaderText = pageHeaderText;
        }

        /// <summary>
        /// False for null or "" headers and for every object built by the four-argument
        /// constructor.
        /// </summary>
        public bool CreatingNewEmptyCustomer => !string.IsNullOrEmpty(PageHeaderText);
        public string PageHeaderText => pageHeaderText;

        public AnalysisEditInfo(uint? memoryId, bool showBack, bool gotoArchive, bool showNext) {
            this.memoryId = memoryId;
            this.showBack = showBack;
            this.gotoArchive = gotoArchive;
            this.showNext = showNext;
        }

        public uint? MemoryId => memoryId;
        public bool ShowBack => showBack;
        public bool GotoArchive => gotoArchive;
        public bool ShowNext => showNext;
    }
}
