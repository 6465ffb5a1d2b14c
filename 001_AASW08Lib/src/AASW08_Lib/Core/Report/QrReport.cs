/*
 * Splits a comma-separated string into consecutive triples of description, value and unit,
 * building the Items list each time RawContent is set. Parsing happens inside the private setter,
 * which the constructor calls, so Items is always rebuilt from the latest content. Fields left
 * over after the last full triple are dropped.
 */
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.K1.Data.Analyzer;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using mitevex.j1grpc;
using System;
using System.Collections.Generic;

namespace AASW08_Lib.Core.Report
{
    public class QrReport
    {
        string rawContent;
        public string RawContent { get => rawContent; private set
            {
                rawContent = value;
                Items = new List<QrReportItem>();

                var splitted = rawContent.Split(new char[] { ',' });

                // The loop runs length/3 times, so "CO,12,ppm,O2" gives 4 fields, one item, and
                // "O2" is discarded; a null string throws at Split.
                for(int i = 0; i < (splitted.Length / 3); i++)
                {
                    if (3 * i + 2 >= splitted.Length)
                        break;

                    Items.Add(new QrReportItem() 
                    {
                        Description = splitted[3 * i],
                        Value = splitted[3 * i + 1],
                        UM = splitted[3 * i + 2]
                    });
                }
            }
        }

        public QrReport(string rawContent)
        {
            RawContent = rawContent;
        }

        public List<QrReportItem> Items { get; private set; }

        public class QrReportItem
        {
            public string Description { get; set; }
            public string Value { get; set; }
            public string UM { get; set; }

            public override string ToString()
            {
                // Value and unit are joined with no separator, e.g. "CO; 12ppm".
                return Description + "; " + Value + UM;
            }
        }
    }
}
