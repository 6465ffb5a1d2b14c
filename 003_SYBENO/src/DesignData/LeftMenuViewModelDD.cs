/*
 * Builds a fixed list of nine menu items in the constructor and exposes it, together with the
 * current selection, through plain get/set properties. Each item gets a number, an icon glyph
 * string, null as its third argument and a label. The setters store values without raising any
 * change notification, and MenuSelected is never set here, so it starts null.
 */
using EVVARIO.Models;
using System.Collections.ObjectModel;
namespace SYBENO.DesignData
{
	public class LeftMenuViewModelDD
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

		public LeftMenuViewModelDD()
		{
			// Assigned through the setter, so the Add calls that follow fill the same collection
			// that the getter returns.
			this.MenuItems = new ObservableCollection<MainMasterPageMenuItem>();
			this.MenuItems.Add(new MainMasterPageMenuItem(1, "󰐶", null, "Trend"));
			this.MenuItems.Add(new MainMasterPageMenuItem(2, "󱻍", null, "Signal"));
			this.MenuItems.Add(new MainMasterPageMenuItem(3, "󰆳", null, "Conreports"));
			this.MenuItems.Add(new MainMasterPageMenuItem(4, "󱻌", null, "Maintenance"));
			this.MenuItems.Add(new MainMasterPageMenuItem(5, "󰻫", null, "Service"));
			this.MenuItems.Add(new MainMasterPageMenuItem(6, "󰺮", null, "MultiH2"));
			this.MenuItems.Add(new MainMasterPageMenuItem(7, "󰾴", null, "Sensors"));
			this.MenuItems.Add(new MainMasterPageMenuItem(8, "󰼮", null, "Debug"));
			this.MenuItems.Add(new MainMasterPageMenuItem(8, "󰴓", null, "System"));
		}
	}
}
