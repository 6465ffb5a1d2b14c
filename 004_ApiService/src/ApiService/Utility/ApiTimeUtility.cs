/*
 * Converts between clock times and a day of 96 fifteen-minute slots, and packs per-slot schedule
 * levels into bytes. A thermostat byte holds one hour as four 2-bit levels, quarter 1 in bits 0-1
 * up to quarter 4 in bits 6-7, written with ApiSetThermostatSlotProg and
 * GetScheduleFromSetpointLevel and read with GetThermostatSlotProgram, all through the GetMask
 * masks. A switch byte holds two hours at one bit per quarter. Day names are matched through
 * LanguageManager text, so the e_DayOfWeek mapping depends on the loaded language table.
 */
using System;
using System.Collections.Generic;
using ApiService.Customers;
using static ApiService.Models.DataStructs;
using MITEVEX.Lang.Core;

namespace ApiService.Utility
{
    public class ApiTimeUtility
    {
        /// <summary>
        /// Both constants must stay consistent: 60 / TIME_SLOT_SPAN gives the 4 slots per hour used
        /// below, and 24 * 4 gives the 96 slots a day.
        /// </summary>
        public static readonly int TIME_SLOT_NUM = 96; //num of slot in a day
        public static readonly int TIME_SLOT_SPAN = 15; //length of slot in mins

        public static e_DayOfWeek CurrentDay(DateTime now)
        {
            return TranslateDay(now.DayOfWeek);
        }

        static int GetMinSlot(DateTime cm)
        {
            return cm.Minute / TIME_SLOT_SPAN;
        }

        /// <summary>
        /// E.g. 13:37 gives 13 * 4 + 37 / 15 = 52 + 2 = slot 54.
        /// </summary>
        public static int CurrentSlot(DateTime now)
        {
            return now.Hour * (60 / TIME_SLOT_SPAN) + GetMinSlot(now);
        }

        /// <summary>
        /// Inverse of CurrentSlot: slot 54 gives 54 / 4 = 13 hours and (54 % 4) * 15 = 30 minutes,
        /// i.e. 13:30; seconds are always 0.
        /// </summary>
        public static TimeSpan GetStartTime(int slotIndex)
        {
            return new TimeSpan(slotIndex / (60 / TIME_SLOT_SPAN), (slotIndex % (60 / TIME_SLOT_SPAN)) * TIME_SLOT_SPAN, 0);
        }

        /// <summary>
        /// The end of slot 95 is 23:45 plus 15 minutes, a TimeSpan of one full day, not 00:00.
        /// </summary>
        public static TimeSpan GetEndTime(int slotIndex)
        {         
            return GetStartTime(slotIndex) + new TimeSpan(0, TIME_SLOT_SPAN, 0);
        }

        /// <summary>
        /// Only Hours and Minutes are read, so any Days part is dropped: a one-day TimeSpan gives
        /// slot 0.
        /// </summary>
        public static int GetSlotFromStartTime(TimeSpan timeSpan)
        {
            return timeSpan.Hours * (60 / TIME_SLOT_SPAN) + timeSpan.Minutes / TIME_SLOT_SPAN;
        }

        /// <summary>
        /// An end time closes the slot before it, e.g. 10:15 gives slot 41 and returns 40
        /// (10:00-10:15); an end of 00:00 or exactly one day gives 0 and wraps to the last slot,
        /// 95, so GetEndTime and this method round-trip for every slot.
        /// </summary>
        public static int GetSlotFromEndTime(TimeSpan timeSpan)
        {
            int slotPosition = GetSlotFromStartTime(timeSpan);
            if (slotPosition > 0)
                return slotPosition - 1;
            else
                return (TIME_SLOT_NUM - 1);
        }

