namespace AASW08_Lib.Core.Data.Models
{
    /// <summary>
    /// One measure of a report, ready to print or show: tag, label, unit and value texts.
    /// </summary>
    public class PrintMeasure
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Unit { get; set; }
        public string Value { get; set; }
        public bool Alarmed { get; set; }
        public bool HideOnScreen { get; set; }
    }
}
