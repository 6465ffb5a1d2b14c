/*
 * Builds XML reports from analyzer data: either a "memorylist" of stored memories with their
 * sample history, or a "console" document holding one sample. Both SaveXml overloads build the
 * whole XmlDocument at once and return a function that can later write it to a file and return its
 * text. SaveMemory writes one memory's fixed fields, its samples through SaveSample, and its plant
 * auxiliary measures. SaveSample writes date, time and 57 measures whose tags, values, labels and
 * units come from the shared s_stringsManager. SaveSample therefore depends on one of the SaveXml
 * overloads having set that manager first.
 */
using System;
using System.Collections.Generic;
using MITEVEX.Lang.Core;
using System.Xml;
using MITEVEX.Utility.Core;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Report;
using AASW08_Lib.Core.K6.Data.Analyzer;

namespace AASW08_Lib.Core.K6.Report
{
    /// <summary>
    /// Saves console data as xml
    /// </summary>
    public class K6SdkConsoleXmlSaver
    {
        /// <summary>
        /// Shared by every call and both overloads; it is created once, from the dealer passed to
        /// whichever SaveXml overload runs first, and reused as it is by every later call.
        /// </summary>
        private static K6ReportStringsManager s_stringsManager;
        /// <summary>
        /// Save data as xml file
        /// </summary>
        /// <param name="analyzerData">Analysis data</param>
        /// <param name="memorySlots">Measures</param>
        internal static Func<string, string> SaveXml(AnalyzerData analyzerData, List<MemorySlotLib> memorySlots)
        {
            // Lazy creation; SaveMemory and SaveSample both dereference this field, so it must be
            // set before any node is built.
            if (s_stringsManager == null)
            {
                s_stringsManager = new K6ReportStringsManager(analyzerData.VComVersionDataT.Dealer);
            }
            XmlDocument doc = new XmlDocument();
            XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            // The declaration node becomes the document's first child; the returned reference is
            // not used afterwards.
            XmlNode rootNode = doc.AppendChild(xmldecl);

            // With a null or empty list, no root element is added and the resulting XML holds only
            // the declaration.
            if (memorySlots != null && memorySlots.Count > 0)
            {
                XmlNode listMemory = doc.CreateElement("memorylist");

                // Beta or release
                var versionAttrib = doc.CreateAttribute("version");
                // The format version is "1.4" for releases and "1.4b" when
                // LibConstants.BETA_VERSION is set.
                versionAttrib.Value = "1.4";
                if(LibConstants.BETA_VERSION)
                {
                    versionAttrib.Value += "b";
                }
                listMemory.Attributes.SetNamedItem(versionAttrib);
                doc.AppendChild(listMemory);

                // Each MemorySlotLib is cast to Record by the foreach, so every item must actually
                // be a Record at run time.
                foreach (Record slot in memorySlots)
                {
                    // SaveMemory already appends the node under listMemory. Appending it again
                    // under the same parent only moves it to the last position, where it already
                    // is, so the document order stays the same as the list order.
                    XmlNode mActual = SaveMemory(doc, listMemory, slot, analyzerData);
                    listMemory.AppendChild(mActual);
                }
            }

            // The document is already complete here; the returned function only serializes it. A
            // blank or whitespace filename skips writing the file, and every call returns the same
            // OuterXml string, so the function can be called more than once.
            return (filename =>
            {
                if (!String.IsNullOrWhiteSpace(filename))
                {
                    doc.Save(filename);
                }
                return doc.OuterXml;
            });
        }

