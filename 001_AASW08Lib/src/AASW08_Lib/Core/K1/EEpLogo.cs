/*
 * Builds a logo record either from raw bytes or by parsing a symbol text file. The file
 * constructor reads two dimensions after the word "Logo" and turns the data after the first "{"
 * line into up to 2048 bytes. It then starts from an all-0xFF struct, sets version, dimensions,
 * logo data and the other header fields, and ends with UpdateCrc so that the check value covers
 * the final contents.
 */
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace AASW08_Lib.Core.K1
{
    public class EEpLogo : VComBindable
    {
        private K1DataStructs.EEPLOGO d; 

        public EEpLogo(string pathToSymFile)
        {
            string s = File.ReadAllText(pathToSymFile);

            // If "Logo" is absent, IndexOf returns -1 and Substring throws.
            var start = s.IndexOf("Logo");
            s = s.Substring(start);

            //~~~ toss the Logo\n:\n:\n 
            var end = s.IndexOf("{");

            // The dimensions are the text between "Logo" and the first "{", split on commas; each
            // value must fit in a byte or byte.Parse throws.
            string dimsS = s.Remove(end).Substring("Logo".Length);
            dimsS = dimsS.Trim(new char[] { '{', '}' });
            byte x = byte.Parse(dimsS.Split(new char[] { ',' })[0].Trim());
            byte y = byte.Parse(dimsS.Split(new char[] { ',' })[1].Trim());

            s = s.Substring(end);

            //~~~ skip 1st line
            start = s.IndexOf("\n");
            s = s.Substring(start);

            //~~~ eliminate } { , \n
            s = s.Trim(new char[] { '}', '{', ',' });
            //~~~ remove \n \t etc
            s = new Regex(@"[^01]").Replace(s, "");

            s = s.Replace("*", "");
            s = s.Replace(",", "");
            s = s.Replace(";", "");
            s = s.Replace("{", "");
            s = s.Replace("}", "");
            s = s.Replace("\n", "");


            string[] portions = s.Split(";{},".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            if (portions.Length > 2048)
                throw new Exception("too many nibbles in symbol file: " + portions.Length);

            byte[] hz = new byte[2048];

            // Each portion is parsed as hex into the matching index; entries past the last portion
            // stay 0.
            for (int ip = 0; ip < portions.Length; ip++)
            {
                hz[ip] = byte.Parse(portions[ip], System.Globalization.NumberStyles.HexNumber);
            }

            // Every field starts at 0xFF before the assignments below overwrite the ones that
            // matter.
            byte[] parsedfile = new byte[Marshal.SizeOf(typeof(K1DataStructs.EEPLOGO))];
            for (int i = 0; i < parsedfile.Length; i++)
                parsedfile[i] = (byte)0xff;
            FromRawByte(parsedfile);

            d.version = K1Constants.EEPLOGO_VERSION;
            d.initialized = K1Constants.PATTERN;
            d.logoDimX = x;
            d.logoDimY = y;
            d.logo = hz;
            d.snFamily = 0;
            d.text = new K1DataStructs.EEPLOGOTEXT();
            d.dealer = DEALER_ENUM.DEALER_GALRELIA;
            d.mode = LogoModeEnum.LOGO_MODE_OFF;
            d.status = 0;

            // Runs last because the CRC, keyed with CRC_FLASH_DATA, covers every byte except the
            // final two and must see all field values.
            UpdateCrc();
        }

        private void FromRawByte(byte[] ia)
        {
            d = FromRawByte<K1DataStructs.EEPLOGO>(ia);
        }

        public EEpLogo(byte[] rawData)
        {
            // A null array leaves d at its default value.
            if (rawData != null)
                FromRawByte(rawData);
        }

        public byte[] ToRawByte()
        {
            return ToRawByte<K1DataStructs.EEPLOGO>(d);
        }

        private void UpdateCrc()
        {
            byte[] rawDataMinusCRC = new byte[Marshal.SizeOf(d) - 2];
            Array.Copy(ToRawByte(), 0, rawDataMinusCRC, 0, rawDataMinusCRC.Length);

            d.crc16 = CommunicationUtils.CalcCRC(rawDataMinusCRC, CommunicationUtils.CRC_FLASH_DATA);
        }
    }
}
