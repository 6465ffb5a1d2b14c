/*
 * Builds an XML report under an "etds" root and returns a function that saves it to a path when
 * one is given and always returns its markup. One Export overload writes one "record" per stored
 * memory slot, with client, burner, operator, altitude, combustion-air and fuel fields, a
 * "sampledata" list of "flue" nodes and the plant measures. The other wraps one live output in a
 * sample and writes a single "flue" node straight under the root. Both share a static strings
 * manager, created on the first call, that supplies tag, value, label and unit for each gas row.
 */
using AASW08_Lib.Core.Data.Analyzer;
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using AASW08_Lib.Core.Report;
using AASW08_Lib.Core.K0.Data.Analyzer;
using REPORT_LIST_ENUM = AASW08_Lib.Core.K0.Data.Analyzer.REPORT_LIST_ENUM;
using MITEVEX.Lang.Core;

namespace AASW08_Lib.Core.K0.Report
{
    public class K0SdkConsoleXmlSaver
    {
        /// <summary>
        /// Created lazily by whichever Export runs first and never replaced, so the dealer given on
        /// that first call decides tags and labels for all later exports.
        /// </summary>
        private static K0ReportStringsManager reportStrings;

        /// <summary>
        /// The whole document is built here, when Export is called. The returned closure captures
        /// it: a non-blank path saves the document to that file, while null or whitespace only
        /// returns the markup. Either way the markup string is returned.
        /// </summary>
        internal static Func<string, string> Export(AnalyzerData analyzerData, List<MemorySlotLib> MemorySlots)
        {
            // The null-coalescing assignment keeps the first manager, so the dealer in this call's
            // data only counts if no export has run yet.
            reportStrings = reportStrings ?? new K0ReportStringsManager(analyzerData.VComVersionDataT.Dealer);

            XmlDocument xmlDoc = new XmlDocument();
            XmlNode docNode = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
            xmlDoc.AppendChild(docNode);

            XmlNode nodeEtds = xmlDoc.CreateElement("etds");
            XmlAttribute attrNodeEtds = xmlDoc.CreateAttribute("version");
            // The version is the library version, with the beta marker appended only when the beta
            // flag is set.
            attrNodeEtds.Value = LibConstants.VERSION;
            if (LibConstants.BETA_VERSION)
                attrNodeEtds.Value += LibConstants.BETA_VERSION_MARKER;
            nodeEtds.Attributes.SetNamedItem(attrNodeEtds);
            // The declaration goes in first and the root second, which keeps the declaration as
            // the document's first node.
            xmlDoc.AppendChild(nodeEtds);

            // A null or empty slot list still yields a valid document with an empty "etds" root.
            if (MemorySlots != null)
                if (MemorySlots.Count > 0)
                    foreach (Record ml in MemorySlots)
                    {
                        // CreateMemoryNode has already appended the record to the root. Appending
                        // the same node again moves it to the end of that parent rather than
                        // copying it, so each slot gives exactly one "record".
                        XmlNode recordNode = CreateMemoryNode(xmlDoc, nodeEtds, ml, analyzerData);
                        nodeEtds.AppendChild(recordNode);
                    }

            return x => { if (!string.IsNullOrWhiteSpace(x)) { xmlDoc.Save(x); } return xmlDoc.OuterXml; };
        }

