/*
 * Holds the eight operator name rows of an analyzer in two places: the decoded OPERATOR struct and
 * a list of Operator objects built from it. Row setters write both places at once. Edits made
 * through List only reach the struct when ToRawByte calls _SaveListIntoRaw first. Copy and binary
 * serialization both go through ToRawByte, so each of them picks up pending list edits. The list
 * has eight entries, indexed 0 to 7 like the rows.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using static AASW08_Lib.Core.Data.Analyzer.DataStructs;
using AASW08_Lib.Core.Data.Utils;

namespace AASW08_Lib.Core.Data.Analyzer
{
    /// <summary>
    /// Only Order and Name are filled from the raw rows. Id and Avatar keep their defaults, and
    /// ToRawByte does not write them back.
    /// </summary>
    public class Operator
    {
        public UInt32 Id { get; set; }
        public string Name { get; set; }

        public string Avatar { get; set; }

        public int Order { get; set; }
    }

    [Serializable]
    public class Operators : OperatorsLib, ISerializable
    {
        /// <summary>
        /// Built once per instance with exactly eight entries. The Row setters index it directly,
        /// so it must exist before any of them runs.
        /// </summary>
        private List<Operator> list;
        private OPERATOR raw;

        public Operators(byte[] rawData)
        {
            // raw has to be decoded before the list is built, because _CreateOperatorList reads
            // the Row getters.
            raw = FromRawByte<OPERATOR>(rawData);
            list = _CreateOperatorList();
        }

        public Operators(SerializationInfo info, StreamingContext ctxt)
        {
            // The "rawData" key matches the one written by GetObjectData, so both constructors
            // decode the same byte layout.
            var rawData = (byte[]) info.GetValue("rawData", typeof(byte[]));
            raw = FromRawByte<OPERATOR>(rawData);
            list = _CreateOperatorList();
        }

        public override List<Operator> List => list;

        /// <summary>
        /// Maps index 0 to 7 onto Row0 to Row7. Any other index reads as an empty string, and
        /// writes to it are dropped without an error.
        /// </summary>
        public string this[int index]
        {
            get
            {
                if (index == 0)
                    return Row0;
                if (index == 1)
                    return Row1;
                if (index == 2)
                    return Row2;
                if (index == 3)
                    return Row3;
                if (index == 4)
                    return Row4;
                if (index == 5)
                    return Row5;
                if (index == 6)
                    return Row6;
                if (index == 7)
                    return Row7;
                return "";
            }

            set
            {
                switch (index)
                {
                    case 0:
                        Row0 = value;
                        break;
                    case 1:
                        Row1 = value;
                        break;
                    case 2:
                        Row2 = value;
                        break;
                    case 3:
                        Row3 = value;
                        break;
                    case 4:
                        Row4 = value;
                        break;
                    case 5:
                        Row5 = value;
                        break;
                    case 6:
                        Row6 = value;
                        break;
                    case 7:
                        Row7 = value;
                        break;
                }
            }
        }


        public string Row0
        {
            get => HexUtils.GetString4Class(raw.row_0);
            // Writes the text into the struct's array in place, then mirrors it into list[0] so
            // that List and the row agree right away.
            set { HexUtils.SetString4Class(value, raw.row_0, 255); list[0].Name = value; }
        }

        public string Row1
        {
            get => HexUtils.GetString4Class(raw.row_1);
            set { HexUtils.SetString4Class(value, raw.row_1, 255); list[1].Name = value; }
        }

        public string Row2
        {
            get => HexUtils.GetString4Class(raw.row_2);
            set { HexUtils.SetString4Class(value, raw.row_2, 255); list[2].Name = value; }
        }

        public string Row3
        {
            get => HexUtils.GetString4Class(raw.row_3);
            set { HexUtils.SetString4Class(value, raw.row_3, 255); list[3].Name = value; }
        }

        public string Row4
        {
            get => HexUtils.GetString4Class(raw.row_4);
            set { HexUtils.SetString4Class(value, raw.row_4, 255); list[4].Name = value; }
        }

        public string Row5
        {
            get => HexUtils.GetString4Class(raw.row_5);
            set { HexUtils.SetString4Class(value, raw.row_5, 255); list[5].Name = value; }
        }

        public string Row6
        {
            get => HexUtils.GetString4Class(raw.row_6);
            set { HexUtils.SetString4Class(value, raw.row_6, 255); list[6].Name = value; }
        }

        public string Row7
        {
            get => HexUtils.GetString4Class(raw.row_7);
            set { HexUtils.SetString4Class(value, raw.row_7, 255); list[7].Name = value; }
        }

        private List<Operator> _CreateOperatorList()
        {
            // Order matches the row position. For example, Row3 becomes the entry with Order 3 at
            // list index 3, which is the slot the Row3 setter later updates.
            return new List<Operator>
            {
                new Operator {Order = 0, Name = Row0},
                new Operator {Order = 1, Name = Row1},
                new Operator {Order = 2, Name = Row2},
                new Operator {Order = 3, Name = Row3},
                new Operator {Order = 4, Name = Row4},
                new Operator {Order = 5, Name = Row5},
                new Operator {Order = 6, Name = Row6},
                new Operator {Order = 7, Name = Row7}
            };
        }

        private void _SaveListIntoRaw()
        {
            // Goes through the Row setters, which also reassign each list entry's Name with the
            // same value it already holds.
            Row0 = list[0].Name;
            Row1 = list[1].Name;
            Row2 = list[2].Name;
            Row3 = list[3].Name;
            Row4 = list[4].Name;
            Row5 = list[5].Name;
            Row6 = list[6].Name;
            Row7 = list[7].Name;
        }

        public Operators Copy()
        {
            return new Operators(ToRawByte());
        }

        public byte[] ToRawByte()
        {
            // Save operators list from list to structure
            _SaveListIntoRaw();
            // The list is flushed into raw first, so the returned bytes reflect the names seen
            // through List and not only the last Row assignments.
            return ToRawByte<OPERATOR>(raw);
        }

        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("rawData", ToRawByte());
        }
    }

    /// <summary>
    /// List of list operators
    /// </summary>
    public abstract class OperatorsLib : VComBindable
    {
        public abstract List<Operator> List { get; }
    }
}