        /// <summary>
        /// Save data as xml file, with sample
        /// </summary>
        /// <param name="dealer">Analyser dealer</param>
        /// <param name="k6Sample">K6 sample</param>
        internal static Func<string, string> SaveXml(DEALER_ENUM? dealer, DataOutput k6Sample)
        {
            // Same lazy rule as the other overload: a dealer passed here is used only if no
            // manager exists yet.
            s_stringsManager = s_stringsManager ?? new K6ReportStringsManager(dealer);
            XmlDocument doc = new XmlDocument();
            XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlNode rootNode = doc.AppendChild(xmldecl);
            // The root element is named "console", although the variable reuses the listMemory
            // name from the other overload.
            XmlNode listMemory = doc.CreateElement("console");

            // Beta or release
            var versionAttrib = doc.CreateAttribute("version");
            // The console format has its own version: "1.0" for releases or "1.0b" in beta builds.
            versionAttrib.Value = "1.0";
            if (LibConstants.BETA_VERSION)
            {
                versionAttrib.Value += "b";
            }
            listMemory.Attributes.SetNamedItem(versionAttrib);

            doc.AppendChild(listMemory);

            // A fresh K6Sample over a 1024-byte buffer receives only the Analysis and Calculation
            // of the given output. Date, time and any other fields are whatever the K6Sample
            // constructor derives from that buffer.
            var s = new K6Sample(new byte[1024])
            {
                Analysis = k6Sample.Analysis,
                Calculation = k6Sample.Calculation
            };

            // Fuel and analyzer data come from the global AnalyzerDataProvider, not from the
            // parameters. If FuelCurrent is not a Fuel, null is passed as the fuel. The final true
            // marks the sample as an average, so no number element is written.
            var sample = SaveSample(doc, s, AnalyzerDataProvider.AnalyzerData.FuelCurrent as Fuel,
                AnalyzerDataProvider.AnalyzerData, true);
            listMemory.AppendChild(sample);

            return (filename =>
            {
                if (!String.IsNullOrWhiteSpace(filename))
                {
                    doc.Save(filename);
                }
                return doc.OuterXml;
            });
        }