        //get api program byte
        public static byte ApiSetThermostatSlotProg(byte prevProg, byte newProg, e_TimeSlot slot)
        {
            // Clears the slot's two bits in prevProg and ORs in newProg shifted into place. E.g.
            // prev 0b11100100, newProg 1, third quarter: the mask 0b00110000 leaves 0b11000100, 1
            // << 4 is 0b00010000, result 0b11010100; bits of newProg that fall outside the mask
            // are discarded.
            switch (slot)
            {
                case e_TimeSlot.HOUR_1stQUARTER:
                    return (byte)((prevProg & ~GetMask(slot)) | ((newProg << 0) & GetMask(slot)));

                case e_TimeSlot.HOUR_2ndQUARTER:
                    return (byte)((prevProg & ~GetMask(slot)) | ((newProg << 2) & GetMask(slot)));

                case e_TimeSlot.HOUR_3rdQUARTER:
                    return (byte)((prevProg & ~GetMask(slot)) | ((newProg << 4) & GetMask(slot)));

                case e_TimeSlot.HOUR_4thQUARTER:
                    return (byte)((prevProg & ~GetMask(slot)) | ((newProg << 6) & GetMask(slot)));

                default:
                    return newProg; //Should never be here:
            }
        }

        //get pro quarter hour program as byte from hourProgram
        public static byte GetThermostatSlotProgram(byte hourProgram, e_TimeSlot slot)
        {
            // Masks out one quarter and shifts it down to 0-3, e.g. 0b11010100 in the third
            // quarter gives 0b00010000 >> 4 = 1.
            switch (slot)
            {
                case e_TimeSlot.HOUR_1stQUARTER:
                    return (byte)(hourProgram & GetMask(slot));

                case e_TimeSlot.HOUR_2ndQUARTER:
                    return (byte)((hourProgram & GetMask(slot)) >> 2);

                case e_TimeSlot.HOUR_3rdQUARTER:
                    return (byte)((hourProgram & GetMask(slot)) >> 4);

                case e_TimeSlot.HOUR_4thQUARTER:
                    return (byte)((hourProgram & GetMask(slot)) >> 6);

                default:
                    throw new Exception("getThermostatSlotProgram bad argument: " + slot.ToString());
            }
        }

        //get proper setpoint from slot program value
        public static e_SetpointLevel GetSetpointLevelFromSchedule(byte prog, e_TimeSlot slot, bool summerMode)
        {
            //check the level
            switch (GetThermostatSlotProgram(prog, slot))
            {
                // The 2-bit level picks the same step in both seasons; summerMode only chooses the
                // Cool member over the Warm one.
                case 0: //level 0 byte:(00)
                    if (!summerMode)
                        return e_SetpointLevel.WarmDefrost;
                    else
                        return e_SetpointLevel.CoolDefrost;

                case 1: //level 1 byte:(01) 
                    if (!summerMode)
                        return e_SetpointLevel.WarmEconomy;
                    else
                        return e_SetpointLevel.CoolEconomy;

                case 2: //level 2 byte:(10)
                    if (!summerMode)
                        return e_SetpointLevel.WarmMiddle;
                    else
                        return e_SetpointLevel.CoolMiddle;

                case 3: //level 3 byte:(11)
                    if (!summerMode)
                        return e_SetpointLevel.WarmComfort;
                    else
                        return e_SetpointLevel.CoolComfort;

                default:
                    throw new Exception("getSetpointLevelFromSchedule bad argument: " + GetThermostatSlotProgram(prog, slot));
            }
        }

        //get device power state
        public static e_DevicePower GetSwitchLevelFromSchedule(byte biHourProg, int slot0_7)
        {           
            // biHourProg covers two hours at one bit per quarter; bit slot0_7 is isolated and
            // shifted down, giving 0 or 1 cast to e_DevicePower. E.g. 0b00100000 with slot 5 gives
            // 1.
            return (e_DevicePower)((biHourProg & (1 << slot0_7)) >> slot0_7);
        }

