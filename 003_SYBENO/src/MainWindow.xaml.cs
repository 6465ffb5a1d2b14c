/*
 * Main MvvmCross window, which logs its construction and sets its title from localized string 3007
 * followed by a constant suffix.
 */
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System.Windows.Controls;
using MvvmCross.Platforms.Wpf.Views;
using EVVARIO.Functions;

namespace SYBENO
{
	/// <summary>
	/// MainWindow.xaml 的互動邏輯
	/// </summary>
	public partial class MainWindow : MvxWindow
	{
		public MainWindow()
		{
			Logger.I("Start", "MainWindow");
			InitializeComponent();
			this.Title = LanguageManager.Instance[3007, false] + Constants.EVAL_WINDOWS;
		}
	}
}
