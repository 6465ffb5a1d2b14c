// Stand-in for System.Windows.Forms.DataVisualization.Charting.Chart (WinForms MSChart, not served for .NET 10 here).
// A renderer stand-in: a plain WinForms control (so it sits in a WindowsFormsHost) that keeps the chart areas and
// series the code fills and draws nothing. Like the real control it starts with no chart area and no series.
// SaveImage writes an image of the control's size in its back colour (no plot is drawn on it); printing goes through
// the WinForms print dialogs with a blank page. No mouse selection is made, so SelectionRangeChanged is never raised.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public class Chart : Control
    {
        // The colours of the default palette (BrightPastel), given in turn to the series that have none.
        private static readonly Color[] PaletteColors =
        {
            Color.FromArgb(65, 140, 240), Color.FromArgb(252, 180, 65), Color.FromArgb(224, 64, 10),
            Color.FromArgb(5, 100, 146), Color.FromArgb(191, 191, 191), Color.FromArgb(26, 59, 105),
            Color.FromArgb(255, 227, 130), Color.FromArgb(18, 156, 221), Color.FromArgb(202, 107, 75),
            Color.FromArgb(0, 92, 219), Color.FromArgb(243, 210, 136), Color.FromArgb(80, 99, 129),
            Color.FromArgb(241, 185, 168), Color.FromArgb(224, 131, 10), Color.FromArgb(120, 147, 190)
        };

        public Chart()
        {
            BackColor = Color.White;
            ChartAreas = new ChartAreaCollection(this);
            Series = new SeriesCollection(this);
            Printing = new PrintingManager();
        }

        public ChartAreaCollection ChartAreas { get; }

        public SeriesCollection Series { get; }

        public PrintingManager Printing { get; }

        public event EventHandler<CursorEventArgs> SelectionRangeChanged;

        /// <summary>Gives each series that has no colour yet the palette colour of its place.</summary>
        public void ApplyPaletteColors()
        {
            for (int i = 0; i < Series.Count; i++)
            {
                if (Series[i].Color == Color.Empty)
                {
                    Series[i].Color = PaletteColors[i % PaletteColors.Length];
                }
            }
        }

        public void SaveImage(string imageFileName, ImageFormat format)
        {
            using (var bitmap = CreateImage())
            {
                bitmap.Save(imageFileName, format);
            }
        }

        public void SaveImage(Stream imageStream, ImageFormat format)
        {
            using (var bitmap = CreateImage())
            {
                bitmap.Save(imageStream, format);
            }
        }

        private Bitmap CreateImage()
        {
            var bitmap = new Bitmap(Math.Max(1, Width), Math.Max(1, Height));
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(BackColor);
            }
            return bitmap;
        }
    }

    /// <summary>Arguments of the cursor selection events.</summary>
    public class CursorEventArgs : EventArgs
    {
    }
}