        /// <summary>
        /// Returns the memory element, already attached under root, or null when doc, memory,
        /// analyzerData or its Configuration2 is missing. Every field element gets a "label"
        /// attribute holding the localized text from LanguageManager.Instance at a fixed index. A
        /// text field that is null or empty gives an element with no text node, so the element set
        /// stays the same for every memory.
        /// </summary>
        private static XmlNode SaveMemory(XmlDocument doc, XmlNode root, Record memory, AnalyzerData analyzerData)
        {
            if (doc != null && memory != null && analyzerData != null && analyzerData.Configuration2 != null)
            {
                // Measure
                XmlNode mNode = doc.CreateElement("memory");
                root.AppendChild(mNode);

                // Measure number
                XmlNode numNode = doc.CreateElement(ReportStringsManager.TAG_NUMBER);
                // Number, serial number, altitude and relative humidity are always written as text
                // through ToString, so these elements are never empty.
                numNode.AppendChild(doc.CreateTextNode(memory.Number.ToString()));
                var numLabel = doc.CreateAttribute("label");
                numLabel.Value = LanguageManager.Instance[260];
                numNode.Attributes.SetNamedItem(numLabel);
                mNode.AppendChild(numNode);

                // Model
                XmlNode modelNode = doc.CreateElement("model");
                if (!String.IsNullOrEmpty(analyzerData.Configuration2.Model))
                {
                    modelNode.AppendChild(doc.CreateTextNode(analyzerData.Configuration2.Model));
                }
                var modelLabel = doc.CreateAttribute("label");
                modelLabel.Value = LanguageManager.Instance[487];
                modelNode.Attributes.SetNamedItem(modelLabel);
                mNode.AppendChild(modelNode);

                // Serial number
                XmlNode serialNode = doc.CreateElement("serialnumber");
                // Model and serial number come from the analyzer configuration (Configuration2),
                // not from the stored memory. Every memory in one list therefore repeats the same
                // values.
                serialNode.AppendChild(doc.CreateTextNode(analyzerData.Configuration2.Sernum.ToString()));
                var serialLabel = doc.CreateAttribute("label");
                serialLabel.Value = LanguageManager.Instance[123]; // S.N.
                serialNode.Attributes.SetNamedItem(serialLabel);
                mNode.AppendChild(serialNode);

                // Client
                XmlNode clientNode = doc.CreateElement("client");
                if (!String.IsNullOrEmpty(memory.Client))
                {
                    clientNode.AppendChild(doc.CreateTextNode(memory.Client));
                }
                var clientLabel = doc.CreateAttribute("label");
                clientLabel.Value = LanguageManager.Instance[262];
                clientNode.Attributes.SetNamedItem(clientLabel);
                mNode.AppendChild(clientNode);

                // Client Addr 
                XmlNode clientAddr1Node = doc.CreateElement("client_addr_1");
                if (!string.IsNullOrEmpty(memory.ClientAddr1))
                 {
                    clientAddr1Node.AppendChild(doc.CreateTextNode(memory.ClientAddr1));
                }
                var clientAddr1Label = doc.CreateAttribute("label");
                clientAddr1Label.Value = LanguageManager.Instance[268];
                clientAddr1Node.Attributes.SetNamedItem(clientAddr1Label);
                mNode.AppendChild(clientAddr1Node);

                XmlNode clientAddr2Node = doc.CreateElement("client_addr_2");
                if (!string.IsNullOrEmpty(memory.ClientAddr2))
                {
                    clientAddr2Node.AppendChild(doc.CreateTextNode(memory.ClientAddr2));
                }
                var clientAddr2Label = doc.CreateAttribute("label");
                // The second and third address lines carry an empty label; only the first address
                // element has a localized label.
                clientAddr2Label.Value = "";
                clientAddr2Node.Attributes.SetNamedItem(clientAddr2Label);
                mNode.AppendChild(clientAddr2Node);

                XmlNode clientAddr3Node = doc.CreateElement("client_addr_3");
                if (!string.IsNullOrEmpty(memory.ClientAddr3))
                {
                    clientAddr3Node.AppendChild(doc.CreateTextNode(memory.ClientAddr3));
                }
                var clientAddr3Label = doc.CreateAttribute("label");
                clientAddr3Label.Value = "";
                clientAddr3Node.Attributes.SetNamedItem(clientAddr3Label);
                mNode.AppendChild(clientAddr3Node);

                // Client Phone 
                XmlNode clientPhNode = doc.CreateElement(ReportStringsManager.TAG_CLIENT_PHONE);
                if (!string.IsNullOrEmpty(memory.ClientTel))
                {
                    clientPhNode.AppendChild(doc.CreateTextNode(memory.ClientTel));
                }
                var clientPhLabel = doc.CreateAttribute("label");
                clientPhLabel.Value = LanguageManager.Instance[269]; // client ph
                clientPhNode.Attributes.SetNamedItem(clientPhLabel);
                mNode.AppendChild(clientPhNode);

                // Burner
                XmlNode burnerNode = doc.CreateElement(ReportStringsManager.TAG_BURNER);
                if (!string.IsNullOrEmpty(memory.Burner))
                {
                    burnerNode.AppendChild(doc.CreateTextNode(memory.Burner));
                }
                var burnerLabel = doc.CreateAttribute("label");
                burnerLabel.Value = LanguageManager.Instance[263];
                burnerNode.Attributes.SetNamedItem(burnerLabel);
                mNode.AppendChild(burnerNode);

                // Burner Addr 
                XmlNode burnerAddr1Node = doc.CreateElement("burner_addr_1");
                if (!string.IsNullOrEmpty(memory.BurnerAddr1))
                {
                    burnerAddr1Node.AppendChild(doc.CreateTextNode(memory.BurnerAddr1));
                }
                var burnerAddr1Label = doc.CreateAttribute("label");
                burnerAddr1Label.Value = LanguageManager.Instance[270];
                burnerAddr1Node.Attributes.SetNamedItem(burnerAddr1Label);
                mNode.AppendChild(burnerAddr1Node);

                XmlNode burnerAddr2Node = doc.CreateElement("burner_addr_2");
                if (!string.IsNullOrEmpty(memory.BurnerAddr2))
                {
                    burnerAddr2Node.AppendChild(doc.CreateTextNode(memory.BurnerAddr2));
                }
                var burnerAddr2Label = doc.CreateAttribute("label");
                burnerAddr2Label.Value = "";
                burnerAddr2Node.Attributes.SetNamedItem(burnerAddr2Label);
                mNode.AppendChild(burnerAddr2Node);

                XmlNode burnerAddr3Node = doc.CreateElement("burner_addr_3");
                if (!string.IsNullOrEmpty(memory.BurnerAddr3))
                {
                    burnerAddr3Node.AppendChild(doc.CreateTextNode(memory.BurnerAddr3));
                }
                var burnerAddr3Label = doc.CreateAttribute("label");
                burnerAddr3Label.Value = "";
                burnerAddr3Node.Attributes.SetNamedItem(burnerAddr3Label);
                mNode.AppendChild(burnerAddr3Node);

                // Burner Phone 
                XmlNode burnerPhNode = doc.CreateElement(ReportStringsManager.TAG_BURNER_PHONE);
                if (!string.IsNullOrEmpty(memory.BurnerTel))
                {
                    burnerPhNode.AppendChild(doc.CreateTextNode(memory.BurnerTel));
                }
                var burnerPhLabel = doc.CreateAttribute("label");
                burnerPhLabel.Value = LanguageManager.Instance[271]; // burner ph
                burnerPhNode.Attributes.SetNamedItem(burnerPhLabel);
                mNode.AppendChild(burnerPhNode);

                // Operator
                XmlNode operNode = doc.CreateElement(ReportStringsManager.TAG_OPERATOR);
                if (!string.IsNullOrEmpty(memory.Operator))
                {
                    operNode.AppendChild(doc.CreateTextNode(memory.Operator));
                }
                var operLabel = doc.CreateAttribute("label");
                operLabel.Value = LanguageManager.Instance[265];
                operNode.Attributes.SetNamedItem(operLabel);
                mNode.AppendChild(operNode);

                // Altitude
                XmlNode altNode = doc.CreateElement("altitude");
                // The altitude is converted to the analyzer's current altitude unit. The "unit"
                // attribute uses the matching unit text, AltitudeUnitS, so the value and its unit
                // agree.
                altNode.AppendChild(doc.CreateTextNode(memory.AltitudeGet(analyzerData.AltitudeUnit).ToString()));
                var altLabel = doc.CreateAttribute("label");
                altLabel.Value = LanguageManager.Instance[266];
                var altUnid = doc.CreateAttribute("unit");
                altUnid.Value = analyzerData.AltitudeUnitS;
                altNode.Attributes.SetNamedItem(altLabel);
                altNode.Attributes.SetNamedItem(altUnid);
                mNode.AppendChild(altNode);

                // RHAir
                XmlNode rhNode = doc.CreateElement("rhair");
                rhNode.AppendChild(doc.CreateTextNode(memory.RHAir.ToString()));
                var rhLabel = doc.CreateAttribute("label");
                rhLabel.Value = LanguageManager.Instance[267];
                var rhUnit = doc.CreateAttribute("unit");
                // The humidity unit is a fixed, untranslated string.
                rhUnit.Value = "% HR";
                rhNode.Attributes.SetNamedItem(rhLabel);
                rhNode.Attributes.SetNamedItem(rhUnit);
                mNode.AppendChild(rhNode);

                // Fuel
                XmlNode fuelNode = doc.CreateElement("fuel");
                // The fuel is looked up from the memory's stored index. A null result, or one that
                // is not a Fuel, leaves the fuel element empty and later blocks every sample from
                // being written.
                var fuel = analyzerData.FuelByNumber(memory.FuelIndex) as Fuel;
                if (fuel != null)
                {
                    fuelNode.AppendChild(doc.CreateTextNode(fuel.Name));
                }
                var fuelLabel = doc.CreateAttribute("label");
                fuelLabel.Value = LanguageManager.Instance[264];
                fuelNode.Attributes.SetNamedItem(fuelLabel);
                mNode.AppendChild(fuelNode);


                // Storico
                if (memory.Samples != null && memory.Samples.Count > 0)
                {
                    var historyNode = doc.CreateElement("history");
                    mNode.AppendChild(historyNode);

                    foreach (Sample sample in memory.Samples)
                    {
                        if (fuel != null)
                        {
                            // SaveSample returns null only for a null sample, and such a sample is
                            // skipped.
                            XmlNode sampleNode = SaveSample(doc, sample, fuel, analyzerData);
                            if (sampleNode != null)
                            {
                                historyNode.AppendChild(sampleNode);
                            }
                        }
                    }
                }

                // Plant auxiliary measures
                var reportData = new ReportData(LanguageManager.Instance.Culture.Name, memory.Datetime, memory.Number, e_AnalyzerType.K6, memory.IsAdE);
                s_stringsManager.BindAuxiliaryMeasures(memory, reportData, analyzerData.Configuration5, analyzerData.Configuration2.Analysis, analyzerData.AltitudeUnit);
                XMLReport.Instance.AddPlantMeasures(reportData, doc, mNode);
                return mNode;
            }
            return null;
        }

