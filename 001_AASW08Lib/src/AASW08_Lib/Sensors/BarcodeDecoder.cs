/*
 * Reads serial numbers, batch codes and an interferent value out of a scanned code string, using
 * the format strings given to the decoder. Each format is parsed once into field offsets and
 * lengths. Every public method first picks the first format whose expected length fits the code,
 * throwing when none does, and then cuts the needed substring at the stored offset. Logging goes
 * through a small internal wrapper over the shared utility logger.
 */
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;

namespace AASW08_Lib.Sensors
{
    public class BarcodeDecoder
    {
        private List<BorcdeFormats> _barcodeFormats;

        public BarcodeDecoder(params string[] formats)
        {
            _barcodeFormats = new List<BorcdeFormats>();

            for (int i = 0; i < formats?.Length; i++)
            {
                if (!string.IsNullOrWhiteSpace(formats[i]))
                {
                    _barcodeFormats.Add(new BorcdeFormats(formats[i]));
                }
            }

            // Blank or missing formats leave the list empty, so an error is logged and a built-in
            // format string is added, giving Filter at least one entry to try.
            if (_barcodeFormats.Count == 0)
            {
                Logger.E(null, "No rules for decoding Barcode found - Formats: {0}", string.Join(", ", formats ?? new string[0]));
                _barcodeFormats.Add(new BorcdeFormats("20x0x7x7x5x7x2"));
            }
        }

        private BorcdeFormats Filter(string data)
        {
            // Formats are tried in the order given to the constructor and the first match wins, so
            // a permissive format placed first hides every later one.
            foreach (var format in _barcodeFormats)
            {
                if (format.IsOkSpecificFormat(data))
                {
                    return format;
                }
            }

            Logger.E(null, "Data {0} doesn't match format specificated", data);
            throw new Exception("Data " +  data + "doesn't match any format specificated: " + string.Join(", ",
                _barcodeFormats.Select(c => c.Format).ToArray()));
        }

        public string Format(string qr)
        {
            return Filter(qr).Format;
        }

        public uint SerialNumberForChemist(string qr)
        {
            string serial = qr.Substring(Filter(qr).serialNoStart, Filter(qr).serialCount);

            uint serialNum = (uint)Int64.Parse(serial);

            if (Filter(qr).additinalSerialNumber > 0)
            {
                // The prefix is added in millions: additinalSerialNumber 12 and serial digits
                // 345678 give 12345678.
                serialNum += Filter(qr).additinalSerialNumber * 1000000;
                Logger.i("additinalSerialNumber calculate  ->" + serialNum.ToString() + $" space = {serial}, additinalSerialNumber = {Filter(qr).additinalSerialNumber.ToString()}");
            }
            return serialNum;
        }

        public string SerialNumberForJ1(string qr)
        {
            BorcdeFormats match = Filter(qr);

            string sn;
            uint serialNum;

            // TryParse picks the path: non-numeric or out-of-range digits are returned as text, or
            // as the whole trimmed code when the format is permissive, and the million offset is
            // skipped.
            bool res = uint.TryParse(sn = qr.Substring(match.serialNoStart, match.serialCount), out serialNum);

            if (res == false)
            {
                if (match.permissiveMode)
                {
                    sn = qr.Trim();
                }

                Logger.i(null, "Result SN = " + sn);
                return sn;
            }

            if (Filter(qr).additinalSerialNumber > 0)
            {
                serialNum += Filter(qr).additinalSerialNumber * 1000000;
                Logger.i("additinalSerialNumber calculate  ->" + serialNum.ToString() + $" space = {sn}, additinalSerialNumber = {Filter(qr).additinalSerialNumber.ToString()}");
            }
            // The number is returned in decimal, so leading zeros of the scanned digits are
            // dropped: "000123" becomes "123".
            sn = serialNum.ToString();

            return sn;
        }

        public bool Batch(string qr, out ushort batch)
        {
            // A batch length of zero means the format has no batch field, so false is returned
            // without reading the code.
            if (Filter(qr).batchCode > 0)
            {
                try
                {
                    // Substring failures, non-digits and values above 65535 are caught and logged,
                    // leaving batch 0 and returning false.
                    batch = ushort.Parse(qr.Substring(Filter(qr).batchCodeStart, Filter(qr).batchCode));
                    return true;
                }
                catch (Exception exc)
                {
                    Logger.E(exc, "Batch parsing - Error from QR ->{0}", qr);
                }
            }

            batch = 0;
            return false;
        }

        public bool Interferent1(string qr, out float gasInterf1)
        {
            if (Filter(qr).Interf1)
            {
                // The interferent runs from its offset to the end of the code and is read with
                // invariant culture, so a dot is the decimal separator; a parse failure here is
                // not caught and reaches the caller.
                gasInterf1 = float.Parse(qr.Substring(Filter(qr).Interf1Start),CultureInfo.InvariantCulture);
                return true;
            }

            gasInterf1 = 0;
            return false;
        }
    }

