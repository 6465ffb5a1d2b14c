/*
 * Picks the body text of a push notification from its key/value data and falls back to defaultBody
 * whenever a needed key is absent. PushBodyFormat decides the path: "1" fills a localized template
 * from PushBodyFormat1 and PushBodyFormat2 (or PushBody), any other byte value returns Body, and
 * anything else falls back.
 */
using System;
using System.Collections.Generic;
using MITEVEX.Lang.Core;
using ApiService.Models;

namespace ApiService.Utility
{
    ///<summary>
    ///'FireCMUtility' is the utility of 'GS0001MCore'.
    ///</summary>
    public class FireCMUtility
    {
        /// <summary>
        /// Build push notification body text.
        /// </summary>
        /// <param name="data">Push message data.</param>
        /// <param name="defaultBody">Default body text.</param>
        /// <returns>Notification body text.</returns>
        public static string BuildNotificationBody(IDictionary<string, string> data, string defaultBody = null)
        {
            if (data != null)
            {
                var len = data.Count;
                if (len > 0)
                {
                    String pushBodyFormatValue;
                    if (data.TryGetValue("PushBodyFormat", out pushBodyFormatValue))
                    {
                        // Text that is not a byte, such as "256", "-1" or "x", skips both paths
                        // and returns defaultBody.
                        if (byte.TryParse(pushBodyFormatValue, out byte isBodyFormat))
                        {
                            if (isBodyFormat == 1)
                            {
                                String pushBodyFormat1;
                                if (data.TryGetValue("PushBodyFormat1", out pushBodyFormat1))
                                {
                                    String pushBodyFormat2;
                                    if (data.TryGetValue("PushBodyFormat2", out pushBodyFormat2))
                                    {
                                        String pushBody;
                                        // PushBody must be present even when PushBodyFormat2 is
                                        // used, or the method falls back to defaultBody.
                                        if (data.TryGetValue("PushBody", out pushBody))
                                        {
                                            // For example, PushBodyFormat1 "A", PushBodyFormat2 ""
                                            // and PushBody "B" fill the template with "A" and "B".
                                            // A template that refers past {1} makes String.Format
                                            // throw FormatException.
                                            return String.Format(LanguageManager.Instance[4204, false], pushBodyFormat1, String.IsNullOrEmpty(pushBodyFormat2) ? pushBody : pushBodyFormat2);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Reached for every byte value except 1, including "0".
                                String body;
                                if (data.TryGetValue("Body", out body))
                                {
                                    return body;
                                }
                            }
                        }
                    }
                }
            }
            return defaultBody;
        }
    }
}
