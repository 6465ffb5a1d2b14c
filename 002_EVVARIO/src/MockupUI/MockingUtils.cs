/*
 * Builds demonstration data for the mockup interface. One helper replaces a database file with the
 * bytes of a supplied stream. Another builds an in-memory tree of customers, sites, interventions
 * and samples. A third walks that tree and saves it through a memory service. MockCustomersV7
 * returns unsaved objects, and MockDatabaseV7 saves each level before its children so that each
 * child can be linked to its parent's identifier. No state is kept between calls, and every call
 * builds fresh objects.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using System.IO;

using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;

using EVVARIO.Models;
using EVVARIO.Services;
using EVVARIO.Models.J1;

using Google.Protobuf;
using mitevex.j1grpc;
using Logger = MITEVEX.Utility.Core.Logger;

namespace EVVARIO.MockupUI
{
    /// <summary>
    /// Holds only static helpers and no fields, so the methods can be called in any order;
    /// MockDatabaseV7 calls MockCustomersV7 itself.
    /// </summary>
    public class MockingUtils
    {

        /// <summary>
        /// Replaces the file at officialDatabasePath with the contents of mockDatabaseAssetStream,
        /// read from the stream's current position to its end. The stream is disposed on exit, so
        /// the caller must not reuse it. Any I/O failure, such as a missing directory or a locked
        /// file, is thrown to the caller, possibly after the old file has already been deleted.
        /// </summary>
        public static void ImportSampleDatabase(string officialDatabasePath, Stream mockDatabaseAssetStream)
        {
            Logger.W("Enter ImportSampleDatabase", "EVVARIO");
            Logger.W($"DBPath: {officialDatabasePath}", "EVVARIO");

            // The existence check is logged both before the delete and after the copy, so the log
            // shows whether the file was actually replaced.
            bool exists = false;
            exists = File.Exists(officialDatabasePath);
            Logger.W($"Sample database exists: {exists}", "EVVARIO");
            if (exists)
            {
                File.Delete(officialDatabasePath);
                Logger.W("Old sample database deleted", "EVVARIO");
            }

            // The using block closes the caller's stream when the copy ends, even if it throws;
            // assetStream and mockDatabaseAssetStream refer to the same object.
            using (Stream assetStream = mockDatabaseAssetStream)
            {
                Logger.W($"Creating sample database: {officialDatabasePath}", "EVVARIO");

                // Use FileStream object to write to the specified file path.
                using (FileStream outputFileStream = new FileStream(officialDatabasePath, FileMode.Create))
                {
                    // Now write the file in blocks.

                    // Total number of bytes written:
                    int totalBytesCopied = 0;

                    // Count of bytes written so far:
                    int bytesCopied = 0;

                    // 1k buffer:
                    byte[] buffer = new byte[1024];

                    // Copy the input stream bytes to the output in blocks 
                    // of size buffer.Length.
                    while ((bytesCopied = mockDatabaseAssetStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        // Only bytesCopied bytes are written, because a Read may fill the buffer
                        // only partly: for a 2500-byte asset the reads return 1024, 1024 and 452,
                        // and then 0 ends the loop.
                        outputFileStream.Write(buffer, 0, bytesCopied);
                        totalBytesCopied += bytesCopied;
                    }

                    // The total lets the log be checked against the asset size; zero means the
                    // stream was empty or already at its end.
                    Logger.W($"Bytes written into the sample database: {totalBytesCopied.ToString()}", "EVVARIO");
                }
            }

            // Checked again after the FileStream has been disposed, so the logged result reflects
            // the file as written and closed.
            exists = File.Exists(officialDatabasePath);
            Logger.W($"Sample database exists: {exists} at {officialDatabasePath}", "EVVARIO");

            Logger.W("Exit ImportSampleDatabase", "EVVARIO");
        }

        /// <summary>
        /// Mock J1 objects (v1.3, ARA)
        /// </summary>
        public static List<TabCustomer> MockCustomersV7(int count)
        {
            // Ten fuels with IDs 0 to 9 are shared by every customer. The intervention loop below
            // also indexes them as f[0] to f[4], so this list must keep at least five entries.
            List<FuelLib> f = new List<FuelLib>();

            for (uint ID = 0; ID < 10; ID++)
            {
                var j1Fuel = new J1Fuel(new Fuel()
                {
                    FuelId = ID,
                    A1 = ID,
                    B = ID,
                    Nome = $"Fuel {ID}",
                    Nomefisso = 1,
                });
                f.Add(j1Fuel);
            }

            List<AnalysisDataElement> aad = new List<AnalysisDataElement>();
            for (int i = 0; i < 17; i++)
            {
                // Seventeen analysis elements with measure types 15 through 31, computed as i +
                // 15. The same list goes to every customer and sets how many measures each sample
                // gets.
                aad.Add(new AnalysisDataElement() { Id = (MeasureType)(i + 15), });
            }

            var customerList = new List<TabCustomer>();

            // Customers are numbered from 1, so a count of zero or less returns an empty list; c
            // also seeds the text fields and the derived numbers below.
            for (int c = 1; c <= count; c++)
            {
                // Text fields embed c so that each customer can be told apart. ToTabCustomer
                // receives the current time, an empty sensor list, the shared fuel list and the
                // shared analysis elements.
                TabCustomer tabCustomer = (new Cliente()
                {
                    Ragionesociale = $"Customer {c}",
                    Referente = "Sample Company S.p.A.",
                    Address = $"Via Roma {c}",
                    Postal = $"2098{c}",
                    City = "Milano",
                    Telefono = $"+39 02 000 000 {c}",
                    Email = "office@company.example",
                    State = "Italy",
                    Country = "Italy",
                    Note = "",
                }).ToTabCustomer(
                    DateTime.Now, 
                    $"sourceCustomer{c}",
                    $"label{c}",
                    new List<SensorLib>(),
                    f,
                    0,
                    aad);

                customerList.Add(tabCustomer);

                Sito s1 = new Sito()
                {
                    Nomegeneratore = "Sterling",
                    ManufacturerEquip = "Verisk",
                    ModelEquip = "Bierzo",
                    SerialEquip = "SN.123465",
                    Potenzageneratore = "6000hp",
                    Tipogeneratore = "Gas Turbine",
                    Note = "Azionamento ReCompressori Alta Pressione A1/A2 [Unit301] [Rilevazione-31-3-2016].",
                };

                // Each customer gets exactly two sites that share the same equipment data and
                // differ only in generator name.
                tabCustomer.Sites.Add(s1.ToTabSito());

                Sito s2 =
                    new Sito()
                    {
                        Nomegeneratore = "Montecitorio",
                        ManufacturerEquip = "Verisk",
                        ModelEquip = "Bierzo",
                        SerialEquip = "SN.123465",
                        Potenzageneratore = "6000hp",
                        Tipogeneratore = "Gas Turbine",
                        Note = "Azionamento ReCompressori Alta Pressione A1/A2 [Unit301] [Rilevazione-31-3-2016].",
                    };

                tabCustomer.Sites.Add(s2.ToTabSito());

                // The outer loop runs once per site, which is twice, and the inner foreach visits
                // every site on each pass. Each site therefore receives 2 × 5 = 10 interventions,
                // and each customer gets 20 interventions and 80 samples.
                for (int distributed = 0; distributed < tabCustomer.Sites.Count; distributed++)
                {
                    foreach (TabSito tabSito in tabCustomer.Sites)
                    {
                        for (int i = 0; i < 5; i++)
                        {
                            // Date, altitude and humidity scale with c × distributed × i. For
                            // customer 2, distributed 1 and i 3, the date is six days back and the
                            // altitude is 600. Whenever distributed or i is 0, the date is now and
                            // both altitude and humidity are 0.
                            var Intervento = new TabIntervento()
                            {
                                Date = DateTime.Now.AddDays(-c * distributed * i),
                                Operator = $"Client {c}, {distributed}-th Site, {i}-th Intervento",
                                DataloggerMode = mitevex.j1grpc.DataloggerMode.Register,
                                Altitude = c * distributed * i * 100,
                                AltitudeMU = AltitudeMeasureUnit.M,
                                RhAir = c * distributed * i,
                                Notes = $"Notes c{c}, d{distributed}, i{i}. Etiam pretium lectus vitae dolor malesuada tincidunt non vitae augue. Vestibulum sit amet quam tincidunt nibh commodo bibendum. Sed ut diam sed orci semper bibendum. Fusce eget gravida dui. Suspendisse volutpat gravida malesuada. Vivamus nec accumsan est. Morbi iaculis maximus dui rutrum consectetur. Pellentesque nisi lectus, auctor quis malesuada vitae, scelerisque nec velit. Donec vel odio consectetur, efficitur mauris nec, hendrerit magna. Curabitur vitae viverra elit. Suspendisse ornare suscipit lacus et tempus. Sed id libero in massa suscipit vestibulum. Cras ac laoreet eros, quis molestie libero.",
                                FuelRaw = f[i].ToRawByte(),
                            };
                            // FuelRaw takes fuels 0 to 4 by the loop index i, so the same five
                            // fuels repeat on every site and every pass.
                            tabSito.Interventi.Add(Intervento);

                            // Adding Samples
                            for (int j = 0; j < 4; j++)
                            {
                                // Four samples per intervention, numbered 1 to 4 and dated 0 to 3
                                // days back, with the date converted by DateTimeToJ1.
                                Analysis analysis = new Analysis
                                {
                                    Numero = (uint)(j + 1),
                                    Dataora = MITEVEX.Utility.Core.Utility.DateTimeToJ1(DateTime.Now.AddDays(-j)),
                                    Tipo = 0,
                                    Usernotes = $"Sample {j.ToString()}"
                                };

                                AnalysisStrct analysisStruct = new AnalysisStrct();

                                // One measure per analysis element gives 17 measures per sample,
                                // each with Value and DestValue equal to its index a.
                                for (int a = 0; a < aad.Count; a++)
                                {
                                    MeasureStrct ms;
                                    // Tipo is set to 0 above, so only the else branch runs here.
                                    // The other branch breaks after a = 3, which gives four
                                    // measures with a fixed type and unit.
                                    if (analysis.Tipo == 3)
                                    {
                                        if (a > 3) break;

                                        ms = new MeasureStrct()
                                        {
                                            Status = MeasureStatus.Normal,
                                            Type = MeasureType.EmissionGaugeConcentration__870,
                                            Unit = MeasureUnitType.Ppmv_XxxMinN3__0,
                                            Value = (double)a,
                                            DestUnit = MeasureUnitType.Ppmv_XxxMinN3__0,
                                            DestValue = (double)a,
                                            DestValueRepr = $"{a.ToString()}"
                                        };
                                    }
                                    else
                                    {
                                        // Takes its type from the analysis element at the same
                                        // index, so the measure types follow aad in order from 15
                                        // to 31.
                                        ms = new MeasureStrct()
                                        {
                                            Status = MeasureStatus.Normal,
                                            Type = aad[a].Id,
                                            Unit = MeasureUnitType.Ppmv_XxxMinN3__2,
                                            Value = (double)a,
                                            DestUnit = MeasureUnitType.MgM3__1,
                                            DestValue = (double)a,
                                            DestValueRepr = $"{a.ToString()}"
                                        };
                                    }

                                    analysisStruct.Measures.Add(ms);
                                }

                                // The measures are serialized with protobuf into Strct before
                                // conversion, so ToTabSample works on the filled structure.
                                analysis.Strct = analysisStruct.ToByteString();

                                var s = analysis.ToTabSample();

                                // Fourteen fixed print rows, identical for every sample. Several
                                // rows are "-" placeholders, and the nox and ncv names each appear
                                // twice.
                                List<PrintMeasure> pml = new List<PrintMeasure>();
                                pml.Add(new PrintMeasure()
                                {
                                    Name = "analysis_sample_nox",
                                    Description = "analysis_sample_nox",
                                    Unit = "ppm",
                                    Value = "567",
                                });
                                pml.Add(new PrintMeasure()
                                {
                                    Name = "analysis_sample_eff",
                                    Description = "analysis_sample_eff",
                                    Unit = "%",
                                    Value = "97",
                                });
                                pml.Add(new PrintMeasure()
                                {
                                    Name = "analysis_mol_list_ncv",
                                    Description = "The net calorific value in KiloCalories per normal meter cube (net calorific value in Kcal/Nm³)",
                                    Unit = "unit_kcal_nm3",
                                    Value = "8977.4",
                                });
                                pml.Add(new PrintMeasure()
                                {
                                    Name = "analysis_mol_list_gcv",
                                    Description = "-",
                                    Unit = "-",
                                    Value = "-",
                                });
                                pml.Add(new PrintMeasure()
                                {
								    Name = "analysis_sample_so2_formula",
	                                Description = "-",
	                                Unit = "-",
	                                Value = "-",
                                });
                                pml.Add(new PrintMeasure()
                                {
                                    Name = "-",
                                    Description = "-", 
                                    Unit = "-", 
                                    Value = "-",
                                });
                                pml.Add(new PrintMeasure()
                                {
                                    Name = "-",
                                    Description = "-", 
                                    Unit = "-", 
                                    Value = "-",
                                });
                                pml.Add(new PrintMeasure()
                                {
                                    Name = "-",
                                    Description = "-", 
                                    Unit = "-", 
                                    Value = "-",
                                });
                                pml.Add(new PrintMeasure()
                                {
                                    Name = "analysis_mol_list_ncv",
                                    Description = "The net calorific value in KiloCalories per normal meter cube (net calorific value in Kcal/Nm³)",
                                    Unit = "unit_kcal_nm3",
                                    Value = "8977.4",
                                });
                                pml.Add(new PrintMeasure()
                                {
                                    Name = "-",
                                    Description = "-", 
                                    Unit = "-", 
                                    Value = "-",
                                });
                                pml.Add(new PrintMeasure()
                                {
                                    Name = "-",
                                    Description = "-", 
                                    Unit = "-", 
                                    Value = "-",
                                });
                                pml.Add(new PrintMeasure()
                                {
                                    Name = "-",
                                    Description = "-", 
                                    Unit = "-", 
                                    Value = "-",
                                });
                                pml.Add(new PrintMeasure()
                                {
                                    Name = "-",
                                    Description = "-", 
                                    Unit = "-", 
                                    Value = "-",
                                });
                                pml.Add(new PrintMeasure()
                                {
                                    Name = "analysis_sample_nox",
                                    Description = "analysis_sample_nox", 
                                    Unit = "-", 
                                    Value = "30",
                                });
                                // Attached to the converted sample after ToTabSample, not to the
                                // Analysis, so these rows are not part of the serialized Strct.
                                s.SetVolatileMeasures(pml);

                                // The sample is added to the intervention object created above,
                                // which completes the customer → site → intervention → sample
                                // tree.
                                Intervento.Samples.Add(s);
                            }
                        }
                    }
                }
            }

            // The returned tree lives only in memory; MockDatabaseV7 persists it.
            return customerList;
        }

        /// <summary>
        /// Builds count customers and saves them depth first: the customer, then each site, then
        /// each intervention, then each sample. Every site and intervention link reads its parent's
        /// Id with .Value, which throws InvalidOperationException if the parent save left Id null.
        /// The method returns true whenever it completes. Any exception from the service propagates
        /// and leaves the records already saved in place.
        /// </summary>
        public static async Task<bool> MockDatabaseV7(IMemoriesService _MemoryService, int count)
        {
            List<TabCustomer> customers = MockCustomersV7(count);

            foreach (TabCustomer TC in customers)
            {
                // The customer must be saved before its sites, because the site link below reads
                // the customer's Id.
                await _MemoryService.SaveCustomer(TC);

                foreach (TabSito TS in TC.Sites)
                {
                    // The link is set after SaveCustomer so that it uses the identifier the save
                    // produced.
                    TS.Customer = TC.Id.Value;
                    await _MemoryService.SaveSito(TS);

                    foreach (var TI in TS.Interventi)
                    {
                        // Set after SaveSito for the same reason, since each intervention refers
                        // to its site's Id.
                        TI.Site = TS.Id.Value;
                        await _MemoryService.SaveIntervento(TI);

                        foreach (var TSa in TI.Samples)
                        {
                            // Re-set IDs if this is allocated memory
                            TSa.MemoryId = null;

                            // Assigned as a nullable without .Value, so a null intervention Id
                            // passes through here instead of throwing.
                            TSa.InterventoId = TI.Id;
                            await _MemoryService.SaveSample(TSa);
                        }
                    }
                }
            }

            // Reaching this point means every customer, site, intervention and sample has been
            // handed to the service in order.
            return true;
        }
    }
}
