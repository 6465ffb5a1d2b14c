/*
 * Main updater window; InitializeComponent loads its XAML-defined layout.
 */
using NovoUpdater.Utils;

namespace NovoUpdater
{
    public partial class MainWindow : WindowBase
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
