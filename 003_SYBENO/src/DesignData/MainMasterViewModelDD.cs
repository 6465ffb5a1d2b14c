/*
 * Supplies fixed analyzer and application details plus a three-item menu with a preselected entry.
 * Every property except MenuItems and MenuSelected returns a constant. Those two store whatever is
 * assigned, with no change notification. The constructor fills the menu first and then selects its
 * second item.
 */
using EVVARIO.Functions;
using EVVARIO.Models;
using System.Collections.ObjectModel;
using System;
namespace SYBENO.DesignData
{
	public class MainMasterViewModelDD
	{
		private MainMasterPageMenuItem menuSelected;

		private ObservableCollection<MainMasterPageMenuItem> menuItems;

		public ObservableCollection<MainMasterPageMenuItem> MenuItems
		{
			get
			{
				return this.menuItems;
			}
			set
			{
				this.menuItems = value;
			}
		}

		public MainMasterPageMenuItem MenuSelected
		{
			get
			{
				return this.menuSelected;
			}
			set
			{
				this.menuSelected = value;
			}
		}

		public bool AnalyzerConnected
		{
			get
			{
				return true;
			}
		}

		public string AnalyzerName
		{
			get
			{
				return "Booktyrant 7000";
			}
		}

		public string AnalyzerSerial
		{
			get
			{
				return "123-65-432";
			}
		}

		public string AnalyzerFirmware
		{
			get
			{
				return "6.10.0.0";
			}
		}

		public string AnalyzerLastBackup
		{
			get
			{
				return "2019-09-23T14:01:23";
			}
		}

		public string AnalyzerIcon
		{
			get
			{
				return Constants.Kx;
			}
		}

		public string PairButtonText
		{
			get
			{
				return "Disconnect";
			}
		}

		public bool LoggedIn
		{
			get
			{
				return true;
			}
		}

		public string AppVersion
		{
			get
			{
				return "1.0.0.0-preview";
			}
		}

		public string AppVersionFull
		{
			get
			{
				return "Version 1.0.0.0-preview\nBuild 2023-10-16T12:54:33.0000000Z\nCommit 7974a98a8f30e4756f9400b10a670c720489dbe5";
			}
		}

		public MainMasterViewModelDD()
		{
			this.MenuItems = new ObservableCollection<MainMasterPageMenuItem>();
			// Items carry the numbers 0, 2 and 3 and null for both the third and fourth arguments,
			// so only the number and glyph tell them apart.
			this.MenuItems.Add(new MainMasterPageMenuItem(0, "裸", null, null));
			this.MenuItems.Add(new MainMasterPageMenuItem(2, "󰟜", null, null));
			this.MenuItems.Add(new MainMasterPageMenuItem(3, "󰲽", null, null));
			// The selection is taken from the list just built and written straight to the field,
			// so it is the same object as MenuItems[1], the entry numbered 2. It must follow the
			// Add calls, or index 1 would be out of range.
			this.menuSelected = this.MenuItems[1];
		}
	}
}
