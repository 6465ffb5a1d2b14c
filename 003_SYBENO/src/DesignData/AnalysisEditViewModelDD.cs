/*
 * Builds one customer slot in memory with a record, a set of contact fields and twelve samples,
 * then exposes it through string and list properties. The constructor must run before any setter
 * is used, because every setter dereferences mSlot directly. Getters use ?. and would return null
 * only if mSlot were unset. A few properties return constants or language labels instead of
 * reading the slot.
 */
using System;
using System.Collections.Generic;
using EVVARIO.Models;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;

namespace SYBENO.DesignData
{
    public class AnalysisEditViewModelDD
    {

        /// <summary>
        /// The one object all Slot* properties read and write, and the only state they share; the
        /// constructor always assigns it.
        /// </summary>
        private TabCustomer mSlot;

        private List<PrintMeasure> mPrintMeasures;

        public AnalysisEditViewModelDD()
        {
            // The record is built first because it is one of the arguments to the TabCustomer
            // constructor below, and its Operator is set before that handoff.
            Record lRecordN2 = Record.FromEmpty(e_AnalyzerType.K2, 2);
            lRecordN2.Operator = "Meier Peter";
            mSlot = new TabCustomer(e_AnalyzerType.K2, "73214", "191", null, "Land: CH, 9999 Musterdorf", "00 41 55 555 55 55", "info@heating-service.example", "68.iOn Muster", null, "Paul Beispiel", "Musterweg 15", "000 555 55 55", "Reuse", null, null, null, null, null, lRecordN2, null, null);
            // Date is set one minute before the current time; SlotDate reads the slot's
            // DateFormatted rather than this value.
            mSlot.Date = DateTime.Now.AddMinutes(-1);
            mSlot.Id = 0;
            // Runs twelve times, with i from 0 to 11, and each pass adds one TabSample to the
            // slot. The sample number is i cast to uint and its date is i days from now, so the
            // pass with i = 3 adds sample 3 dated three days ahead.
            for (int i = 0; i < 12; i++)
            {
                mPrintMeasures = new List<PrintMeasure> { new PrintMeasure() { Name = "Sauerstoff", Description = "Sauerstoff", Unit = "[%Vol]", Value = "10" } };
                mPrintMeasures.Add(new PrintMeasure() { Name = "CO", Description = "CO", Unit = "[ppm]", Value = "174" });
                mPrintMeasures.Add(new PrintMeasure() { Name = "Übersetzung", Description = "Lambda,  Luftüberschuss", Unit = "[-]", Value = "1.914" });
                mPrintMeasures.Add(new PrintMeasure() { Name = "Verlustlambda", Description = "Verlustlambda", Unit = "[l/-]", Value = "146.9" });
                mPrintMeasures.Add(new PrintMeasure() { Name = "Verlustlambda", Description = "Verlustlambda", Unit = "[l/-]", Value = "146.9" });
                mPrintMeasures.Add(new PrintMeasure() { Name = "Verlustlambda", Description = "Verlustlambda", Unit = "[l/-]", Value = "146.9" });
                mPrintMeasures.Add(new PrintMeasure() { Name = "Verlustlambda", Description = "Verlustlambda", Unit = "[l/-]", Value = "146.9" });
                mPrintMeasures.Add(new PrintMeasure() { Name = "Verlustlambda", Description = "Verlustlambda", Unit = "[l/-]", Value = "146.9" });
                mPrintMeasures.Add(new PrintMeasure() { Name = "Übersetzung", Description = "Lambda,  Luftüberschuss", Unit = "[-]", Value = "1.914" });
                mPrintMeasures.Add(new PrintMeasure() { Name = "Verlustlambda", Description = "Verlustlambda", Unit = "[l/-]", Value = "146.9" });
                mPrintMeasures.Add(new PrintMeasure() { Name = "Verlustlambda", Description = "Verlustlambda", Unit = "[l/-]", Value = "146.9" });
                mPrintMeasures.Add(new PrintMeasure() { Name = "Verlustlambda", Description = "Verlustlambda", Unit = "[l/-]", Value = "146.9" });
                mPrintMeasures.Add(new PrintMeasure() { Name = "Verlustlambda", Description = "Verlustlambda", Unit = "[l/-]", Value = "146.9" });
                mPrintMeasures.Add(new PrintMeasure() { Name = "Sauerstoff", Description = "Sauerstoff", Unit = "[l/-]", Value = "0.0461"});
                // The sample receives mSlot itself as its first argument as well as being added to
                // mSlot.Samples.
                mSlot.Samples.Add(new TabSample(mSlot, null, (uint)(i), DateTime.Now.AddDays(i), null, (byte)(77), null, 88, "Reuse"));
            }


        }

