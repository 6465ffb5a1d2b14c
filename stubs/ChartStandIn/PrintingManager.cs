// Stand-in for System.Windows.Forms.DataVisualization.Charting.PrintingManager (WinForms MSChart, not served for
// .NET 10 here). The page setup, preview and print dialogs are the real WinForms ones on the chart's PrintDocument;
// as the stand-in draws nothing, the printed page is blank.
using System.Drawing.Printing;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public class PrintingManager
    {
        public PrintDocument PrintDocument { get; set; } = new PrintDocument();

        public void PageSetup()
        {
            using (var dialog = new PageSetupDialog { Document = PrintDocument })
            {
                dialog.ShowDialog();
            }
        }

        public void PrintPreview()
        {
            using (var dialog = new PrintPreviewDialog { Document = PrintDocument })
            {
                dialog.ShowDialog();
            }
        }

        public void Print(bool showPrintDialog)
        {
            if (showPrintDialog)
            {
                using (var dialog = new PrintDialog { Document = PrintDocument })
                {
                    if (dialog.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }
                }
            }
            PrintDocument.Print();
        }
    }
}