        //get the value to be added in the whole day schedule byte array
        public static byte GetScheduleFromSetpointLevel(e_SetpointLevel spLevel, e_TimeSlot slot)
        {
            // A level not listed below leaves slotProgram at 0, the same bits as a defrost level.
            byte slotProgram = 0;
            switch (spLevel)
            {
                case e_SetpointLevel.WarmDefrost:
                case e_SetpointLevel.CoolDefrost:
                    slotProgram = 0; break;

                case e_SetpointLevel.WarmEconomy:
                case e_SetpointLevel.CoolEconomy:
                    slotProgram = 1; break;

                case e_SetpointLevel.WarmMiddle:
                case e_SetpointLevel.CoolMiddle:
                    slotProgram = 2; break;

                case e_SetpointLevel.WarmComfort:
                case e_SetpointLevel.CoolComfort:
                    slotProgram = 3; break;

                default:
                    break;
            }

            // Returns only this slot's bits with the others zero, so callers can OR the results
            // for the four quarters into one hour byte.
            switch (slot)
            {
                case e_TimeSlot.HOUR_1stQUARTER:
                    return slotProgram;

                case e_TimeSlot.HOUR_2ndQUARTER:
                    return (byte)(slotProgram << 2);

                case e_TimeSlot.HOUR_3rdQUARTER:
                    return (byte)(slotProgram << 4);

                case e_TimeSlot.HOUR_4thQUARTER:
                    return (byte)(slotProgram << 6);

                default:
                    throw new Exception("getScheduleFromSetpointLevel bad argument: " + slot.ToString());
            }
        }

        //get the value to be added in the whole day schedule byte array
        public static byte GetScheduleFromSwitchLevel(e_DevicePower switchLevel, int hour, e_TimeSlot slot)
        {
            // Even hours use the low nibble and odd hours the high one, one bit per quarter,
            // matching the bit index GetSwitchLevelFromSchedule reads. E.g. hour 9, third quarter,
            // level 1 gives 1 << 6 = 0b01000000. The switch level is expected to be 0 or 1, since
            // a larger value would set neighbouring slots' bits.
            switch (slot)
            {
                case e_TimeSlot.HOUR_1stQUARTER:
                    if (hour % 2 == 0)
                        return (byte)((byte)switchLevel << 0);
                    else
                        return (byte)((byte)switchLevel << 4);

                case e_TimeSlot.HOUR_2ndQUARTER:
                    if (hour % 2 == 0)
                        return (byte)((byte)switchLevel << 1);
                    else
                        return (byte)((byte)switchLevel << 5);

                case e_TimeSlot.HOUR_3rdQUARTER:
                    if (hour % 2 == 0)
                        return (byte)((byte)switchLevel << 2);
                    else
                        return (byte)((byte)switchLevel << 6);

                case e_TimeSlot.HOUR_4thQUARTER:
                    if (hour % 2 == 0)
                        return (byte)((byte)switchLevel << 3);
                    else
                        return (byte)((byte)switchLevel << 7);

                default:
                    throw new Exception("getScheduleFromDevicePower bad argument: " + slot.ToString());
            }
        }

        public static bool SchedulesAreEqual(byte[] firstSchedule, byte[] secondSchedule)
        {
            // Both arrays must be non-null; arrays of different length are unequal, otherwise the
            // first differing byte ends the comparison.
            if (firstSchedule.Length != secondSchedule.Length)
                return false;

            for (int i = 0; i < firstSchedule.Length; i++)
                if (firstSchedule[i] != secondSchedule[i])
                    return false;

            return true;
        }

        public static e_TimeSlot GetTimeSlotFromMins(DateTime date)
        {
            int min = date.Minute;
            // Uses the same 15-minute boundaries as GetMinSlot, so minute 45 is the first minute
            // of the fourth quarter.
            if (min >= 45)
                return e_TimeSlot.HOUR_4thQUARTER; //45-59 mins
            else if (date.Minute >= 30) //30-44 mins
                return e_TimeSlot.HOUR_3rdQUARTER;
            else if (date.Minute >= 15) //15-29 mins
                return e_TimeSlot.HOUR_2ndQUARTER;
            else
                return e_TimeSlot.HOUR_1stQUARTER; //00-14 mins
        }

        public static String SystemDayTranslation(DayOfWeek day)
        {
            switch (day)
            {
                case DayOfWeek.Monday: return LanguageManager.Instance[(int)e_CustomerTerms.Monday];
                case DayOfWeek.Tuesday: return LanguageManager.Instance[(int)e_CustomerTerms.Tuesday];
                case DayOfWeek.Wednesday: return LanguageManager.Instance[(int)e_CustomerTerms.Wednesday];
                case DayOfWeek.Thursday: return LanguageManager.Instance[(int)e_CustomerTerms.Thursday];
                case DayOfWeek.Friday: return LanguageManager.Instance[(int)e_CustomerTerms.Friday];
                case DayOfWeek.Saturday: return LanguageManager.Instance[(int)e_CustomerTerms.Saturday];
                case DayOfWeek.Sunday: return LanguageManager.Instance[(int)e_CustomerTerms.Sunday];

                // DayOfWeek has only these seven values, so the empty-string fallback only covers
                // a value cast from an out-of-range integer.
                default: return "";
            }
        }