        /// <summary>
        /// Read-only; returns the slot's preformatted date text, or null if there is no slot.
        /// </summary>
        public string SlotDate
        {
            get
            {
                return mSlot?.DateFormatted;
            }
        }

        /// <summary>
        /// Like the other Slot* string properties, the getter tolerates a null slot while the
        /// setter writes straight into mSlot. Values set through these properties land in the
        /// TabCustomer built by the constructor.
        /// </summary>
        public string SlotName
        {
            get
            {
                return mSlot?.Name;
            }
            set
            {
                mSlot.Name = value;
            }
        }

        public string SlotSurname
        {
            get
            {
                return mSlot?.Surname;
            }
            set
            {
                mSlot.Surname = value;
            }
        }

        public string SlotNotes
        {
            get
            {
                return mSlot?.Notes;
            }
            set
            {
                mSlot.Notes = value;
            }
        }

        public string SlotAddress
        {
            get
            {
                return mSlot?.Address;
            }
            set
            {
                mSlot.Address = value;
            }
        }

        public string SlotBoiler
        {
            get
            {
                return mSlot?.Boiler;
            }
            set
            {
                mSlot.Boiler = value;
            }
        }

        /// <summary>
        /// Returns a fixed literal instead of reading mSlot, and the setter discards any value, so
        /// edits here never persist; the literal is the same one set as the record's Operator in
        /// the constructor.
        /// </summary>
        public string SlotOperator
        {
            get
            {
                return "Meier Peter";
            }
            set
            {

            }
        }

        public string SlotOperatorAddress
        {
            get
            {
                return mSlot?.OperatorAddress;
            }
            set
            {
                mSlot.OperatorAddress = value;
            }
        }


        public string SlotOperatorPhone
        {
            get
            {
                return mSlot?.OperatorPhone;
            }
            set
            {
                mSlot.OperatorPhone = value;
            }
        }

        public string SlotOperatorEmail
        {
            get
            {
                return mSlot?.OperatorEmail;
            }
            set
            {
                mSlot.OperatorEmail = value;
            }
        }

        /// <summary>
        /// Both progress properties are constants: visibility is always true and the value is
        /// always 44.
        /// </summary>
        public bool SampleProgressVisible
        {
            get
            {
                return true;
            }
        }

        public int SampleProgressValue
        {
            get
            {
                return 44;
            }
        }

        /// <summary>
        /// Returns the slot's sample list, which holds the samples added by the constructor loop.
        /// </summary>
        public List<TabSample> Samples
        {
            get
            {
                return mSlot?.Samples;
            }
        }

        /// <summary>
        /// The labels come from the language constants, with the argument 14 passed through
        /// unchanged; LabelSurname uses a constant that takes no argument.
        /// </summary>
        public string LabelBurner
        {
            get
            {
                return MITEVEX.Lang.Core.LangConsts.Burner(14);
            }
        }

        public string LabelBurnerAddress
        {
            get
            {
                return MITEVEX.Lang.Core.LangConsts.BurnerAddress(14);
            }
        }

        public string LabelSurname
        {
            get
            {
                return MITEVEX.Lang.Core.LangConsts.Surname;
            }
        }



    }
}
