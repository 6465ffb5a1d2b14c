/*
 * Builds one fixed sample in memory and exposes it through read-only and pass-through properties.
 * The constructor creates a customer record dated one minute before the current time. It then
 * fills a list of measures, picks one of them as the selected measure, and finally wraps the
 * customer in a TabSample that backs Notes and Number. Measures and SelectedMeasure read the
 * constructor's fields directly, while Notes and Number go through _sample.
 */
using EVVARIO.Models;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using System;
using System.Collections.Generic;
using MITEVEX.Lang.Core;

namespace SYBENO.DesignData
{
    public class AnalysisEditSampleViewModelDD
    {
        TabSample _sample;
        /// <summary>
        /// Holds 45 measures in insertion order. Entries repeat by value (for example "NO2" with
        /// value "44" sits at indexes 1, 16 and 31), but each Add creates a separate object, and
        /// every Value is stored as text, not as a number.
        /// </summary>
        List<PrintMeasure> _measures;
        PrintMeasure _selectedMeasure;

        public AnalysisEditSampleViewModelDD()
        {
            var tabdevice = new TabCustomer( AASW08_Lib.Core.Data.Analyzer.e_AnalyzerType.EX2, "EX 2", "Sample Customer", null, "Example Trading Ltd.", "1 Example Street", "00000", "Corsica", null, "555-0100", "customer@mail.example", "", "", null, null, null, null, null, null, null, null);
            // The date depends on the clock at construction, so each new instance carries a
            // different timestamp.
            tabdevice.Date = DateTime.Now.AddMinutes(-1);
            tabdevice.Id = 0;

            _measures = new List<PrintMeasure>();
            _measures.Add(new PrintMeasure() { Name = "NO", Description = "NO", Unit = "ppm", Value = "123" });
            _measures.Add(new PrintMeasure() { Name = "NO2", Description = "NO2", Unit = "ppm", Value = "44" });
            // Taken right after the second Add, so it is the "NO2" entry at index 1. Later Adds
            // only append, so this reference stays the list's second element. The
            // identical-looking NO2 entries at indexes 16 and 31 are different objects and are not
            // the same reference as this one.
            _selectedMeasure = _measures[1]; // Main measure

            _measures.Add(new PrintMeasure() { Name = "CO", Description = "Carbon Monoxide", Unit = "ppm", Value = "12249" });
            _measures.Add(new PrintMeasure() { Name = "xx", Description = "xx", Unit = "xx", Value = "67575" });
            _measures.Add(new PrintMeasure() { Name = "xx", Description = "xx", Unit = "xx", Value = "67575" });
            _measures.Add(new PrintMeasure() { Name = "xx", Description = "xx", Unit = "xx", Value = "67575" });
            _measures.Add(new PrintMeasure() { Name = "xx", Description = "xx", Unit = "xx", Value = "67575" });
            _measures.Add(new PrintMeasure() { Name = "xx", Description = "xx", Unit = "xx", Value = "67575" });
            _measures.Add(new PrintMeasure() { Name = "CO", Description = "Carbon Monoxide", Unit = "ppm", Value = "12249" });
            _measures.Add(new PrintMeasure() { Name = "xx", Description = "xx", Unit = "xx", Value = "67575" });
            _measures.Add(new PrintMeasure() { Name = "xx", Description = "xx", Unit = "xx", Value = "67575" });
            _measures.Add(new PrintMeasure() { Name = "xx", Description = "xx", Unit = "xx", Value = "67575" });
            _measures.Add(new PrintMeasure() { Name = "xx", Description = "xx", Unit = "xx", Value = "67575" });
            _measures.Add(new PrintMeasure() { Name = "xx", Description = "xx", Unit = "xx", Value = "67575" });
            _measures.Add(new PrintMeasure() { Name = "NO", Description = "NO", Unit = "xx", Value = "11213" });
            _measures.Add(new PrintMeasure() { Name = "NO", Description = "NO", Unit = "ppm", Value = "123" });
            _measures.Add(new PrintMeasure() { Name = "NO2", Description = "NO2", Unit = "ppm", Value = "44" });
            _measures.Add(new PrintMeasure() { Name = "CO", Description = "Carbon Monoxide", Unit = "ppm", Value = "12249" });
            _measures.Add(new PrintMeasure() { Name = "xx", Description = "xx", Unit = "xx", Value = "67575" });
            _measures.Add(new PrintMeasure() { Name = "xx", Description = "xx", Unit = "xx", Value = "67575" });
            _measures.Add(new PrintMeasure() { Name = "xx", Description = "xx", Unit = "xx", Value = "67575" });
            _measures.Add(new PrintMeasure() { Name = "xx", Description = "xx", Unit = "xx", Value = "67575" });
            _measures.Add(new PrintMeasure() { Name = "xx", Description = "xx", Unit = "xx", Value = "67575" });
            _measures.Add(new PrintMeasure() { Name = "CO", Description = "Carbon Monoxide", Unit = "ppm", Value = "12249" });
            _measures.Add(new PrintMeasure() { Name = "xx", Description = "xx", Unit = "xx", Value = "67575" });
            _measures.Add(new PrintMeasure() { Name = "xx", Description = "xx", Unit = "xx", Value = "67575" });
            _measures.Add(new PrintMeasure() { Name = "xx", Description = "xx", Unit = "xx", Value = "67575" });
            _measures.Add(new PrintMeasure() { Name = "xx", Description = "xx", Unit = "xx", Value = "67575" });
            _measures.Add(new PrintMeasure() { Name = "xx", Description = "xx", Unit = "xx", Value = "67575" });
            _measures.Add(new PrintMeasure() { Name = "NO", Description = "NO", Unit = "xx", Value = "11213" });
            _measures.Add(new PrintMeasure() { Name = "NO", Description = "NO", Unit = "ppm", Value = "123" });
            _measures.Add(new PrintMeasure() { Name = "NO2", Description = "NO2", Unit = "ppm", Value = "44" });
            _measures.Add(new PrintMeasure() { Name = "CO", Description = "Carbon Monoxide", Unit = "ppm", Value = "12249" });
            _measures.Add(new PrintMeasure() { Name = "xx", Description = "xx", Unit = "xx", Value = "67575" });
            _measures.Add(new PrintMeasure() { Name = "xx", Description = "xx", Unit = "xx", Value = "67575" });
            _measures.Add(new PrintMeasure() { Name = "xx", Description = "xx", Unit = "xx", Value = "67575" });
            _measures.Add(new PrintMeasure() { Name = "xx", Description = "xx", Unit = "xx", Value = "67575" });
            _measures.Add(new PrintMeasure() { Name = "xx", Description = "xx", Unit = "xx", Value = "67575" });
            _measures.Add(new PrintMeasure() { Name = "CO", Description = "Carbon Monoxide", Unit = "ppm", Value = "12249" });
            _measures.Add(new PrintMeasure() { Name = "xx", Description = "xx", Unit = "xx", Value = "67575" });
            _measures.Add(new PrintMeasure() { Name = "xx", Description = "xx", Unit = "xx", Value = "67575" });
            _measures.Add(new PrintMeasure() { Name = "xx", Description = "xx", Unit = "xx", Value = "67575" });
            _measures.Add(new PrintMeasure() { Name = "xx", Description = "xx", Unit = "xx", Value = "67575" });
            _measures.Add(new PrintMeasure() { Name = "xx", Description = "xx", Unit = "xx", Value = "67575" });
            _measures.Add(new PrintMeasure() { Name = "NO", Description = "NO", Unit = "xx", Value = "11213" });

            // Created last, from the customer built above. Nothing else in the constructor reads
            // _sample, but Notes and Number do, so both depend on this assignment having run.
            _sample = new TabSample(tabdevice, null, 1, DateTime.Now, null, 55, null, 66, @"");
        }