    /// <summary>
    /// One parsed format: the offset and length of each field plus the total length a matching code
    /// must have.
    /// </summary>
    internal class BorcdeFormats
    {
        /// <summary>
        /// Total expected code length summed from the length tokens; it stays 0 when the format
        /// yields none, and the format then rejects every code unless it is permissive.
        /// </summary>
        private int countRules;

        internal string Format { get; private set; }

        internal int serialCount, serialNoStart;


        internal uint additinalSerialNumber;

        internal int batchCode, batchCodeStart;

        /// <summary>
        /// Length of the trailing section declared by x7; a code may leave this section out and
        /// still match.
        /// </summary>
        private int finalLength;

        internal bool permissiveMode;

        private int interf1Start;

        internal bool Interf1 { get; private set; }

        internal int Interf1Start
        {
            get
            {
                return interf1Start;
            }
            private set
            {
                interf1Start = value;
            }
        }



        public BorcdeFormats(string format)
        {
            Format = format.Trim();
            GenerateBarcode();
        }

        /// <summary>
        /// Scans the format two characters at a time. x6 takes one digit as the batch length, x7
        /// two digits as the trailing section length, x8 two digits for a section that is only
        /// skipped, x9 three digits as the million prefix for serials, and xx marks where the
        /// interferent starts and ends the scan. Each field starts at counter, the running sum of
        /// earlier lengths. Unknown pairs move the window by one character.
        /// </summary>
        private void GenerateBarcode()
        {
            try
            {
                int counter = 0;

                int jumper = 0;

                while (jumper < Format.Length)
                {
                    string rule = Format.Substring(jumper, Math.Min(2, Format.Length - jumper));

                    switch (rule)
                    {
                        case "PERMISSIVE_RULE":
                            permissiveMode = true;
                            jumper = Format.Length;
                            break;
                        case "SERIAL_RULE":
                            jumper += 2;
                            try
                            {
                                serialCount = Int32.Parse(Format.Substring(jumper, 2));
                                serialNoStart = counter;
                                counter = counter + serialCount;
                            }
                            catch (Exception)
                            {
                            }
                            jumper = jumper + 1;
                            break;
                        case "x6":
                            jumper += 2;
                            // A missing or non-numeric digit leaves the field at zero and the scan
                            // goes on; the other tokens behave the same way.
                            try
                            {
                                batchCode = Int32.Parse(Format.Substring(jumper, 1));
                                batchCodeStart = counter;
                                counter = counter + batchCode;
                            }
                            catch (Exception)
                            {
                            }
                            break;
                        case "x7":
                            jumper += 2;
                            try
                            {
                                finalLength = Int32.Parse(Format.Substring(jumper, 2));
                                counter += finalLength;
                            }
                            catch (Exception)
                            {
                            }
                            jumper = jumper + 1;
                            break;

                        case "x8":
                            jumper += 2;
                            try
                            {
                                counter += Int32.Parse(Format.Substring(jumper, 2));
                            }
                            catch (Exception)
                            {
                            }
                            jumper = jumper + 1;
                            break;
                        case "x9":
                            jumper += 2;
                            try
                            {
                                additinalSerialNumber = UInt32.Parse(Format.Substring(jumper, 3));
                            }
                            catch (Exception)
                            {
                            }
                            // Three digits plus the shared step below: x9 uses five characters and
                            // adds nothing to counter.
                            jumper = jumper + 2;
                            break;
                        case "xx":
                            try
                            {
                                Interf1 = true;
                                Interf1Start = counter;
                            }
                            catch (Exception)
                            {
                            }
                            // Anything after xx is ignored, because the interferent runs to the
                            // end of the code and has no fixed length.
                            jumper = Format.Length;
                            break;
                        default:
                            break;
                    }

                    jumper = jumper + 1;
                }

                // For "x805x63x710", x8 adds 5, x6 sets batch length 3 at offset 5 and x7 adds a
                // final length of 10, so countRules is 18 and codes of 18 or 8 characters match.
                if (counter > 0)
                {
                    countRules = counter;
                }
            }
            catch
            {
            }
        }

        internal bool IsOkSpecificFormat(string barCode)
        {
            // Permissive formats accept any input, even null or blank, before the other checks
            // run.
            if (permissiveMode)
            {
                return true;
            }

            if (string.IsNullOrWhiteSpace(barCode))
            {
                return false;
            }
            if (countRules == 0)
            {
                return false;
            }
            // Accepted lengths are the full length, the full length without the x7 section, or,
            // when an interferent follows, anything longer than the fixed part.
            if (barCode.Length == countRules)
            {
                return true;
            }
            if (barCode.Length == countRules - this.finalLength)
            {
                return true;
            }
            return Interf1 && barCode.Length > countRules;
        }
    }

    /// <summary>
    /// Forwards to the shared utility logger, so this file can call Logger.E and Logger.i without a
    /// namespace.
    /// </summary>
    internal class Logger
    {
        internal static void E(Exception ex, string message, params object[] args)
        {
            MITEVEX.Utility.Core.Logger.E(ex, message, args);
        }

        internal static void i(string message, params object[] args)
        {
            MITEVEX.Utility.Core.Logger.i(message, args);
        }
    }
}
