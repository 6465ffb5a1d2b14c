/*
 * Maps one row of the SQLite table "sito", holding a generator's tag, manufacturer, model, serial
 * number, power, type and notes. [Ignore] members add UI labels and an in-memory Interventi list,
 * which starts empty. FriendlyName builds the display name and falls back to a localized label
 * plus J1IdSito when Tag is blank.
 */
namespace EVVARIO.Models
{
    using AASW08_Lib.Core.Data.Analyzer;
    using SQLite;
    using mitevex.j1grpc;
    using MITEVEX.Lang;
    using MITEVEX.Lang.Core;
    using System;
    using System.Collections.Generic;

    [Table("sito")]
    public class TabSito
    {
        [PrimaryKey]
        [AutoIncrement]
        public uint? Id { get; set; }

        [Column("cliente")]
        public uint Customer { get; set; }


        [Column("nomegeneratore")]
        [MaxLength(40)]
        public string Tag { get; set; }
        /// <summary>
        /// Passes false, so the manufacturer is never part of this label.
        /// </summary>
        [Ignore]
        public string TagUI { get { return FakeForAddNew ? string.Format(LanguageManager.Instance[LangIndex.PTR_ADD_NEW_ITEM_FORMAT], LanguageManager.Instance[LangIndex.SYS_SITE]) : FriendlyName(false); } }//ritorno per il ContentView

        [Column("produttore")]
        [MaxLength(40)]
        public string Manufacturer { get; set; }

        [Column("modello")]
        [MaxLength(40)]
        public string Model { get; set; }

        [Column("numeroseriale")]
        [MaxLength(40)]
        public string SerialNumber { get; set; }

        [Column("potenzageneratore")]
        [MaxLength(40)]
        public string Power { get; set; }

        [Column("tipogeneratore")]
        [MaxLength(40)]
        public string Type { get; set; }

        [Column("note")]
        [MaxLength(40)]
        public string Notes { get; set; }
        /// <summary>
        /// Blank notes show the localized comments label followed by " ... "; otherwise the notes
        /// are trimmed.
        /// </summary>
        [Ignore]
        public string NotesUI { get { return ((string.IsNullOrWhiteSpace(Notes)) ? (LanguageManager.Instance[LangIndex.ALL_COMMENTS] + " ... ") : (Notes.Trim())); } }

        public uint J1IdSito { get; set; }

        [Ignore]
        public List<TabIntervento> Interventi { get; set; }

        [Ignore]
        public bool IsChanged { get; set; }
        [Ignore]
        public mitevex.j1grpc.Sito StillExists { get; internal set; }


        [Ignore]
        public bool FakeForAddNew { get; internal set; } = false;

        public TabSito()
        {
            Interventi = new List<TabIntervento>();
        }

        /// <summary>
        /// Example: with Tag blank, J1IdSito 7 and Manufacturer "M", the result is the site label
        /// followed by " 7 - M -". A blank manufacturer adds nothing.
        /// </summary>
        public string FriendlyName(bool addManufacturer = true)
        {
            string name = "";
            if (String.IsNullOrWhiteSpace(Tag))
                name += LanguageManager.Instance[LangIndex.SYS_SITE] + $" {J1IdSito}";
            else
                name += Tag;
            if (addManufacturer)
            {
                if (!String.IsNullOrWhiteSpace(Manufacturer))
                    name += $" - {Manufacturer} -";
            }
            return name;
        }

        public override string ToString()
        {
            // Returns the localized SYS_INTERVENTO text, whatever the field values.
            return LanguageManager.Instance[LangIndex.SYS_INTERVENTO];
        }
    }
}