        /// <summary>
        /// Writes the current, unsaved measurement as one "flue" node directly under the root, with
        /// no record, client or plant data.
        /// </summary>
        internal static Func<string, string> Export(DEALER_ENUM? VdealerType, DataOutput output)
        {
            reportStrings = reportStrings ?? new K0ReportStringsManager(VdealerType);

            // Create XML Document
            XmlDocument xmlDoc = new XmlDocument();

            // Encoding
            XmlNode docNode = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
            xmlDoc.AppendChild(docNode);

            // Root etds
            XmlNode nodeEtds = xmlDoc.CreateElement("etds");
            XmlAttribute attrNodeEtds = xmlDoc.CreateAttribute("version");
            // Unlike the memory export, the version here is the literal "1.0", still with the beta
            // marker appended when the beta flag is set.
            attrNodeEtds.Value = "1.0";
            if (LibConstants.BETA_VERSION)
                attrNodeEtds.Value += LibConstants.BETA_VERSION_MARKER;

            nodeEtds.Attributes.SetNamedItem(attrNodeEtds);
            xmlDoc.AppendChild(nodeEtds);

            // A sample object is made over a fresh 1024-byte buffer, and only its Analysis and
            // Calculation are overwritten from the output. Every other sample field keeps whatever
            // the constructor derives from that buffer.
            K0Sample measure = new K0Sample(new byte[1024]);
            measure.Analysis = output.Analysis;
            measure.Calculation = output.Calculation;

            // Fuel and analyzer data come from the global provider, not from the parameters. The
            // "as" cast passes null on if the current fuel is not a Fuel. Passing true leaves out
            // the "digit" element.
            XmlNode nodeSample = CreateFlue(xmlDoc, measure, AnalyzerDataProvider.AnalyzerData.FuelCurrent as Fuel, AnalyzerDataProvider.AnalyzerData, true);
            nodeEtds.AppendChild(nodeSample);

            return x => { if (!string.IsNullOrWhiteSpace(x)) { xmlDoc.Save(x); } return xmlDoc.OuterXml; };
        }