        public static List<e_DayOfWeek> DaysOfWeekList()
        {
            // Lists the days starting with Sunday, matching the order of System.DayOfWeek.
            List<e_DayOfWeek> days = new List<e_DayOfWeek>() {e_DayOfWeek.Sunday, e_DayOfWeek.Monday, e_DayOfWeek.Tuesday, e_DayOfWeek.Wednesday, e_DayOfWeek.Thursday, e_DayOfWeek.Friday, e_DayOfWeek.Saturday};
            return days;
        }
        
        public static String DayTranslation(e_DayOfWeek day)
        {
            switch (day)
            {
                case e_DayOfWeek.Monday: return LanguageManager.Instance[(int)e_CustomerTerms.Monday];
                case e_DayOfWeek.Tuesday: return LanguageManager.Instance[(int)e_CustomerTerms.Tuesday];
                case e_DayOfWeek.Wednesday: return LanguageManager.Instance[(int)e_CustomerTerms.Wednesday];
                case e_DayOfWeek.Thursday: return LanguageManager.Instance[(int)e_CustomerTerms.Thursday];
                case e_DayOfWeek.Friday: return LanguageManager.Instance[(int)e_CustomerTerms.Friday];
                case e_DayOfWeek.Saturday: return LanguageManager.Instance[(int)e_CustomerTerms.Saturday];
                case e_DayOfWeek.Sunday: return LanguageManager.Instance[(int)e_CustomerTerms.Sunday];

                default: return "";
            }
        }

        public static e_DayOfWeek TranslationToDay(String day)
        {
            // Compares against the current language's day names, so the text must be in that
            // language; any unmatched string, including null, returns Sunday.
            if (day == LanguageManager.Instance[(int)e_CustomerTerms.Monday])
                return e_DayOfWeek.Monday;

            else if (day == LanguageManager.Instance[(int)e_CustomerTerms.Tuesday])
                return e_DayOfWeek.Tuesday;

            else if (day == LanguageManager.Instance[(int)e_CustomerTerms.Wednesday])
                return e_DayOfWeek.Wednesday;

            else if (day == LanguageManager.Instance[(int)e_CustomerTerms.Thursday])
                return e_DayOfWeek.Thursday;

            else if (day == LanguageManager.Instance[(int)e_CustomerTerms.Friday])
                return e_DayOfWeek.Friday;

            else if (day == LanguageManager.Instance[(int)e_CustomerTerms.Saturday])
                return e_DayOfWeek.Saturday;

            else return e_DayOfWeek.Sunday;
        }

        /// <summary>
        /// The first e_DayOfWeek value 0-6 whose translated name equals the system day's translated
        /// name is returned, so the match is by text and not by numeric value; if none matches,
        /// Monday is returned.
        /// </summary>
        private static e_DayOfWeek TranslateDay(DayOfWeek cn)
        {
            for (int i = 0; i < 7; i++)
            {
                if (DayTranslation((e_DayOfWeek)i) == SystemDayTranslation(cn))
                    return (e_DayOfWeek)i;
            }

            return e_DayOfWeek.Monday;
        }

        /// <summary>
        /// Masks for the four 2-bit quarter fields; any value not listed gets the fourth-quarter
        /// mask.
        /// </summary>
        private static byte GetMask(e_TimeSlot s)
        {
            switch (s)
            {
                case e_TimeSlot.HOUR_1stQUARTER: return 0b00000011;
                case e_TimeSlot.HOUR_2ndQUARTER: return 0b00001100;
                case e_TimeSlot.HOUR_3rdQUARTER: return 0b00110000;
                case e_TimeSlot.HOUR_4thQUARTER:
                default: return 0b11000000;
            }
        }
    }
}