        /// <summary>
        /// Returns a constant and does not format any date from _sample or the customer.
        /// </summary>
        public string DateFormatted => @"";

        /// <summary>
        /// Returns the field's list itself, not a copy, so adding or removing items through this
        /// property changes the entries held here.
        /// </summary>
        public List<PrintMeasure> Measures => _measures;

        /// <summary>
        /// There is no setter, so the value stays the measure chosen in the constructor.
        /// </summary>
        public PrintMeasure SelectedMeasure => _selectedMeasure;

        /// <summary>
        /// Reads and writes go straight to _sample.Notes with no extra logic, and no change
        /// notification is raised here.
        /// </summary>
        public string Notes { get => _sample.Notes; set
            {
                _sample.Notes = value;
            }
        }

        /// <summary>
        /// Built as the phrase at id 3127, then ": ", then either the phrase at id 1132 when the
        /// sample's number equals TabSample.InvalidNumber, or the number's own ToString text.
        /// Because of the ?. operators, a null _sample would give the label and colon followed by
        /// nothing instead of throwing. The constructor always assigns _sample, though.
        /// </summary>
        public string Number => LanguageManager.Instance[(LanguageManager.PhraseIds)3127] + @": " + ((_sample?.Number == TabSample.InvalidNumber ? (string)LanguageManager.Instance[(LanguageManager.PhraseIds)1132] : _sample?.Number.ToString()) );
    }
}
