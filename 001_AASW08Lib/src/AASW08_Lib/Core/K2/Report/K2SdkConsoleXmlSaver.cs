/*
 * Builds XML exports of analyzer data. ExportMultiple makes a ControlDataSlots document with one
 * CaptureMeasure element per memory slot record. Export makes a ControlData document holding a
 * single Sample built from a data output. Both build the whole document at once and return a
 * function that saves it to a given path, if the path is not blank, and returns its XML text.
 * CreateMnemonicNode writes a record's header fields with localized labels and then one Sample per
 * sample through CreateSampleNode. Because the shared strings manager is created only on the first
 * export, the dealer of that first call decides it for every later call.
 */
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.K2.Data.Analyzer;
using AASW08_Lib.Core.Report;
using MITEVEX.Lang.Core;
using System;
using System.Collections.Generic;
using System.Xml;

namespace AASW08_Lib.Core.K2.Report
{
    public class K2SdkConsoleXmlSaver
	{
        /// <summary>
        /// Shared by both exports and both node builders. CreateMnemonicNode and CreateSampleNode
        /// use it without a null check, so an export must assign it before either builder runs.
        /// </summary>
        private static K2ReportStringsManager reportStringsManager;

        /// <summary>
        /// If slots is null or empty, no root element is added and the document holds only the XML
        /// declaration. Records come back in list order, each as one CaptureMeasure child of
        /// ControlDataSlots.
        /// </summary>
        internal static Func<String, string> ExportMultiple(AnalyzerData analyzerData, List<MemorySlotLib> slots)
        {
            // The dealer from analyzerData is used only when no manager exists yet; later calls
            // keep the first manager whatever dealer they carry.
            reportStringsManager = reportStringsManager ?? new K2ReportStringsManager(analyzerData.VComVersionDataT.Dealer);

            XmlDocument xmlDoc = new XmlDocument();  //Create an XML declaration. 
            XmlDeclaration xmldecl;
            xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);  //Add the new node to the document. 
            XmlNode root = xmlDoc.AppendChild(xmldecl);

            if (slots != null && slots.Count > 0)
            {
                XmlNode nodeRoot = xmlDoc.CreateElement("ControlDataSlots");
                XmlAttribute attributeVersion = xmlDoc.CreateAttribute("Version");
                attributeVersion.Value = "1.0";
                // With the beta flag set, the attribute reads "1.0 BETA" instead of "1.0".
                if (LibConstants.BETA_VERSION)
                    attributeVersion.Value += " BETA";
                nodeRoot.Attributes.SetNamedItem(attributeVersion);
                xmlDoc.AppendChild(nodeRoot);

                // The foreach applies an explicit conversion from MemorySlotLib to Record on each
                // element, so an element that cannot be converted fails at run time.
                foreach (Record item in slots)
                {
                    // CreateMnemonicNode already appends its node to nodeRoot. Appending it again
                    // here only moves it to the end of nodeRoot's children, where it already is,
                    // so each record still appears once.
                    XmlNode node = CreateMnemonicNode(xmlDoc, nodeRoot, item, analyzerData);
                    nodeRoot.AppendChild(node);
                }
            }
            // The closure captures the finished document, so every call saves and returns the same
            // content. Passing null, empty or whitespace skips the save and only returns the text.
            return (outputFilename) =>
            {
                if (!string.IsNullOrWhiteSpace(outputFilename))
                    xmlDoc.Save(outputFilename);

                return xmlDoc.OuterXml;
            };
        }

        /// <summary>
        /// The dealer argument matters only if the strings manager has not been created yet. The
        /// analyzer data and current fuel come from AnalyzerDataProvider, not from a parameter.
        /// </summary>
        internal static Func<string, string> Export(DEALER_ENUM? dealer, DataOutput dataOutput)
        {
            reportStringsManager = reportStringsManager ?? new K2ReportStringsManager(dealer);

            XmlDocument xmlDoc = new XmlDocument();  //Create an XML declaration. 
            XmlNode xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);  //Add the new node to the document. 
            xmlDoc.AppendChild(xmldecl);
            //create root element
            XmlNode root = xmlDoc.CreateElement("ControlData");
            //Create attributes
            XmlAttribute aVersion = xmlDoc.CreateAttribute("Version");
            aVersion.Value = "1.0";
            if (LibConstants.BETA_VERSION)
                aVersion.Value += " BETA";
            root.Attributes.SetNamedItem(aVersion);
            xmlDoc.AppendChild(root);


