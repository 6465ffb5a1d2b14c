/*
 * Holds a header text that can be set and read back, plus fixed values for an icon name and two
 * flags.
 */
namespace SYBENO.DesignData
{
    public class BaseViewModelDD
    {
        private string _headerText;
        public string HeaderText { get { return _headerText; } set { _headerText = value; } }

		public string BeGreenPoster { get {
				return "fa-facebook";
			} }

		public bool H20020 { get { return false; } }

		public bool H20021 { get { return true; } }

		public BaseViewModelDD() {
        }
    }
}