        /// <summary>
        /// Create a memory record node
        /// </summary>
        private static XmlNode CreateMemoryNode(XmlDocument xmlDoc, XmlNode nodeEtds, Record memoryslot, AnalyzerData analyzerData)
        {
            // Several of these locals are reused for successive elements. Each one is appended
            // before it is reassigned, so reuse loses nothing.
            XmlNode recordNode = null;
            XmlNode docNode; XmlNode service; XmlNode clientN; XmlNode clientA; XmlNode operator_; XmlNode altitude; XmlNode combAir;

            #region DIGIT FIRST PART REPORT

            // The record is attached to the root before it is filled. The caller gets back a node
            // that is already in the tree.
            recordNode = xmlDoc.CreateElement("record");
            nodeEtds.AppendChild(recordNode);

            #region STORE DIGIT AND LABEL IN RECORD
            // Each field below follows one pattern: an element holding the value as text, plus a
            // "label" attribute read from the language manager by index.
            XmlNode nodeN = xmlDoc.CreateElement(ReportStringsManager.TAG_NUMBER);
            nodeN.AppendChild(xmlDoc.CreateTextNode(memoryslot.Number.ToString()));
            XmlAttribute attrNodeN = xmlDoc.CreateAttribute("label"); attrNodeN.Value = LanguageManager.Instance[260, false];
            nodeN.Attributes.SetNamedItem(attrNodeN);
            recordNode.AppendChild(nodeN);

            // An empty or null model still produces the element, just with no text. The same holds
            // for every optional string field below, so the record always has the same set of
            // elements.
            XmlNode clientN1 = xmlDoc.CreateElement("model"); if (!string.IsNullOrEmpty(analyzerData.Configuration2.Model)) { clientN1.AppendChild(xmlDoc.CreateTextNode(analyzerData.Configuration2.Model)); }
            XmlAttribute clientN1a = xmlDoc.CreateAttribute("label"); clientN1a.Value = LanguageManager.Instance[487, false];
            clientN1.Attributes.SetNamedItem(clientN1a);
            recordNode.AppendChild(clientN1);

            // The serial number is always written through ToString, so it is never left empty.
            XmlNode clientN2 = xmlDoc.CreateElement("sernum"); clientN2.AppendChild(xmlDoc.CreateTextNode(analyzerData.Configuration2.Sernum.ToString()));
            XmlAttribute clientN2a = xmlDoc.CreateAttribute("label"); clientN2a.Value = LanguageManager.Instance[123, false];
            clientN2.Attributes.SetNamedItem(clientN2a);
            recordNode.AppendChild(clientN2);


            clientN = xmlDoc.CreateElement("clientname"); if (!string.IsNullOrEmpty(memoryslot.Client)) { clientN.AppendChild(xmlDoc.CreateTextNode(memoryslot.Client)); }
            XmlAttribute clientNa = xmlDoc.CreateAttribute("label"); clientNa.Value = LanguageManager.Instance[262, false];
            clientN.Attributes.SetNamedItem(clientNa);
            recordNode.AppendChild(clientN);

            clientA = xmlDoc.CreateElement("clientaddress1"); if (!string.IsNullOrEmpty(memoryslot.ClientAddr1)) { clientA.AppendChild(xmlDoc.CreateTextNode(memoryslot.ClientAddr1)); }
            XmlAttribute clientAa = xmlDoc.CreateAttribute("label"); clientAa.Value = LanguageManager.Instance[268, false];
            clientA.Attributes.SetNamedItem(clientAa);
            recordNode.AppendChild(clientA);

            clientA = xmlDoc.CreateElement("clientaddress2"); if (!string.IsNullOrEmpty(memoryslot.ClientAddr2)) { clientA.AppendChild(xmlDoc.CreateTextNode(memoryslot.ClientAddr2)); }
            // The second and third address lines carry an empty label. Only the first line holds
            // the caption.
            XmlAttribute clientAa2 = xmlDoc.CreateAttribute("label"); clientAa2.Value = "";
            clientA.Attributes.SetNamedItem(clientAa2);
            recordNode.AppendChild(clientA);

            clientA = xmlDoc.CreateElement("clientaddress3"); if (!string.IsNullOrEmpty(memoryslot.ClientAddr3)) { clientA.AppendChild(xmlDoc.CreateTextNode(memoryslot.ClientAddr3)); }
            XmlAttribute clientAa3 = xmlDoc.CreateAttribute("label"); clientAa3.Value = "";
            clientA.Attributes.SetNamedItem(clientAa3);
            recordNode.AppendChild(clientA);

            XmlNode clientT = xmlDoc.CreateElement(ReportStringsManager.TAG_CLIENT_PHONE); if (!string.IsNullOrEmpty(memoryslot.ClientTel)) { clientT.AppendChild(xmlDoc.CreateTextNode(memoryslot.ClientTel)); }
            XmlAttribute clientTa = xmlDoc.CreateAttribute("label"); clientTa.Value = LanguageManager.Instance[269, false];
            clientT.Attributes.SetNamedItem(clientTa);
            recordNode.AppendChild(clientT);

            service = xmlDoc.CreateElement(ReportStringsManager.TAG_BURNER); if (!string.IsNullOrEmpty(memoryslot.Burner)) { service.AppendChild(xmlDoc.CreateTextNode(memoryslot.Burner)); }
            XmlAttribute serviceA = xmlDoc.CreateAttribute("label"); serviceA.Value = LanguageManager.Instance[263, false];
            service.Attributes.SetNamedItem(serviceA);
            recordNode.AppendChild(service);

            service = xmlDoc.CreateElement("burneraddress1"); if (!string.IsNullOrEmpty(memoryslot.BurnerAddr1)) { service.AppendChild(xmlDoc.CreateTextNode(memoryslot.BurnerAddr1)); }
            XmlAttribute serviceAa = xmlDoc.CreateAttribute("label"); serviceAa.Value = LanguageManager.Instance[270, false];
            service.Attributes.SetNamedItem(serviceAa);
            recordNode.AppendChild(service);

            service = xmlDoc.CreateElement("burneraddress2"); if (!string.IsNullOrEmpty(memoryslot.BurnerAddr2)) { service.AppendChild(xmlDoc.CreateTextNode(memoryslot.BurnerAddr2)); }
            XmlAttribute serviceAa2 = xmlDoc.CreateAttribute("label"); serviceAa2.Value = "";
            service.Attributes.SetNamedItem(serviceAa2);
            recordNode.AppendChild(service);

            service = xmlDoc.CreateElement("burneraddress3"); if (!string.IsNullOrEmpty(memoryslot.BurnerAddr3)) { service.AppendChild(xmlDoc.CreateTextNode(memoryslot.BurnerAddr3)); }
            XmlAttribute serviceAa3 = xmlDoc.CreateAttribute("label"); serviceAa3.Value = "";
            service.Attributes.SetNamedItem(serviceAa3);
            recordNode.AppendChild(service);

            service = xmlDoc.CreateElement(ReportStringsManager.TAG_BURNER_PHONE); if (!string.IsNullOrEmpty(memoryslot.BurnerTel)) { service.AppendChild(xmlDoc.CreateTextNode(memoryslot.BurnerTel)); }
            XmlAttribute serviceAa5 = xmlDoc.CreateAttribute("label"); serviceAa5.Value = LanguageManager.Instance[271, false];
            service.Attributes.SetNamedItem(serviceAa5);
            recordNode.AppendChild(service);

            operator_ = xmlDoc.CreateElement(ReportStringsManager.TAG_OPERATOR); if (!string.IsNullOrEmpty(memoryslot.Operator)) { operator_.AppendChild(xmlDoc.CreateTextNode(memoryslot.Operator)); }
            XmlAttribute operatorE = xmlDoc.CreateAttribute("label"); operatorE.Value = LanguageManager.Instance[265, false];
            operator_.Attributes.SetNamedItem(operatorE);
            recordNode.AppendChild(operator_);

            // Altitude is converted into the analyzer's configured unit, and the matching unit
            // text goes in a "unit" attribute.
            altitude = xmlDoc.CreateElement("altitude"); altitude.AppendChild(xmlDoc.CreateTextNode(memoryslot.AltitudeGet(analyzerData.AltitudeUnit).ToString()));
            XmlAttribute altitudeE = xmlDoc.CreateAttribute("label"); altitudeE.Value = LanguageManager.Instance[266, false];
            altitude.Attributes.SetNamedItem(altitudeE);
            XmlAttribute altitudeU = xmlDoc.CreateAttribute("unit"); altitudeU.Value = analyzerData.AltitudeUnitS;
            altitude.Attributes.SetNamedItem(altitudeU);
            recordNode.AppendChild(altitude);

            // Combustion-air humidity is written as stored, with a fixed "%" unit.
            combAir = xmlDoc.CreateElement("combustionair"); combAir.AppendChild(xmlDoc.CreateTextNode(memoryslot.RHAir.ToString()));
            XmlAttribute combAirE = xmlDoc.CreateAttribute("label"); combAirE.Value = LanguageManager.Instance[267, false];
            combAir.Attributes.SetNamedItem(combAirE);
            XmlAttribute combAirU = xmlDoc.CreateAttribute("unit"); combAirU.Value = "%";
            combAir.Attributes.SetNamedItem(combAirU);
            recordNode.AppendChild(combAir);

            XmlNode fuel = xmlDoc.CreateElement("fuel");
            // The fuel is looked up by the slot's index. If no Fuel is found, the "fuel" element
            // stays empty and no sample can be written, because each "flue" needs the fuel for its
            // values.
            Fuel f = analyzerData.FuelByNumber(memoryslot.FuelIndex) as Fuel;
            if (f != null) { fuel.AppendChild(xmlDoc.CreateTextNode(f.Name)); }
            XmlAttribute fuelA = xmlDoc.CreateAttribute("label"); fuelA.Value = LanguageManager.Instance[264, false];
            fuel.Attributes.SetNamedItem(fuelA);
            recordNode.AppendChild(fuel);

            #endregion

            #region STORE SAMPLES IN RECORD
            // "sampledata" is created only when the slot has samples. If the fuel lookup failed,
            // it is still created but left with no children.
            if (memoryslot.Samples != null && memoryslot.Samples.Count > 0)
            {
                docNode = xmlDoc.CreateElement("sampledata");
                recordNode.AppendChild(docNode);
                foreach (Sample sampleMeasure in memoryslot.Samples)
                {
                    if (f != null)
                    {
                        XmlNode sampleNode = CreateFlue(xmlDoc, sampleMeasure, f, analyzerData);
                        // Guards against a null sample node before appending it.
                        if (sampleNode != null)
                        {
                            docNode.AppendChild(sampleNode);
                        }
                    }
                }
            }
            #endregion

            #region STORE AUXILIARY MEASURES IN RECORD
            // ReportData is keyed by the current UI culture, the slot's timestamp and number, the
            // K0 analyzer type and the slot's IsAdE flag.
            var rData = new ReportData(LanguageManager.Instance.Culture.Name, memoryslot.Datetime, memoryslot.Number, e_AnalyzerType.K0, memoryslot.IsAdE);
            // The auxiliary measures must be bound into rData before the next call, which reads
            // them from rData to write the plant measures into this record.
            reportStrings.BindAuxiliaryMeasures(memoryslot, rData, analyzerData.Configuration5, analyzerData.Configuration2.Analysis, analyzerData.AltitudeUnit);

            XMLReport.Instance.AddPlantMeasures(rData, xmlDoc, recordNode);
            #endregion
            #endregion

            return recordNode;
        }