            // The sample is built over a new 1024-byte buffer, and only Analysis and Calculation
            // are then copied in from dataOutput.
            K2Sample currentSample = new K2Sample(new byte[1024]);
            currentSample.Analysis = dataOutput.Analysis;
            currentSample.Calculation = dataOutput.Calculation;

            // Passing true drops the sample-number element, which has no meaning for a single live
            // sample. The current fuel is passed as null when it is not a Fuel.
            XmlNode sampleElement = CreateSampleNode(xmlDoc, currentSample, AnalyzerDataProvider.AnalyzerData.FuelCurrent as Fuel, AnalyzerDataProvider.AnalyzerData, true);

            root.AppendChild(sampleElement);
            return (outputFilename) =>
            {
                if (!string.IsNullOrWhiteSpace(outputFilename))
                    xmlDoc.Save(outputFilename);

                return xmlDoc.OuterXml;
            };
        }

        /// <summary>
        /// Returns null without touching the document when xmlDoc, record, analyzerData or its
        /// Configuration2 is null; captureNode itself is not checked. Otherwise the new element is
        /// attached to captureNode before any child is added.
        /// </summary>
        private static XmlNode CreateMnemonicNode(XmlDocument xmlDoc, XmlNode captureNode, Record record, AnalyzerData analyzerData)
        {
            XmlNode captureMeasureNode = null;
            if (xmlDoc == null || record == null || analyzerData == null || analyzerData.Configuration2 == null)
                return captureMeasureNode;

            captureMeasureNode = xmlDoc.CreateElement("CaptureMeasure");
            captureNode.AppendChild(captureMeasureNode);

            //numero
            XmlNode numberNode = xmlDoc.CreateElement(ReportStringsManager.TAG_NUMBER);
            // Each header element follows one pattern: the text is the record value, and a "label"
            // attribute holds the matching string from LanguageManager in the current language.
            // Elements whose value is empty are still written with no text, so every
            // CaptureMeasure has the same set of header elements.
            numberNode.AppendChild(xmlDoc.CreateTextNode(record.Number.ToString()));
            captureMeasureNode.AppendChild(numberNode);
            XmlAttribute numberAttribute = xmlDoc.CreateAttribute("label");
            numberAttribute.Value = LanguageManager.Instance[260, false];
            numberNode.Attributes.SetNamedItem(numberAttribute);
            // numberNode was already appended above, so this call leaves it in place as the last
            // child.
            captureMeasureNode.AppendChild(numberNode);

            //modello
            XmlNode modelNode = xmlDoc.CreateElement("model");
            if (!String.IsNullOrEmpty(analyzerData.Configuration2.Model))
                modelNode.AppendChild(xmlDoc.CreateTextNode(analyzerData.Configuration2.Model));
            XmlAttribute modelAttribute = xmlDoc.CreateAttribute("label");
            modelAttribute.Value = LanguageManager.Instance[487, false];
            modelNode.Attributes.SetNamedItem(modelAttribute);
            captureMeasureNode.AppendChild(modelNode);

            //serialnumber
            XmlNode serialNumberNode = xmlDoc.CreateElement("serialnumber");
            serialNumberNode.AppendChild(xmlDoc.CreateTextNode(analyzerData.Configuration2.Sernum.ToString()));
            XmlAttribute serialNumberAttribute = xmlDoc.CreateAttribute("label");
            serialNumberAttribute.Value = LanguageManager.Instance[123, false];
            serialNumberNode.Attributes.SetNamedItem(serialNumberAttribute);
            captureMeasureNode.AppendChild(serialNumberNode);

            //cliente
            XmlNode customerNode = xmlDoc.CreateElement("mnemonic");
            if (!string.IsNullOrEmpty(record.Client))
                customerNode.AppendChild(xmlDoc.CreateTextNode(record.Client));
            XmlAttribute customerAttribute = xmlDoc.CreateAttribute("label");
            customerAttribute.Value = LanguageManager.Instance[262, false];
            customerNode.Attributes.SetNamedItem(customerAttribute);
            captureMeasureNode.AppendChild(customerNode);

            XmlNode addressNode = xmlDoc.CreateElement("qty");
            if (!string.IsNullOrEmpty(record.ClientAddr1))
                addressNode.AppendChild(xmlDoc.CreateTextNode(record.ClientAddr1));
            XmlAttribute addressAttribute = xmlDoc.CreateAttribute("label");
            addressAttribute.Value = LanguageManager.Instance[268, false];
            addressNode.Attributes.SetNamedItem(addressAttribute);
            captureMeasureNode.AppendChild(addressNode);
            // The second and third customer address lines get an empty label, so only the first
            // line carries a visible caption.
            XmlNode addressNode2 = xmlDoc.CreateElement("RagioneSociale2");
            if (!string.IsNullOrEmpty(record.ClientAddr2))
                addressNode2.AppendChild(xmlDoc.CreateTextNode(record.ClientAddr2));
            XmlAttribute addressAttribute2 = xmlDoc.CreateAttribute("label");
            addressAttribute2.Value = "";
            addressNode2.Attributes.SetNamedItem(addressAttribute2);
            captureMeasureNode.AppendChild(addressNode2);
            XmlNode addressNode3 = xmlDoc.CreateElement("RagioneSociale3");
            if (!string.IsNullOrEmpty(record.ClientAddr3))
                addressNode3.AppendChild(xmlDoc.CreateTextNode(record.ClientAddr3));
            XmlAttribute addressAttribute3 = xmlDoc.CreateAttribute("label");
            addressAttribute3.Value = "";
            addressNode3.Attributes.SetNamedItem(addressAttribute3);
            captureMeasureNode.AppendChild(addressNode3);

            XmlNode clientPhoneNode = xmlDoc.CreateElement(ReportStringsManager.TAG_CLIENT_PHONE);
            if (!string.IsNullOrEmpty(record.ClientTel))
                clientPhoneNode.AppendChild(xmlDoc.CreateTextNode(record.ClientTel));
            XmlAttribute clientPhoneAttribute = xmlDoc.CreateAttribute("label");
            clientPhoneAttribute.Value = LanguageManager.Instance[269, false];
            clientPhoneNode.Attributes.SetNamedItem(clientPhoneAttribute);
            captureMeasureNode.AppendChild(clientPhoneNode);

            XmlNode burnerNode = xmlDoc.CreateElement(ReportStringsManager.TAG_BURNER);
            if (!string.IsNullOrEmpty(record.Burner))
                burnerNode.AppendChild(xmlDoc.CreateTextNode(record.Burner));
            XmlAttribute burnerAttribute = xmlDoc.CreateAttribute("label");
            burnerAttribute.Value = LanguageManager.Instance[263, false];
            burnerNode.Attributes.SetNamedItem(burnerAttribute);
            captureMeasureNode.AppendChild(burnerNode);

            XmlNode burnerAddressNode = xmlDoc.CreateElement("BoilerLocation");
            if (!string.IsNullOrEmpty(record.BurnerAddr1))
                burnerAddressNode.AppendChild(xmlDoc.CreateTextNode(record.BurnerAddr1));
            XmlAttribute burnerAddressAttribute = xmlDoc.CreateAttribute("label");
            burnerAddressAttribute.Value = LanguageManager.Instance[270, false];
            burnerAddressNode.Attributes.SetNamedItem(burnerAddressAttribute);
            captureMeasureNode.AppendChild(burnerAddressNode);
            // As with the customer address, the continuation lines of the burner location have
            // empty labels.
            XmlNode burnerAddressNode2 = xmlDoc.CreateElement("BoilerLocation2");
            if (!string.IsNullOrEmpty(record.BurnerAddr2))
                burnerAddressNode2.AppendChild(xmlDoc.CreateTextNode(record.BurnerAddr2));
            XmlAttribute burnerAddressAttribute2 = xmlDoc.CreateAttribute("label");
            burnerAddressAttribute2.Value = "";
            burnerAddressNode2.Attributes.SetNamedItem(burnerAddressAttribute2);
            captureMeasureNode.AppendChild(burnerAddressNode2);
            XmlNode burnerAddressNode3 = xmlDoc.CreateElement("BoilerLocation3");
            if (!string.IsNullOrEmpty(record.BurnerAddr3))
                burnerAddressNode3.AppendChild(xmlDoc.CreateTextNode(record.BurnerAddr3));
            XmlAttribute burnerAddressAttribute3 = xmlDoc.CreateAttribute("label");
            burnerAddressAttribute3.Value = "";
            burnerAddressNode3.Attributes.SetNamedItem(burnerAddressAttribute3);
            captureMeasureNode.AppendChild(burnerAddressNode3);

            XmlNode burnerPhoneNode = xmlDoc.CreateElement(ReportStringsManager.TAG_BURNER_PHONE);
            if (!String.IsNullOrEmpty(record.BurnerTel))
                burnerPhoneNode.AppendChild(xmlDoc.CreateTextNode(record.BurnerTel));
            XmlAttribute burnerPhoneAttribute = xmlDoc.CreateAttribute("label");
            burnerPhoneAttribute.Value = LanguageManager.Instance[271, false];
            burnerPhoneNode.Attributes.SetNamedItem(burnerPhoneAttribute);
            captureMeasureNode.AppendChild(burnerPhoneNode);

            //operatore
            XmlNode operatorNode = xmlDoc.CreateElement(ReportStringsManager.TAG_OPERATOR);
            if (!string.IsNullOrEmpty(record.Operator))
                operatorNode.AppendChild(xmlDoc.CreateTextNode(record.Operator));
            XmlAttribute operatorAttribute = xmlDoc.CreateAttribute("label");
            operatorAttribute.Value = LanguageManager.Instance[265, false];
            operatorNode.Attributes.SetNamedItem(operatorAttribute);
            captureMeasureNode.AppendChild(operatorNode);

            //altitude
            XmlNode altitudeNode = xmlDoc.CreateElement("Altitude");
            // Altitude is converted to the analyzer's configured unit, and the same unit's text
            // goes into the "unit" attribute, so value and unit always match.
            altitudeNode.AppendChild(xmlDoc.CreateTextNode(record.AltitudeGet(analyzerData.AltitudeUnit).ToString()));
            XmlAttribute altitudeAttribute = xmlDoc.CreateAttribute("label");
            altitudeAttribute.Value = LanguageManager.Instance[266, false];
            altitudeNode.Attributes.SetNamedItem(altitudeAttribute);
            XmlAttribute altitudeUnitAttribute = xmlDoc.CreateAttribute("unit");
            altitudeUnitAttribute.Value = analyzerData.AltitudeUnitS;
            altitudeNode.Attributes.SetNamedItem(altitudeUnitAttribute);
            captureMeasureNode.AppendChild(altitudeNode);

            //humidity
            XmlNode humidityNode = xmlDoc.CreateElement("Humidity");
            humidityNode.AppendChild(xmlDoc.CreateTextNode(record.RHAir.ToString()));
            XmlAttribute humidityAttribute = xmlDoc.CreateAttribute("label");
            humidityAttribute.Value = LanguageManager.Instance[267, false];
            humidityNode.Attributes.SetNamedItem(humidityAttribute);
            XmlAttribute humidityUnitAttribute = xmlDoc.CreateAttribute("unit");
            // The humidity unit is fixed to "%" and is not taken from configuration.
            humidityUnitAttribute.Value = "%";
            humidityNode.Attributes.SetNamedItem(humidityUnitAttribute);
            captureMeasureNode.AppendChild(humidityNode);

            //fuel
            XmlNode fuelNode = xmlDoc.CreateElement("combustibile");
            // The fuel is looked up by the record's fuel index. When it is missing or not a Fuel,
            // the fuel element stays empty and the loop below skips every sample.
            Fuel info = analyzerData.FuelByNumber(record.FuelIndex) as Fuel;
            if (info != null)
                fuelNode.AppendChild(xmlDoc.CreateTextNode(info.Name));
            XmlAttribute fuelAttribute = xmlDoc.CreateAttribute("label");
            fuelAttribute.Value = LanguageManager.Instance[264, false];
            fuelNode.Attributes.SetNamedItem(fuelAttribute);
            captureMeasureNode.AppendChild(fuelNode);

            // DataMeasured is created only when the record has samples. With an unknown fuel it
            // stays an empty element.
            if (record.Samples != null && record.Samples.Count > 0)
            {
                XmlNode analysisNode2 = xmlDoc.CreateElement("DataMeasured");
                captureMeasureNode.AppendChild(analysisNode2);

                foreach (Sample sample in record.Samples)
                {
                    if (info != null)
                    {
                        // Samples of a stored record pass false, so each one keeps its number
                        // element or the "Average" marker.
                        XmlNode sampleNode = CreateSampleNode(xmlDoc, sample, info, analyzerData, false);
                        if (sampleNode != null)
                            analysisNode2.AppendChild(sampleNode);
                    }
                }
            }

            // The plant measures are added after DataMeasured, so they follow the samples inside
            // CaptureMeasure. The report data uses the current UI culture name and marks the
            // analyzer type as K2.
            ReportData reportData = new ReportData(LanguageManager.Instance.Culture.Name, record.Datetime, record.Number, e_AnalyzerType.K2, record.IsAdE);
            // BindAuxiliaryMeasures fills reportData from the record and configuration.
            // AddPlantMeasures then reads it to append elements under captureMeasureNode, so the
            // two calls must stay in this order.
            reportStringsManager.BindAuxiliaryMeasures(record, reportData, analyzerData.Configuration5, analyzerData.Configuration2.Analysis, analyzerData.AltitudeUnit, null);
            XMLReport.Instance.AddPlantMeasures(reportData, xmlDoc, captureMeasureNode);
            return captureMeasureNode;
        }

        /// <summary>
        /// Returns null when xmlDoc or sample is null. The only effect of removeAmbientTemp here is
        /// that true omits the number element; date, time and all measures are written either way.
        /// </summary>
        private static XmlNode CreateSampleNode(XmlDocument xmlDoc, Sample sample, Fuel info, AnalyzerData analyzerData, bool removeAmbientTemp = false)
        {
            XmlNode sampleNode = null;
            if (xmlDoc == null || sample == null)
                return sampleNode;

            sampleNode = xmlDoc.CreateElement("Sample");

            //Mnemonic
            if (!removeAmbientTemp)
            {
                XmlNode numberNode = xmlDoc.CreateElement(ReportStringsManager.TAG_NUMBER);
                // An averaged sample shows the literal text "Average" in place of its number.
                if (sample.IsAverage)
                    numberNode.AppendChild(xmlDoc.CreateTextNode("Average"));
                else
                    numberNode.AppendChild(xmlDoc.CreateTextNode(sample.Number.ToString()));
                XmlAttribute mnemonicAttribute = xmlDoc.CreateAttribute("label");
                mnemonicAttribute.Value = LanguageManager.Instance[273, false];
                numberNode.Attributes.SetNamedItem(mnemonicAttribute);
                sampleNode.AppendChild(numberNode);
            }

            XmlNode dateNode = xmlDoc.CreateElement("data");
            // Date and time go in as the sample's own strings, unchanged, each with its localized
            // label.
            dateNode.AppendChild(xmlDoc.CreateTextNode(sample.Date));
            XmlAttribute attributeDate = xmlDoc.CreateAttribute("label");
            attributeDate.Value = LanguageManager.Instance[261, false];
            dateNode.Attributes.SetNamedItem(attributeDate);
            sampleNode.AppendChild(dateNode);

            XmlNode timeNode = xmlDoc.CreateElement("ora");
            timeNode.AppendChild(xmlDoc.CreateTextNode(sample.Time));
            XmlAttribute attributeTime = xmlDoc.CreateAttribute("label");
            attributeTime.Value = LanguageManager.Instance[272, false];
            timeNode.Attributes.SetNamedItem(attributeTime);
            sampleNode.AppendChild(timeNode);

            //measures
            for (byte variableId = 1; variableId < 86; variableId++)
            {
                // XmlConvert.EncodeLocalName escapes characters that are not allowed in XML names,
                // so a tag such as "O2 %" becomes the element name "O2_x0020__x0025_".
                XmlNode measureNode = xmlDoc.CreateElement(XmlConvert.EncodeLocalName(reportStringsManager.GetTag(variableId, null)));
                // The text is the formatted value for this variable, sample and fuel; the extra
                // out result of GetValue is discarded.
                measureNode.AppendChild(xmlDoc.CreateTextNode(reportStringsManager.GetValue(variableId, sample, info, analyzerData.Configuration5, null, out _)));
                XmlAttribute attributeMeasure = xmlDoc.CreateAttribute("label");
                // The label is always set, even when GetLabel gives an empty string.
                attributeMeasure.Value = reportStringsManager.GetLabel(variableId, analyzerData.Configuration5, analyzerData.Sensors, null, null);
                measureNode.Attributes.SetNamedItem(attributeMeasure);

                XmlAttribute attributeMeasureUnit = xmlDoc.CreateAttribute("unit");
                attributeMeasureUnit.Value = reportStringsManager.GetMU(variableId, analyzerData.Configuration5, null, null);
                // The unit attribute is attached only when the unit is non-empty, so dimensionless
                // measures have no "unit" attribute at all.
                if (!string.IsNullOrEmpty(attributeMeasureUnit.Value))
                    measureNode.Attributes.SetNamedItem(attributeMeasureUnit);
                sampleNode.AppendChild(measureNode);
            }

            // The Sample is returned unattached. Both callers append it themselves, Export under
            // ControlData and CreateMnemonicNode under DataMeasured.
            return sampleNode;
        }

    }
}
