/*
 * Returns fixed values for the user, model, icon, button text and logo bindings, with every flag
 * true and a fixed progress.
 */
namespace SYBENO.DesignData
{
	public class RootViewModelDD
	{
		public string UserName
		{
			get
			{
				return "Joe Smith";
			}
		}

		public string Model
		{
			get
			{
				return "Booktyrant 7000";
			}
		}

		public string NavBarIcon
		{
			get
			{
				return "󰟜";
			}
		}

		public string PairButtonText
		{
			get
			{
				return "Disconnect";
			}
		}

		public string Logo
		{
			get
			{
				return "logo";
			}
		}

		public bool LoginVisible
		{
			get
			{
				return true;
			}
		}

		public bool UpdateAvailable
		{
			get
			{
				return true;
			}
		}

		public bool Busy
		{
			get
			{
				return true;
			}
		}

		public int Progress
		{
			get
			{
				return 22;
			}
			// The setter discards the assigned value, so Progress still reads 22 after being set.
			set
			{
			}
		}
	}
}