        /// <summary>
        /// Builds a detached "flue" element, which the caller appends. The optional flag is true
        /// only for the live export, where no sample number applies.
        /// </summary>
        private static XmlNode CreateFlue(XmlDocument xmlDoc, Sample memoryslot, Fuel fuel, AnalyzerData analyzerData, bool isCurrentSample = false)
        {
            XmlNode dataNode = null;

            dataNode = xmlDoc.CreateElement("flue");

            if (!isCurrentSample)
            {
                XmlNode digit = xmlDoc.CreateElement("digit");
                // An averaged sample is marked with the text "Average" instead of its sample
                // number.
                if (memoryslot.IsAverage)
                    digit.AppendChild(xmlDoc.CreateTextNode("Average"));
                else
                    digit.AppendChild(xmlDoc.CreateTextNode(memoryslot.Number.ToString()));
                XmlAttribute nodeAttrDigit = xmlDoc.CreateAttribute("label"); nodeAttrDigit.Value = LanguageManager.Instance[273, false];
                digit.Attributes.SetNamedItem(nodeAttrDigit);
                dataNode.AppendChild(digit);
            }

            XmlNode analysisNode = xmlDoc.CreateElement("analysisdate");
            // Date and time are copied as the sample already formats them. No conversion to the
            // report culture happens here.
            analysisNode.AppendChild(xmlDoc.CreateTextNode(memoryslot.Date));
            XmlAttribute nodeAttrAnalysisDate = xmlDoc.CreateAttribute("label"); nodeAttrAnalysisDate.Value = LanguageManager.Instance[261, false];
            analysisNode.Attributes.SetNamedItem(nodeAttrAnalysisDate);
            dataNode.AppendChild(analysisNode);

            XmlNode nodeTime = xmlDoc.CreateElement("analysistime");
            nodeTime.AppendChild(xmlDoc.CreateTextNode(memoryslot.Time));
            XmlAttribute nodeAttrTime = xmlDoc.CreateAttribute("label"); nodeAttrTime.Value = LanguageManager.Instance[272, false];
            nodeTime.Attributes.SetNamedItem(nodeAttrTime);
            dataNode.AppendChild(nodeTime);

            // Writes one child per report-list index, from Gas1 up to but not including MAX, in
            // enum order. The counter is a byte, so these indices must stay within byte range.
            for (byte i = (byte)REPORT_LIST_ENUM.REPORT_LIST_Gas1; i < (byte)REPORT_LIST_ENUM.REPORT_LIST_MAX; i++)
            {
                // EncodeLocalName escapes characters that are not allowed in XML names. A tag like
                // "CO ppm", for example, becomes "CO_x0020_ppm", so any tag text yields a valid
                // element.
                XmlNode combustionNode = xmlDoc.CreateElement(XmlConvert.EncodeLocalName(reportStrings.GetTag(i)));
                bool isValid;
                // The validity flag is not used. The value string is written whether or not
                // GetValue marks it valid.
                combustionNode.AppendChild(xmlDoc.CreateTextNode(reportStrings.GetValue(i, memoryslot, fuel, analyzerData.Configuration5, null, out isValid)));
                XmlAttribute combustionNodeAtt = xmlDoc.CreateAttribute("label");
                combustionNodeAtt.Value = reportStrings.GetLabel(i, analyzerData.Configuration5, analyzerData.Sensors);
                combustionNode.Attributes.SetNamedItem(combustionNodeAtt);

                XmlAttribute combustionNodeAttMU = xmlDoc.CreateAttribute("unit");
                combustionNodeAttMU.Value = reportStrings.GetMU(i, analyzerData.Configuration5);
                // The unit attribute is added only when a unit exists, so unitless rows carry just
                // a label.
                if(!string.IsNullOrEmpty( combustionNodeAttMU.Value))
                    combustionNode.Attributes.SetNamedItem(combustionNodeAttMU);

                dataNode.AppendChild(combustionNode);
            }

            return dataNode;
        }
    }
}
