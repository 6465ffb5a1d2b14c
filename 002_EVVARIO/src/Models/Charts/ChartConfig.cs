/*
 * Holds chart display settings: an X-axis date format, colors, a pattern and two Y-axis range
 * settings, with defaults set by the constructor.
 */
namespace EVVARIO.Models.Charts
{
    using System.Drawing;
    using MITEVEX.Lang;
    using MITEVEX.Lang.Core;

    /// <summary>
    /// Questo è basato su MSCharts
    /// </summary>
    public class ChartConfig
    {
        public string DateFormatX { get; set; }
        public Color BackColor { get; set; }
        public Color GridColor { get; set; }
        public string PatternString { get; set; }
        public Color PatternColor { get; set; }

        public YAxisRangeConfig YAxisConfig;
        public YAxisRangeConfig YAxisConfig2;

        public ChartConfig()
        {
            // The time pattern sits above the date pattern, split by a newline, and both are read
            // from the culture once, so a later culture change does not update them.
            DateFormatX = LanguageManager.Instance.Culture.DateTimeFormat.LongTimePattern + System.Environment.NewLine
              + LanguageManager.Instance.Culture.DateTimeFormat.ShortDatePattern;

            GridColor = Color.Gray;
            // Both axis configs are created here, so neither is null on a new instance.
            YAxisConfig = new YAxisRangeConfig();
            YAxisConfig2 = new YAxisRangeConfig();
        }
    }
}
