using System;
using System.Globalization;
using System.Xml;
using AASW08_Lib.Core.Data.Utils;

namespace AASW08_Lib.Core.Report
{
    /// <summary>
    /// Builds the XML nodes of a report: one element per matrix row, named by the row tag,
    /// with the label and the unit as attributes and the value of the wanted column as text.
    /// </summary>
    public class XMLReport
    {
        private static XMLReport _instance;

        public static XMLReport Instance => _instance ?? (_instance = new XMLReport());

        private XMLReport() { }

        /// <summary>
        /// Node of one report row; dates and times, written in the report culture, are stored in ISO form.
        /// </summary>
        public XmlNode GetNodeData(string[] row, int column, XmlDocument doc, string isoCode, bool isDate, bool isTime)
        {
            XmlNode node = doc.CreateElement(XmlConvert.EncodeLocalName(row[ReportData.TAG_COLUMN_INDEX]));

            string value = column < row.Length ? row[column] : null;
            if ((isDate || isTime) && !string.IsNullOrEmpty(value))
            {
                CultureInfo culture = string.IsNullOrEmpty(isoCode) ? CultureInfo.InvariantCulture : new CultureInfo(isoCode);
                if (DateTime.TryParse(value, culture, DateTimeStyles.None, out DateTime parsed))
                    value = parsed.ToString(isDate ? "yyyy-MM-dd" : "HH:mm:ss", CultureInfo.InvariantCulture);
            }
            node.AppendChild(doc.CreateTextNode(value ?? ""));

            XmlAttribute label = doc.CreateAttribute("label");
            label.Value = row[ReportData.LABEL_COLUMN_INDEX] ?? "";
            node.Attributes.SetNamedItem(label);

            if (!string.IsNullOrEmpty(row[ReportData.MU_COLUMN_INDEX]))
            {
                XmlAttribute unit = doc.CreateAttribute("unit");
                unit.Value = row[ReportData.MU_COLUMN_INDEX];
                node.Attributes.SetNamedItem(unit);
            }
            return node;
        }

        /// <summary>
        /// Appends the plant measures (smoke, ambient CO, draft, tightness ...) of the report, one element per block.
        /// </summary>
        public void AddPlantMeasures(ReportData report, XmlDocument doc, XmlNode parent)
        {
            if (report?.PlantMeasures == null || doc == null || parent == null)
                return;

            foreach (string[,] block in report.PlantMeasures)
            {
                XmlNode blockNode = doc.CreateElement("PlantMeasure");
                for (int r = 0; r < block.GetLength(0); r++)
                {
                    if (string.IsNullOrEmpty(block[r, ReportData.TAG_COLUMN_INDEX]))
                        continue;
                    blockNode.AppendChild(GetNodeData(Matrix.GetRow(block, r), ReportData.MU_COLUMN_INDEX + 1, doc, report.IsoCodeComplete, false, false));
                }
                parent.AppendChild(blockNode);
            }
        }
    }
}
