/*
 * Returns the given string unchanged, or a fixed placeholder text when it is null or empty.
 */
using System;

namespace EVVARIO.Report
{
    public class ReportUtil
    {
        public static string GetString(string str)
        {
            if(!String.IsNullOrEmpty(str))
            {
                return str;
            }

            return "なし";
        }
    }
}