        /// <summary>
        /// Returns a "sample" element that is not attached to any parent; the caller appends it.
        /// Returns null if doc or sample is null. With average true, the number element is left out
        /// entirely. Otherwise a sample flagged IsAverage is numbered "AVG" instead of its numeric
        /// Number.
        /// </summary>
        private static XmlNode SaveSample(XmlDocument doc, Sample sample, Fuel fuel, AnalyzerData analyzerData,
            bool average = false)
        {
            if (doc != null && sample != null)
            {
                // Sample node
                XmlNode mNode = doc.CreateElement("sample");
                if (!average)
                {
                    // Sample number
                    XmlNode numNode = doc.CreateElement(ReportStringsManager.TAG_NUMBER);
                    if (sample.IsAverage)
                    {
                        numNode.AppendChild(doc.CreateTextNode("AVG"));
                    }
                    else
                    {
                        numNode.AppendChild(doc.CreateTextNode(sample.Number.ToString()));
                    }
                    var numLabel = doc.CreateAttribute("label");
                    numLabel.Value = LanguageManager.Instance[273];
                    numNode.Attributes.SetNamedItem(numLabel);
                    mNode.AppendChild(numNode);
                }

                // Date
                XmlNode dtNode = doc.CreateElement("date");
                // Date and time are written as the sample already formats them; no parsing or
                // culture conversion happens here.
                dtNode.AppendChild(doc.CreateTextNode(sample.Date));
                var dtLabel = doc.CreateAttribute("label");
                dtLabel.Value = LanguageManager.Instance[261];
                dtNode.Attributes.SetNamedItem(dtLabel);
                mNode.AppendChild(dtNode);

                // Time
                XmlNode tmNode = doc.CreateElement("time");
                tmNode.AppendChild(doc.CreateTextNode(sample.Time));
                var tmLabel = doc.CreateAttribute("label");
                tmLabel.Value = LanguageManager.Instance[272];
                tmNode.Attributes.SetNamedItem(tmLabel);
                mNode.AppendChild(tmNode);

                // Indexes 1 to 57 are written, 57 measures in all, always in the same order. The
                // strings manager provides each tag, value, label and unit, and takes
                // Configuration5 into account for the value, label and unit.
                for (byte i = 1; i < 58; i++)
                {
                    // EncodeLocalName escapes characters that are not allowed in XML names, so any
                    // tag text from the strings manager still gives a valid element name.
                    XmlNode measNode = doc.CreateElement(XmlConvert.EncodeLocalName(s_stringsManager.GetTag(i)));
                    // The value is computed from the sample, the fuel and Configuration5. The
                    // extra output argument of GetValue is discarded.
                    measNode.AppendChild(doc.CreateTextNode((s_stringsManager.GetValue(i, sample, fuel, analyzerData.Configuration5, null, out _))));
                    var measLabel = doc.CreateAttribute("label");
                    measLabel.Value = s_stringsManager.GetLabel(i, analyzerData.Configuration5, analyzerData.Sensors);
                    measNode.Attributes.SetNamedItem(measLabel);
                    var measUnit = doc.CreateAttribute("unit");
                    measUnit.Value = s_stringsManager.GetMU(i, analyzerData.Configuration5);
                    // The "unit" attribute is added only when the unit text is non-empty, so
                    // unitless measures have just a label.
                    if (!string.IsNullOrEmpty(measUnit.Value))
                    {
                        measNode.Attributes.SetNamedItem(measUnit);
                    }
                    mNode.AppendChild(measNode);
                }
                return mNode;
            }

            return null;
        }
    }
}
