/*
 * Converts the instrument's enum values to and from display text, and groups sensor codes into gas
 * families and measured gases. It also reads and writes the date, time, temperature-unit and
 * datalogger flag bits of an instrument configuration. Text is produced in three ways: by numeric
 * id through the LanguageManager.Instance indexer, through the K_GetString extension on an
 * integer, or from a byte sequence passed to K_StringsUtils.FromFieldsToString. The string-to-enum
 * methods compare their input against what the matching to-string method produces, so a change to
 * an id or byte sequence on one side must be mirrored on the other. Mapping methods hold no state
 * between calls, while the Set methods change a MEMORY_INSTRUMENT_CONFIG in place through a ref
 * receiver.
 */
namespace AASW08_Lib.Core.PM
{
    using AASW08_Lib.Core.Communication.PM.PmCommands;
    using System;
    using System.Collections.Generic;
    using MITEVEX.Lang.Core;
    using MITEVEX.Lang;  // per e_TimeFormat e e_DateFormat
    using DataStructs;

    /// <summary>
    /// Static extension methods with no fields of their own. Apart from the two throwing position
    /// converters, every mapping ends in a fallback rather than an exception. Id 1000 serves as the
    /// fallback string id in several methods (DeviceModelToString, MeasureTypeToStringId,
    /// MeasureUnitToStringId, EventTypeToString, the MeasureStatus id methods). Callers can test
    /// for it, as MeasureTypeToString does, to tell "no localized name" from a real name.
    /// </summary>
    public static class DataEnumExtensions
    {
        /// <summary>
        /// Returns a display name for the sixteen PM models listed, built from the enum member's
        /// own name rather than from a lookup table. Any other value, MODEL_INVALID included, gets
        /// the localized text with id 1000. Adding a model to e_MODEL without adding a case label
        /// here sends it to that fallback.
        /// </summary>
        public static string DeviceModelToString(this e_MODEL model)
        {
            switch (model)
            {
                // All sixteen labels, PM201 to PM208 and PM401 to PM408, share the single body
                // that follows, so each of them is named the same way.
                case e_MODEL.MODEL_PM201:
                case e_MODEL.MODEL_PM202:
                case e_MODEL.MODEL_PM203:
                case e_MODEL.MODEL_PM204:
                case e_MODEL.MODEL_PM205:
                case e_MODEL.MODEL_PM206:
                case e_MODEL.MODEL_PM207:
                case e_MODEL.MODEL_PM208:
                case e_MODEL.MODEL_PM401:
                case e_MODEL.MODEL_PM402:
                case e_MODEL.MODEL_PM403:
                case e_MODEL.MODEL_PM404:
                case e_MODEL.MODEL_PM405:
                case e_MODEL.MODEL_PM406:
                case e_MODEL.MODEL_PM407:
                case e_MODEL.MODEL_PM408:
                // Starts from the enum member's name, which depends only on the e_MODEL
                // declaration, so renaming a member changes the displayed text.
                string res = model.ToString();

                // Cut MODEL_ part
                    string modelSuffix = K_StringsUtils.FromFieldsToString(stackalloc byte[]
                    {
                        77, 197, 195, 42, 6, 197, 233
                    });
                    // The prefix is removed only when the name actually starts with it. A member
                    // whose name lacks that prefix is returned unchanged rather than cut short.
                    if (res.StartsWith(modelSuffix))
                        res = res.Substring(modelSuffix.Length);

                    return res;
                // Reached for MODEL_INVALID and for every model not in the list above, returning
                // localized text instead of the enum name.
                default:
                    return LanguageManager.Instance[1000];

            }
        }

        /// <summary>
        /// La stringa ritornata è il "tipo dispositivo" ma la si considera come modello (PM-201/ PM-80..7)
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static e_MODEL StringToDeviceModel(this string text)
        {
            // Null or empty input skips every comparison and falls through to MODEL_INVALID, so
            // this method never throws on missing text.
            if (!string.IsNullOrEmpty(text))
            {
                // Puts the same byte sequence that DeviceModelToString strips from model names in
                // front of the input before the switch runs. The labels below are therefore
                // matched against that combined string, not against the raw input.
                text = K_StringsUtils.FromFieldsToString(stackalloc byte[]
                {
                    77, 197, 195, 42, 6, 197, 233
                }) + text;

                // C# string switch compares exactly and ordinally, so case, spacing and any extra
                // characters must match one of the sixteen literals. Otherwise the input is
                // treated as unknown.
                switch (text)
                {
                    case "PM-201":
                    return e_MODEL.MODEL_PM201;
                    case "PM-202":
                    return e_MODEL.MODEL_PM202;
                    case "PM-203":
                    return e_MODEL.MODEL_PM203;
                    case "PM-204":
                    return e_MODEL.MODEL_PM204;
                    case "PM-205":
                    return e_MODEL.MODEL_PM205;
                    case "PM-206":
                    return e_MODEL.MODEL_PM206;
                    case "PM-207":
                    return e_MODEL.MODEL_PM207;
                    case "PM-208":
                    return e_MODEL.MODEL_PM208;
                    case "PM-401":
                    return e_MODEL.MODEL_PM401;
                    case "PM-402":
                    return e_MODEL.MODEL_PM402;
                    case "PM-403":
                    return e_MODEL.MODEL_PM403;
                    case "PM-404":
                    return e_MODEL.MODEL_PM404;
                    case "PM-405":
                    return e_MODEL.MODEL_PM405;
                    case "PM-406":
                    return e_MODEL.MODEL_PM406;
                    case "PM-407":
                    return e_MODEL.MODEL_PM407;
                    case "PM-408":
                    return e_MODEL.MODEL_PM408;
                }
            }

            // Shared exit for null, empty or unmatched text. Callers should check for
            // MODEL_INVALID rather than expect an exception.
            return e_MODEL.MODEL_INVALID;
        }

        /// <summary>
        /// Builds a numbered label for a sensor position. Only positions at or beyond SENSOR_MAX,
        /// such as the value produced for unknown alarm or unit events, can return the caller's
        /// fallback instead.
        /// </summary>
        public static string SensorIdToString(this e_SENSOR sensor, string fallback = null)
        {
            // The fallback is considered only for out-of-range positions. A valid position always
            // gets the formatted label, even when a fallback is passed.
            if (sensor >= e_SENSOR.SENSOR_MAX)
            {
                // With no fallback, an out-of-range position still goes on to the format call, so
                // it gets a number derived from its integer value rather than an error.
                if (fallback != null)
                {
                    return fallback;
                }
            }

            // The format string from id 45600 receives the localized text with id 5045 and a
            // one-based number. For example, a position whose integer value is 2 is shown with the
            // number 3.
            return string.Format(45600.K_GetString(), LanguageManager.Instance[5045], 1 + (int)sensor);
        }

        #region single

        /// <summary>
        /// Returns the display text for a sensor code. Each listed code maps either to a
        /// K_GetString id or to a fixed byte sequence, and some codes share the same text.
        /// StringToSensorCode walks these values in reverse, so an edit here must be matched there.
        /// </summary>
        public static string SensorCodeToString(this e_SENSOR_CODE code)
        {
            switch (code)
            {
                // Decoded from a byte sequence on every call; the result is not cached, so each
                // call repeats the conversion.
                case e_SENSOR_CODE.CODE_AACSE44SS:
                return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                {
                    4, 201, 238, 217, 199, 38, 194, 78, 97, 221
                });
                case e_SENSOR_CODE.CODE_AACSE43SS:
                return 45756.K_GetString();
                case e_SENSOR_CODE.CODE_AACSE68SS:
                return 45619.K_GetString();
                case e_SENSOR_CODE.CODE_AACSE50SS:
                return 45608.K_GetString();
                case e_SENSOR_CODE.CODE_AACSE67SS:
                return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                {
                    66, 196, 232, 219, 47, 236, 139, 71, 254, 166
                });
                case e_SENSOR_CODE.CODE_AACSE70SS:
                return 45686.K_GetString();
                case e_SENSOR_CODE.CODE_WSGSGS_4CO:
                // This code uses id 45608, the same id as CODE_AACSE50SS above, so both codes
                // display the same text.
                return 45608.K_GetString();
                case e_SENSOR_CODE.CODE_WSGSCO_AF:
                // This byte sequence also appears for CODE_WSGSGS_4H2S, CODE_WSGSGS_4SO2,
                // CODE_WSGSGS_4NO, CODE_WSGSGS_4NH3, CODE_WSGSGS_4H2 and CODE_WSGSGS_4CL2, so all
                // of these show identical text.
                return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                {
                    66, 196, 236, 220, 111, 225, 129, 65, 189, 149
                });
                case e_SENSOR_CODE.CODE_WSGS2112B20:
                return 45957.K_GetString();
                case e_SENSOR_CODE.CODE_WSGS2112B201:
                return 45671.K_GetString();
                case e_SENSOR_CODE.CODE_WSGSGS_4H2S:
                return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                {
                    66, 196, 236, 220, 111, 225, 129, 65, 189, 149
                });
                case e_SENSOR_CODE.CODE_WSGS2112B202:
                return 45495.K_GetString();
                case e_SENSOR_CODE.CODE_WSGSGS_4SO2:
                return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                {
                    66, 196, 236, 220, 111, 225, 129, 65, 189, 149
                });
                case e_SENSOR_CODE.CODE_WSGSSO2_AF:
                return 45795.K_GetString();
                case e_SENSOR_CODE.CODE_WSGSAF4NT_8:
                // Shares its byte sequence with CODE_AACSE67SS, so the two codes display the same
                // text.
                return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                {
                    66, 196, 232, 219, 47, 236, 139, 71, 254, 166
                });
                case e_SENSOR_CODE.CODE_WSGSGS_4NO:
                return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                {
                    66, 196, 236, 220, 111, 225, 129, 65, 189, 149
                });
                case e_SENSOR_CODE.CODE_WSGSNO_A1:
                return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                {
                    66, 196, 232, 219, 76, 222, 130, 91, 191
                });
                case e_SENSOR_CODE.CODE_WSGSGS_4NO2:
                return 45999.K_GetString();
                case e_SENSOR_CODE.CODE_WSGSNO2_A1:
                return 45741.K_GetString();
                case e_SENSOR_CODE.CODE_WSGSAG200_8:
                return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                {
                    66, 196, 232, 219, 28, 219, 190, 209, 181, 130
                });
                case e_SENSOR_CODE.CODE_WSGSCTL4:
                return 46078.K_GetString();
                case e_SENSOR_CODE.CODE_WSGSGS_4NH3:
                return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                {
                    66, 196, 236, 220, 111, 225, 129, 65, 189, 149
                });
                case e_SENSOR_CODE.CODE_AACSE57SS:
                return 45721.K_GetString();
                case e_SENSOR_CODE.CODE_WSGSGS_4H2:
                return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                {
                    66, 196, 236, 220, 111, 225, 129, 65, 189, 149
                });
                case e_SENSOR_CODE.CODE_WSGSCL2_A1:
                return 45750.K_GetString();
                case e_SENSOR_CODE.CODE_WSGSGS_4CL2:
                return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                {
                    66, 196, 236, 220, 111, 225, 129, 65, 189, 149
                });
                case e_SENSOR_CODE.CODE_WSGSAH200_8:
                return 45526.K_GetString();
                case e_SENSOR_CODE.CODE_WSGSGS_4DT:
                return 45715.K_GetString();
                case e_SENSOR_CODE.CODE_WSGSABC05_8:
                return 45855.K_GetString();
                case e_SENSOR_CODE.CODE_WSGS4P75:
                return 45507.K_GetString();
                case e_SENSOR_CODE.CODE_WSGSVQ548MP:
                return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                {
                    66, 196, 225, 222, 47, 211, 141, 68, 234, 155
                });
                // The invalid code gets its own string id rather than the enum name, so an unset
                // sensor shows a fixed text.
                case e_SENSOR_CODE.CODE_INVALID:
                return 46307.K_GetString();
                // Any code not listed, such as a member added to e_SENSOR_CODE later, falls back
                // to its raw enum name, so it still displays something.
                default:
                    return code.ToString();
            }
        }

        #endregion
        #region list

        /// <summary>
        /// Converts each code in order with SensorCodeToString into a new list. Duplicates are
        /// kept, and an empty input gives an empty list. A null list makes the foreach throw
        /// NullReferenceException.
        /// </summary>
        public static List<string> SensorCodeListToString(this List<e_SENSOR_CODE> codes)
        {
            List<string> strings = new List<string>();
            foreach (var code in codes)
            {
                strings.Add(code.SensorCodeToString());
            }
            return strings;
        }

        #endregion
        #region string to code

        /// <summary>
        /// Deserialize e_SENSOR_CODE from string.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>The deserialized e_SENSOR_CODE</returns>
        public static e_SENSOR_CODE StringToSensorCode(this string text)
        {
            // Reverse of SensorCodeToString. The input is compared with each code's text in a
            // fixed order and the first equal string wins, so when several codes share one text,
            // the order of these checks decides which code comes back.
            if (!string.IsNullOrEmpty(text))
            {
                // Each comparison decodes or looks up its string again on every call, so a late
                // match costs roughly as many conversions as there are checks before it.
                if (text == K_StringsUtils.FromFieldsToString(stackalloc byte[]
                {
                    4, 201, 238, 217, 199, 38, 194, 78, 97, 221
                }))
                {
                    return e_SENSOR_CODE.CODE_AACSE44SS;
                }
                if (text == 45756.K_GetString())
                {
                    return e_SENSOR_CODE.CODE_AACSE43SS;
                }
                if (text == 45619.K_GetString())
                {
                    return e_SENSOR_CODE.CODE_AACSE68SS;
                }
                // Compares against id 45608, the text SensorCodeToString gives both CODE_AACSE50SS
                // and CODE_WSGSGS_4CO. This check comes first, so that text yields CODE_AACSE50SS.
                if (text == 45608.K_GetString())
                {
                    return e_SENSOR_CODE.CODE_AACSE50SS;
                }
                if (text == K_StringsUtils.FromFieldsToString(stackalloc byte[]
                {
                    66, 196, 232, 219, 47, 236, 139, 71, 254, 166
                }))
                {
                    return e_SENSOR_CODE.CODE_AACSE67SS;
                }
                if (text == 45686.K_GetString())
                {
                    return e_SENSOR_CODE.CODE_AACSE70SS;
                }

                // This is the first of the checks using this byte sequence. It returns
                // CODE_WSGSGS_4CO, so the later checks on the same sequence only run for text that
                // differs from it.
                if (text == K_StringsUtils.FromFieldsToString(stackalloc byte[]
                {
                    66, 196, 236, 220, 111, 225, 129, 65, 189, 149
                }))
                {
                    return e_SENSOR_CODE.CODE_WSGSGS_4CO;
                }
                // Matches id 45766 for CODE_WSGSCO_AF; this check is independent of the byte
                // sequence above.
                if (text == 45766.K_GetString())
                {
                    return e_SENSOR_CODE.CODE_WSGSCO_AF;
                }
                if (text == 45957.K_GetString())
                {
                    return e_SENSOR_CODE.CODE_WSGS2112B20;
                }
                if (text == 45671.K_GetString())
                {
                    return e_SENSOR_CODE.CODE_WSGS2112B201;
                }
                if (text == K_StringsUtils.FromFieldsToString(stackalloc byte[]
                {
                    66, 196, 236, 220, 111, 225, 129, 65, 189, 149
                }))
                {
                    return e_SENSOR_CODE.CODE_WSGSGS_4H2S;
                }
                if (text == 45495.K_GetString())
                {
                    return e_SENSOR_CODE.CODE_WSGS2112B202;
                }

                if (text == K_StringsUtils.FromFieldsToString(stackalloc byte[]
                {
                    66, 196, 236, 220, 111, 225, 129, 65, 189, 149
                }))
                {
                    return e_SENSOR_CODE.CODE_WSGSGS_4SO2;
                }
                if (text == 45795.K_GetString())
                {
                    return e_SENSOR_CODE.CODE_WSGSSO2_AF;
                }

                // Same byte sequence as the CODE_AACSE67SS check earlier, which runs first and so
                // takes any text equal to it.
                if (text == K_StringsUtils.FromFieldsToString(stackalloc byte[]
                {
                    66, 196, 232, 219, 47, 236, 139, 71, 254, 166
                }))
                {
                    return e_SENSOR_CODE.CODE_WSGSAF4NT_8;
                }
                if (text == K_StringsUtils.FromFieldsToString(stackalloc byte[]
                {
                    66, 196, 236, 220, 111, 225, 129, 65, 189, 149
                }))
                {
                    return e_SENSOR_CODE.CODE_WSGSGS_4NO;
                }
                if (text == K_StringsUtils.FromFieldsToString(stackalloc byte[]
                {
                    66, 196, 232, 219, 76, 222, 130, 91, 191
                }))
                {
                    return e_SENSOR_CODE.CODE_WSGSNO_A1;
                }
                if (text == 45999.K_GetString())
                {
                    return e_SENSOR_CODE.CODE_WSGSGS_4NO2;
                }
                if (text == 45741.K_GetString())
                {
                    return e_SENSOR_CODE.CODE_WSGSNO2_A1;
                }
                if (text == K_StringsUtils.FromFieldsToString(stackalloc byte[]
                {
                    66, 196, 232, 219, 28, 219, 190, 209, 181, 130
                }))
                {
                    return e_SENSOR_CODE.CODE_WSGSAG200_8;
                }
                if (text == 46078.K_GetString())
                {
                    return e_SENSOR_CODE.CODE_WSGSCTL4;
                }

                if (text == K_StringsUtils.FromFieldsToString(stackalloc byte[]
                {
                    66, 196, 236, 220, 111, 225, 129, 65, 189, 149
                }))
                {
                    return e_SENSOR_CODE.CODE_WSGSGS_4NH3;
                }
                if (text == 45721.K_GetString())
                {
                    return e_SENSOR_CODE.CODE_AACSE57SS;
                }
                if (text == K_StringsUtils.FromFieldsToString(stackalloc byte[]
                {
                    66, 196, 236, 220, 111, 225, 129, 65, 189, 149
                }))
                {
                    return e_SENSOR_CODE.CODE_WSGSGS_4H2;
                }
                if (text == 45750.K_GetString())
                {
                    return e_SENSOR_CODE.CODE_WSGSCL2_A1;
                }
                if (text == K_StringsUtils.FromFieldsToString(stackalloc byte[]
                {
                    66, 196, 236, 220, 111, 225, 129, 65, 189, 149
                }))
                {
                    return e_SENSOR_CODE.CODE_WSGSGS_4CL2;
                }
                if (text == 45526.K_GetString())
                {
                    return e_SENSOR_CODE.CODE_WSGSAH200_8;
                }

                if (text == 45715.K_GetString())
                {
                    return e_SENSOR_CODE.CODE_WSGSGS_4DT;
                }
                if (text == 45855.K_GetString())
                {
                    return e_SENSOR_CODE.CODE_WSGSABC05_8;
                }
                // CODE_WSGS4P75 is matched here by a byte sequence, and CODE_WSGSVQ548MP below by
                // id 45591.
                if (text == K_StringsUtils.FromFieldsToString(stackalloc byte[]
                {
                    66, 196, 232, 219, 37, 233, 130, 76, 249, 149
                }))
                {
                    return e_SENSOR_CODE.CODE_WSGS4P75;
                }
                if (text == 45591.K_GetString())
                {
                    return e_SENSOR_CODE.CODE_WSGSVQ548MP;
                }
            }

            // Null, empty or unmatched text yields CODE_INVALID, which SensorCodeToString renders
            // with its own id, so an unknown name reads back as the invalid text.
            return e_SENSOR_CODE.CODE_INVALID;
        }

        #endregion
        #region e_SENSOR_CODE to codeType

        /// <summary>
        /// Groups sensor codes into family names taken from PMConstants. Each family covers two or
        /// three codes, and the grouping lines up with SensorMeasuredGas except that oxygen is
        /// split into two families here.
        /// </summary>
        public static string CodeToFamily(this e_SENSOR_CODE code)
        {
            switch (code)
            {
                // Three oxygen codes form the PM_O2LF family; the other three oxygen codes, next,
                // form PM_O2Pb. SensorMeasuredGas maps all six to TYPE_GAS_O2.
                case e_SENSOR_CODE.CODE_AACSE44SS:
                 case e_SENSOR_CODE.CODE_AACSE43SS:
                  case e_SENSOR_CODE.CODE_AACSE68SS:
                    return PMConstants.PM_O2LF;
                case e_SENSOR_CODE.CODE_AACSE50SS:
                case e_SENSOR_CODE.CODE_AACSE67SS:
                 case e_SENSOR_CODE.CODE_AACSE70SS:
                    return PMConstants.PM_O2Pb;
                  case e_SENSOR_CODE.CODE_WSGSGS_4CO:
                 case e_SENSOR_CODE.CODE_WSGSCO_AF:
                  case e_SENSOR_CODE.CODE_WSGS2112B20:
                    return PMConstants.PM_CO;
                 case e_SENSOR_CODE.CODE_WSGS2112B201:
                  case e_SENSOR_CODE.CODE_WSGSGS_4H2S:
                    return PMConstants.PM_H2S;
                  case e_SENSOR_CODE.CODE_WSGS2112B202:
                  case e_SENSOR_CODE.CODE_WSGSGS_4SO2:
                   case e_SENSOR_CODE.CODE_WSGSSO2_AF:
                    return PMConstants.PM_SO2;
                case e_SENSOR_CODE.CODE_WSGSAF4NT_8:
                 case e_SENSOR_CODE.CODE_WSGSGS_4NO:
                  case e_SENSOR_CODE.CODE_WSGSNO_A1:
                    return PMConstants.PM_NO;
                case e_SENSOR_CODE.CODE_WSGSGS_4NO2:
                 case e_SENSOR_CODE.CODE_WSGSNO2_A1:
                  case e_SENSOR_CODE.CODE_WSGSAG200_8:
                    return PMConstants.PM_NO2;
                  case e_SENSOR_CODE.CODE_WSGSCTL4:
                  case e_SENSOR_CODE.CODE_WSGSGS_4NH3:
                    return PMConstants.PM_NH3;
                  case e_SENSOR_CODE.CODE_AACSE57SS:
                  case e_SENSOR_CODE.CODE_WSGSGS_4H2:
                    return PMConstants.PM_H2;
                 case e_SENSOR_CODE.CODE_WSGSCL2_A1:
                  case e_SENSOR_CODE.CODE_WSGSGS_4CL2:
                   case e_SENSOR_CODE.CODE_WSGSAH200_8:
                    return PMConstants.PM_CL2;
                // These are the two codes SensorCodeIsDual accepts, so the PM_DUAL family and the
                // dual check cover the same pair.
                case e_SENSOR_CODE.CODE_WSGSGS_4DT:
                 case e_SENSOR_CODE.CODE_WSGSABC05_8:
                     return PMConstants.PM_DUAL;
                // The two combustible codes, the ones SensorIsComb accepts, get separate families:
                // CODE_WSGS4P75 maps to PM_FLAME1 and CODE_WSGSVQ548MP to PM_FLAME0.
                case e_SENSOR_CODE.CODE_WSGS4P75:
                    return PMConstants.PM_FLAME1;
                  case e_SENSOR_CODE.CODE_WSGSVQ548MP:
                    return PMConstants.PM_FLAME0;
                   // The invalid code gives an empty family name rather than an enum name, so
                   // callers can test for "" to detect an unset sensor.
                   case e_SENSOR_CODE.CODE_INVALID:
                    return "";
                // Unlisted codes return their enum name, so a family lookup never throws.
                default:
                    return code.ToString();
            }
        }

        #endregion
        #region codeType to pos
        /// <summary>
        /// Mappatura fra gas e sensor code corrispondenti
        /// </summary>
        /// <param name="sensorCode"></param>
        /// <returns></returns>
        public static e_MEASURE_TYPE SensorMeasuredGas(this e_SENSOR_CODE sensorCode, e_SENSOR position = e_SENSOR.SENSOR_INVALID_OBSOLETE)
        {
            // Maps a sensor code to the gas it measures. The position matters only for the two
            // dual codes. The default position, SENSOR_INVALID_OBSOLETE, takes the default branch
            // of PositionIsVirtual, so a dual code called without a position reports
            // TYPE_GAS_H2S_DS.
            switch (sensorCode)
            {
                case e_SENSOR_CODE.CODE_AACSE44SS:
                 case e_SENSOR_CODE.CODE_AACSE43SS:
                  case e_SENSOR_CODE.CODE_AACSE68SS:
                   case e_SENSOR_CODE.CODE_AACSE50SS:
                    case e_SENSOR_CODE.CODE_AACSE67SS:
                  case e_SENSOR_CODE.CODE_AACSE70SS:
                    return e_MEASURE_TYPE.TYPE_GAS_O2;
                case e_SENSOR_CODE.CODE_WSGSGS_4CO:
                  case e_SENSOR_CODE.CODE_WSGSCO_AF:
                  case e_SENSOR_CODE.CODE_WSGS2112B20:
                    return e_MEASURE_TYPE.TYPE_GAS_CO;
                 case e_SENSOR_CODE.CODE_WSGS2112B201:
                  case e_SENSOR_CODE.CODE_WSGSGS_4H2S:
                    return e_MEASURE_TYPE.TYPE_GAS_H2S;
                case e_SENSOR_CODE.CODE_WSGS2112B202:
                 case e_SENSOR_CODE.CODE_WSGSGS_4SO2:
                    case e_SENSOR_CODE.CODE_WSGSSO2_AF:
                    return e_MEASURE_TYPE.TYPE_GAS_SO2;
                case e_SENSOR_CODE.CODE_WSGSAF4NT_8:
                 case e_SENSOR_CODE.CODE_WSGSGS_4NO:
                  case e_SENSOR_CODE.CODE_WSGSNO_A1:
                    return e_MEASURE_TYPE.TYPE_GAS_NO;
                case e_SENSOR_CODE.CODE_WSGSGS_4NO2:
                  case e_SENSOR_CODE.CODE_WSGSNO2_A1:
                   case e_SENSOR_CODE.CODE_WSGSAG200_8:
                    return e_MEASURE_TYPE.TYPE_GAS_NO2;
                case e_SENSOR_CODE.CODE_WSGSCTL4:
                 case e_SENSOR_CODE.CODE_WSGSGS_4NH3:
                    return e_MEASURE_TYPE.TYPE_GAS_NH3;
                  case e_SENSOR_CODE.CODE_AACSE57SS:
                  case e_SENSOR_CODE.CODE_WSGSGS_4H2:
                    return e_MEASURE_TYPE.TYPE_GAS_H2;
                  case e_SENSOR_CODE.CODE_WSGSCL2_A1:
                  case e_SENSOR_CODE.CODE_WSGSGS_4CL2:
                  case e_SENSOR_CODE.CODE_WSGSAH200_8:
                    return e_MEASURE_TYPE.TYPE_GAS_CL2;
                // Dual codes report one of two gases depending on where they sit. For example,
                // CODE_WSGSGS_4DT at SENSOR_2_VIRTUABLE is virtual there, because the code is
                // dual, and gives TYPE_GAS_CO_DS. At SENSOR_0 it gives TYPE_GAS_H2S_DS.
                case e_SENSOR_CODE.CODE_WSGSGS_4DT:
                 case e_SENSOR_CODE.CODE_WSGSABC05_8:
                    if (position.PositionIsVirtual(sensorCode))
                    {
                        return e_MEASURE_TYPE.TYPE_GAS_CO_DS;
                    }
                    return e_MEASURE_TYPE.TYPE_GAS_H2S_DS;
                // Both combustible codes report TYPE_GAS_MIN regardless of position;
                // DefaultMeasureUnit maps that type to UNIT_percLel.
                case e_SENSOR_CODE.CODE_WSGS4P75:
                    case e_SENSOR_CODE.CODE_WSGSVQ548MP:
                        return e_MEASURE_TYPE.TYPE_GAS_MIN;
                // CODE_INVALID and any unlisted code give TYPE_INVALID, which MeasureTypeIsValid
                // rejects.
                default:
                    return e_MEASURE_TYPE.TYPE_INVALID;
            }
        }
        #endregion

        /// <summary>
        /// True only for CODE_WSGSGS_4DT and CODE_WSGSABC05_8, the same pair that PositionIsVirtual
        /// relies on for SENSOR_2_VIRTUABLE.
        /// </summary>
        public static bool SensorCodeIsDual(this e_SENSOR_CODE sensor)
        {
            return sensor == e_SENSOR_CODE.CODE_WSGSGS_4DT || sensor == e_SENSOR_CODE.CODE_WSGSABC05_8;
        }

        #region pos check

        /// <summary>
        /// Decides whether a position is virtual for a given code. SENSOR_4_VIRTUAL is always
        /// virtual, SENSOR_2_VIRTUABLE only when the code is dual, and every other position never.
        /// For example, SENSOR_2_VIRTUABLE with CODE_WSGSGS_4CO gives false.
        /// </summary>
        public static bool PositionIsVirtual(this e_SENSOR positionToCheck, e_SENSOR_CODE code)
        {
            switch (positionToCheck)
            {
                // The code argument is consulted only for this position; for all others it is
                // ignored.
                case e_SENSOR.SENSOR_2_VIRTUABLE:
                    return code.SensorCodeIsDual();
                case e_SENSOR.SENSOR_4_VIRTUAL:
                    return true;
                // Covers SENSOR_0, SENSOR_1, SENSOR_3, SENSOR_MAX and the obsolete invalid value,
                // all of which count as physical here.
                default:
                    return false;
            }
        }

        #endregion

        /// <summary>
        /// I sensori POSITION sensori virutal sono riferiti quando virtual. 
        /// Quando sono fisici ci riferiamo ai sensori 0/1 come sensori virtual.
        /// </summary>
        /// <param name="sensorVirtualId"></param>
        /// <param name="pmModel"></param>
        /// <returns></returns>
        public static bool PositionPhysicalIsDuable(this e_SENSOR sensorVirtualId, e_MODEL pmModel)
        {
            // Reports whether a position on a given model holds a physical sensor that can be
            // dual. PM202 and PM205 allow it only at SENSOR_1, while PM401 to PM405 and PM407
            // allow it only at SENSOR_3.
            switch (pmModel)
            {
                case e_MODEL.MODEL_PM202:
                case e_MODEL.MODEL_PM205:
                    return sensorVirtualId == e_SENSOR.SENSOR_1;
                case e_MODEL.MODEL_PM401:
                case e_MODEL.MODEL_PM402:
                case e_MODEL.MODEL_PM403:
                case e_MODEL.MODEL_PM404:
                case e_MODEL.MODEL_PM405:
                case e_MODEL.MODEL_PM407:
                    return sensorVirtualId == e_SENSOR.SENSOR_3;
                // Every other model, for example PM201, PM406, PM408 or MODEL_INVALID, answers
                // false for every position.
                default:
                    return false;
            }
        }

        /// <summary>
        /// True only for the two combustible codes, the pair SensorMeasuredGas maps to TYPE_GAS_MIN
        /// and CodeToFamily maps to the flame families.
        /// </summary>
        public static bool SensorIsComb(this e_SENSOR_CODE sensor)
        {
            return sensor == e_SENSOR_CODE.CODE_WSGS4P75 || sensor == e_SENSOR_CODE.CODE_WSGSVQ548MP;
        }

        /// <summary>
        /// Mappatura fra sensor code e la sua manufacturer life in secondi a seconda del codice associato
        /// </summary>
        /// <param name="sensor"></param>
        /// <returns></returns>
        public static uint SensorManufacturerLife(this e_SENSOR_CODE sensor)
        {
            // Gives a sensor's manufacturer life in seconds, which is zero for CODE_INVALID and
            // one fixed span for every other code, including unlisted ones.
            switch (sensor)
            {
                case e_SENSOR_CODE.CODE_INVALID: return 0;
                // 5 × 365 × 24 × 3600 = 157,680,000 seconds, five years of 365 days with no leap
                // days. The product is computed as a constant int, well below int.MaxValue, and
                // converted to uint on return.
                default: return 5 * 365 * 24 * 3600;
            }
        }

        /// <summary>
        /// Converts a position to the matching e_SENSOR_INSTALLED member one to one for the five
        /// real positions. Unlike most methods here it throws, so callers must filter out
        /// SENSOR_MAX and other values first.
        /// </summary>
        public static e_SENSOR_INSTALLED ToSensorInstalled(this e_SENSOR s)
        {
            switch (s)
            {
                case e_SENSOR.SENSOR_0:
                    return e_SENSOR_INSTALLED.SENSOR_0;
                case e_SENSOR.SENSOR_1:
                    return e_SENSOR_INSTALLED.SENSOR_1;
                case e_SENSOR.SENSOR_2_VIRTUABLE:
                    return e_SENSOR_INSTALLED.SENSOR_2_VIRTUABLE;
                case e_SENSOR.SENSOR_3:
                    return e_SENSOR_INSTALLED.SENSOR_3;
                case e_SENSOR.SENSOR_4_VIRTUAL:
                    return e_SENSOR_INSTALLED.SENSOR_4_VIRTUAL;
                // SENSOR_MAX, the obsolete invalid position or any other value throws a plain
                // Exception with a message built from id 45273 and the value.
                default:
                    throw new Exception(string.Format(45273.K_GetString(), s));
            }
        }

        /// <summary>
        /// Inverse of ToSensorInstalled, except that NONE maps to SENSOR_MAX. A position read back
        /// from NONE therefore throws if passed to ToSensorInstalled, while SensorIdToString treats
        /// it as out of range and can use a fallback.
        /// </summary>
        public static e_SENSOR FromSensorInstalled(this e_SENSOR_INSTALLED single)
        {
            switch (single)
            {
                case e_SENSOR_INSTALLED.NONE:
                    return e_SENSOR.SENSOR_MAX;
                case e_SENSOR_INSTALLED.SENSOR_0:
                    return e_SENSOR.SENSOR_0;
                case e_SENSOR_INSTALLED.SENSOR_1:
                    return e_SENSOR.SENSOR_1;
                case e_SENSOR_INSTALLED.SENSOR_2_VIRTUABLE:
                    return e_SENSOR.SENSOR_2_VIRTUABLE;
                case e_SENSOR_INSTALLED.SENSOR_3:
                    return e_SENSOR.SENSOR_3;
                case e_SENSOR_INSTALLED.SENSOR_4_VIRTUAL:
                    return e_SENSOR.SENSOR_4_VIRTUAL;
                // Any other value throws, including any combination of members that might appear
                // in this field. The message is built from id 45134 and the value.
                default:
                    throw new Exception(string.Format(45134.K_GetString(), single));
            }
        }


        /// <summary>
        /// Labels the sensor an alarm-change event refers to. The event's S1 to S5 suffix maps to
        /// positions SENSOR_0 to SENSOR_4_VIRTUAL, so S3 becomes SENSOR_2_VIRTUABLE and S4 becomes
        /// SENSOR_3. The work then goes to the position overload, which numbers the position from
        /// its integer value.
        /// </summary>
        public static string SensorIdToString(this e_EVENT_ALARM_CHANGED_TYPE a, string fallback = null)
        {
            e_SENSOR sensor;
            switch (a)
            {
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_HIGH_S1:
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_LOW_S1:
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_STEL_S1:
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_TWA_S1:
                    sensor = e_SENSOR.SENSOR_0;
                    break;
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_HIGH_S2:
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_LOW_S2:
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_STEL_S2:
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_TWA_S2:
                    sensor = e_SENSOR.SENSOR_1;
                    break;
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_HIGH_S3:
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_LOW_S3:
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_STEL_S3:
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_TWA_S3:
                    sensor = e_SENSOR.SENSOR_2_VIRTUABLE;
                    break;
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_HIGH_S4:
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_LOW_S4:
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_STEL_S4:
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_TWA_S4:
                    sensor = e_SENSOR.SENSOR_3;
                    break;
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_HIGH_S5:
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_LOW_S5:
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_STEL_S5:
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_TWA_S5:
                    sensor = e_SENSOR.SENSOR_4_VIRTUAL;
                    break;
                // Events not tied to a sensor become SENSOR_MAX, which makes the position overload
                // return the fallback when one is given.
                default:
                    sensor = e_SENSOR.SENSOR_MAX;
                    break;
            }

            return SensorIdToString(sensor, fallback);
        }

        /// <summary>
        /// Same mapping as the alarm overload, but for unit-change events: S1 to S5 map to SENSOR_0
        /// to SENSOR_4_VIRTUAL before the position overload formats the label.
        /// </summary>
        public static string SensorIdToString(this e_EVENT_MU_CHANGED_TYPE m, string fallback = null)
        {
            e_SENSOR sensor;
            switch (m)
            {
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_PPM_S1:
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_PVOL_S1:
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_PLEL_S1:
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_MGM3_S1:
                    sensor = e_SENSOR.SENSOR_0;
                    break;
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_PPM_S2:
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_PVOL_S2:
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_PLEL_S2:
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_MGM3_S2:
                    sensor = e_SENSOR.SENSOR_1;
                    break;
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_PPM_S3:
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_PVOL_S3:
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_PLEL_S3:
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_MGM3_S3:
                    sensor = e_SENSOR.SENSOR_2_VIRTUABLE;
                    break;
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_PPM_S4:
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_PVOL_S4:
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_PLEL_S4:
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_MGM3_S4:
                    sensor = e_SENSOR.SENSOR_3;
                    break;
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_PPM_S5:
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_PVOL_S5:
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_PLEL_S5:
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_MGM3_S5:
                    sensor = e_SENSOR.SENSOR_4_VIRTUAL;
                    break;
                // Unknown unit events become SENSOR_MAX, so a caller-supplied fallback is returned
                // in place of a numbered label.
                default:
                    sensor = e_SENSOR.SENSOR_MAX;
                    break;
            }

            return SensorIdToString(sensor, fallback);
        }

        /// <summary>
        /// Rejects both TYPE_INVALID and the integer value 0, so an uninitialised field counts as
        /// invalid even when it is not the TYPE_INVALID member.
        /// </summary>
        public static bool MeasureTypeIsValid(this e_MEASURE_TYPE type)
        {
            return type != e_MEASURE_TYPE.TYPE_INVALID && 0 != type;
        }

        #region single

        /// <summary>
        /// Maps each gas measure type to a language-table id. The same ids are tested by
        /// MeasureTypeFromString, so a change here must be made there too. Combustible fuel types
        /// and any unlisted type return 1000.
        /// </summary>
        public static int MeasureTypeToStringId(this e_MEASURE_TYPE type)
        {
            switch (type)
            {
                case e_MEASURE_TYPE.TYPE_GAS_MIN:
                    return 6050;
                case e_MEASURE_TYPE.TYPE_GAS_CH4:
                    return 624;
                case e_MEASURE_TYPE.TYPE_GAS_O2:
                    return 601;
                case e_MEASURE_TYPE.TYPE_GAS_CO:
                    return 602;
                case e_MEASURE_TYPE.TYPE_GAS_NO:
                    return 603;
                case e_MEASURE_TYPE.TYPE_GAS_SO2:
                    return 605;
                case e_MEASURE_TYPE.TYPE_GAS_NO2:
                    return 604;
                case e_MEASURE_TYPE.TYPE_GAS_H2S:
                    return 607;
                case e_MEASURE_TYPE.TYPE_GAS_NH3:
                    return 614;
                case e_MEASURE_TYPE.TYPE_GAS_H2:
                    return 615;
                case e_MEASURE_TYPE.TYPE_GAS_CL2:
                    return 6031;
                case e_MEASURE_TYPE.TYPE_GAS_CO_DS:
                    return 6032;
                case e_MEASURE_TYPE.TYPE_GAS_H2S_DS:
                    return 6033;
                // The 1000 returned here is the signal MeasureTypeToString checks to switch to
                // enum-name formatting.
                default:
                    return 1000;
            }
        }

        /// <summary>
        /// Prefers the localized name. Only types without an id, for which MeasureTypeToStringId
        /// returns 1000, are formatted from the enum itself, which is how the fuel types get their
        /// text.
        /// </summary>
        public static string MeasureTypeToString(this e_MEASURE_TYPE type)
        {
            int typeId = type.MeasureTypeToStringId();
            if (typeId != 1000)
            {
                return LanguageManager.Instance[typeId];
            }

            string text;
            switch (type)
            {
                // The raw value 0 and TYPE_INVALID share one fixed text, matching the two values
                // MeasureTypeIsValid rejects.
                case 0:
                case e_MEASURE_TYPE.TYPE_INVALID:
                    return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                    {
                        65, 220, 235, 220, 19, 225
                    });
                default:
                    {
                        // For any other type the enum member's name is used, so renaming a member
                        // changes what the user sees.
                        text = type.ToString();

                        string suffix = K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            84, 214, 216, 219, 74
                        });

                        // The string held in suffix is removed only when the name starts with it.
                        // FuelNameToFormulas strips the same byte sequence, so its fuelName
                        // argument can be this method's output for a fuel type.
                        if (text.StartsWith(suffix))
                        {
                            text = text.Substring(suffix.Length);
                        }
                        return text;
                    }
            }
        }

        #endregion
        #region list

        /// <summary>
        /// Returns a new list of strings for a measure type on each call, so callers may change it
        /// without affecting later calls. The capacity passed to each list equals the number of
        /// entries it receives.
        /// </summary>
        public static List<string> MeasureTypeToBombsType(this e_MEASURE_TYPE type)
        {
            switch (type)
            {
                // TYPE_GAS_MIN gets three entries, the first of which is the same byte sequence as
                // the single TYPE_GAS_CH4 entry.
                case e_MEASURE_TYPE.TYPE_GAS_MIN:
                    return new List<string>(3)
                    {
                        K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            16, 206, 212, 199, 22, 202
                        }),
                        K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            13, 198, 215, 222, 2
                        }),
                        45384.K_GetString()
                    };
                case e_MEASURE_TYPE.TYPE_GAS_CH4:
                    return new List<string>(1)
                    {
                        K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            16, 206, 212, 199, 22, 202
                        })
                    };
                // Oxygen is the only gas with two entries taken from string ids rather than byte
                // sequences.
                case e_MEASURE_TYPE.TYPE_GAS_O2:
                    return new List<string>(2)
                    {
                        45752.K_GetString(),
                        45640.K_GetString()
                    };
                case e_MEASURE_TYPE.TYPE_GAS_CO:
                    return new List<string>(1)
                    {
                        K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            77, 213, 210, 220, 34, 224
                        })
                    };
                case e_MEASURE_TYPE.TYPE_GAS_NO:
                    return new List<string>(1)
                    {
                        K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            79, 220, 208, 219, 97, 224
                        })
                    };
                case e_MEASURE_TYPE.TYPE_GAS_SO2:
                    return new List<string>(1)
                    {
                        K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            86, 214, 212, 204, 1, 235
                        })
                    };
                case e_MEASURE_TYPE.TYPE_GAS_NO2:
                    return new List<string>(2)
                    {
                        K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            77, 220, 208, 219, 98, 224
                        }),
                        K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            73, 198, 269, 5
                        })
                    };
                case e_MEASURE_TYPE.TYPE_GAS_H2S:
                    return new List<string>(1)
                    {
                        K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            80, 238, 210, 219, 86, 225
                        })
                    };
                case e_MEASURE_TYPE.TYPE_GAS_NH3:
                    return new List<string>(1)
                    {
                        K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            7, 198, 215, 222, 60, 199, 132
                        })
                    };
                case e_MEASURE_TYPE.TYPE_GAS_H2:
                    return new List<string>(1)
                    {
                        K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            94, 193, 213, 199, 55, 207
                        })
                    };
                case e_MEASURE_TYPE.TYPE_GAS_CL2:
                    return new List<string>(1)
                    {
                        K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            95, 215, 216, 222, 23, 225
                        })
                    };
                // The dual-sensor CO type reuses the byte sequence of TYPE_GAS_CO, and the H2S
                // dual type below reuses that of TYPE_GAS_H2S.
                case e_MEASURE_TYPE.TYPE_GAS_CO_DS:
                    return new List<string>(1)
                    {
                        K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            77, 213, 210, 220, 34, 224
                        })
                    };
                case e_MEASURE_TYPE.TYPE_GAS_H2S_DS:
                    return new List<string>(1)
                    {
                        K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            80, 238, 210, 219, 86, 225
                        })
                    };
                // Fuel types, TYPE_INVALID and any unlisted type get an empty list rather than
                // null.
                default:
                    return new List<string>();
            }
        }

        #endregion
        #region fuel name to formula

        /// <summary>
        /// Necessary for fuel from rest to show the respector formula. through name from api or nameType from gui
        /// </summary>
        /// <param name="fuelName">fuelName (converted from e_MEASURE_TYPE) or fuelNameEnum</param>
        /// <returns></returns>
        public static string FuelNameToFormulas(this string fuelName)
        {
            // Finds the measure type whose prefixed enum name, with the prefix removed, equals
            // fuelName, and returns that fuel's fixed text. The loop visits every value
            // e_MEASURE_TYPE declares, so the cost grows with the enum's size.
            foreach (e_MEASURE_TYPE measure in Enum.GetValues(typeof(e_MEASURE_TYPE)))
            {
                string measureType = measure.ToString();
                // Members whose names lack the prefix are skipped before any comparison, so they
                // can never match.
                if (!measureType.StartsWith(K_StringsUtils.FromFieldsToString(stackalloc byte[]
                {
                    84, 214, 216, 219, 74
                })))
                {
                    continue;
                }

                // The prefix is decoded a second time here to get its length; this must stay the
                // same sequence as in the check above, or the cut would be the wrong size.
                measureType = measureType.Substring(
                    K_StringsUtils.FromFieldsToString(stackalloc byte[]
                    {
                        84, 214, 216, 219, 74
                    })
                    .Length);

                // Exact, case-sensitive comparison. A null fuelName never equals a name, so the
                // loop runs to the end and null is returned.
                if (fuelName != measureType) continue;

                // The switch has no default. A name that matches a non-fuel type leaves the switch
                // and the loop moves on, ending at the unchanged fuelName return.
                switch (measure)
                {
                    case e_MEASURE_TYPE.TYPE_COMB_MIN:
                        return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            35, 196, 232, 219, 101, 220, 4, 85, 245, 156, 133, 143, 185, 148, 161, 110, 229, 157,
                21, 1, 214, 173, 4, 236, 13, 237, 5, 30, 253, 140, 137, 149, 243, 204, 143
                        });
                    case e_MEASURE_TYPE.TYPE_COMB_ACETILENE:
                        return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            42, 198, 213, 205, 37, 198, 216, 220, 75, 233, 136, 71, 174, 213, 249, 250, 178, 231, 254,
                239, 146, 240, 203, 178, 209, 153, 145, 187, 207, 187, 161, 142, 154, 158, 178, 252, 204, 163, 149
                        });
                    case e_MEASURE_TYPE.TYPE_COMB_N_BUTANO:
                        return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            95, 219, 216, 219, 66, 212, 200, 65, 188, 151, 130, 86, 219, 202, 240, 234, 145, 163, 252,
                225, 137, 205, 153, 179, 148, 166, 155, 163, 168, 202, 175, 165, 187, 143, 170, 197, 129, 187, 200
                        });
                    case e_MEASURE_TYPE.TYPE_COMB_CICLOESANO:
                        return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            29, 193, 219, 198, 21, 204, 219, 199, 55, 193, 125, 94, 237, 211, 209, 226, 131, 227, 253,
                225, 127, 214, 178, 167, 155, 185, 168, 178, 146, 194, 190, 199, 168, 141, 186
                        });
                    case e_MEASURE_TYPE.TYPE_COMB_N_EPTANO:
                        return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            89, 220, 211, 221, 71, 235, 215, 128, 139, 158, 132, 92, 229, 212, 213, 229, 131, 227, 208,
                159, 180, 167, 188, 215, 130, 134, 182, 180, 198, 136, 201, 208, 142, 198, 217
                        });
                    case e_MEASURE_TYPE.TYPE_COMB_ETANOLO:
                        return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            93, 220, 216, 223, 117, 233, 214, 205, 130, 143, 128, 112, 212, 215, 213, 202, 131, 218,
                246, 140, 172, 200, 162, 160, 145, 179, 151, 243, 132, 205, 171, 186, 184, 167, 195, 180, 186
                        });
                    case e_MEASURE_TYPE.TYPE_COMB_BENZINA:
                        return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            4, 218, 236, 207, 101, 199, 224, 200, 49, 247, 128, 7, 242, 173, 210, 225, 204, 218, 130
                        });
                    case e_MEASURE_TYPE.TYPE_COMB_N_ESANO:
                        return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            90, 204, 220, 221, 117, 235, 216, 197, 153, 158, 133, 116, 193, 200, 198, 242, 147, 232,
                235, 174, 182, 161, 168, 211, 184, 131, 211, 137, 248, 136, 204, 143, 137, 197, 193
                        });
                    case e_MEASURE_TYPE.TYPE_COMB_IDROGENO:
                        return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            13, 218, 212, 221, 65, 225, 102, 66, 166, 157, 137, 137, 192, 216, 196, 234, 145, 227, 196,
                156, 249, 141, 176, 196, 185, 152, 236, 217, 185, 237, 136, 151, 136, 204, 148, 202, 157, 170, 147
                        });
                    case e_MEASURE_TYPE.TYPE_COMB_ISOPR_ALCOL:
                        return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            58, 212, 220, 223, 117, 200, 214, 198, 63, 152, 131, 123, 217, 238, 197, 231, 209, 198, 204,
                218, 121, 228, 176, 193, 202, 156, 217, 203, 189, 238, 160, 131, 204, 129, 220, 177, 188, 159
                        });
                    case e_MEASURE_TYPE.TYPE_COMB_METANO:
                        return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            21, 204, 234, 199, 40, 205, 191, 205, 96, 203, 180, 67, 192, 167, 247, 253, 255, 171, 133,
                226, 147, 233, 174, 144, 141, 206, 171, 151, 232, 206, 133, 146, 224, 164, 130, 232, 237, 169, 193
                        });
                    case e_MEASURE_TYPE.TYPE_COMB_METANOLO:
                        return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            4, 218, 236, 200, 40, 205, 191, 205, 96, 203, 180, 67, 192, 167, 247, 253, 255, 171, 133,
                226, 147, 233, 173, 222, 132, 161, 231, 211, 249, 146, 167, 134, 163, 130, 150, 148, 183, 218, 157
                        });
                    case e_MEASURE_TYPE.TYPE_COMB_MEK:
                        return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            61, 211, 212, 216, 112, 224, 185, 201, 109, 137, 134, 127, 200, 220, 194, 233, 147, 203, 190,
                253, 189, 202, 176, 239, 180, 230, 221, 149, 220, 224, 236, 156, 130, 134, 204, 136, 143, 162, 177
                        });
                    case e_MEASURE_TYPE.TYPE_COMB_N_PENTANO:
                        return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            75, 213, 217, 212, 97, 204, 200, 220, 85, 192, 143, 205, 142, 175, 254, 163, 241, 212, 192,
                206, 144, 237, 134, 156, 170, 183, 180, 180, 159, 135, 166, 187, 215, 160, 136, 198, 175, 181, 152
                        });
                    case e_MEASURE_TYPE.TYPE_COMB_PROPANO:
                        return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            69, 204, 220, 218, 66, 212, 200, 64, 188, 151, 131, 80, 217, 220, 242, 253, 149, 231, 212,
                157, 184, 163, 162, 180, 155, 192, 165, 190, 170, 169, 168, 202, 223, 166, 209, 129, 189, 187, 197
                        });
                    case e_MEASURE_TYPE.TYPE_COMB_TOLUENE:
                        return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            94, 219, 216, 217, 111, 237, 196, 79, 250, 156, 157, 115, 216, 204, 218, 237, 141, 226, 213,
                142, 188, 233, 161, 137, 187, 205, 187, 187, 178, 163, 168, 135, 221, 164, 132, 219, 181, 182, 146
                        });
                    case e_MEASURE_TYPE.TYPE_COMB_N_OTTANO:
                        return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            93, 220, 212, 207, 102, 229, 219, 204, 87, 137, 156, 92, 193, 200, 218, 240, 141, 201, 192,
                147, 185, 166, 188, 221, 128, 151, 222, 180, 191, 189, 201, 151, 160, 220, 221
                        });
                    case e_MEASURE_TYPE.TYPE_COMB_OSSIDO_CARBONIO:
                        return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            87, 220, 204, 211, 105, 224, 212, 66, 138, 133, 128, 87, 220, 189, 159, 178, 210, 220, 131,
                218, 177, 197, 168, 159, 143, 199, 221, 174, 150, 192, 145, 130, 209, 141, 143, 180, 159, 185, 219
                        });
                    case e_MEASURE_TYPE.TYPE_COMB_ETILE_ACETATO:
                        return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            81, 254, 212, 223, 84, 233, 219, 200, 114, 197, 199, 114, 197, 206, 200, 245, 217, 194,
                209, 143, 185, 241, 160, 138, 155, 178, 153, 165, 156, 151, 165, 223, 223, 129, 163, 195, 212, 137
                        });
                    case e_MEASURE_TYPE.TYPE_COMB_XILENE:
                        return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            15, 220, 216, 222, 88, 233, 216, 89, 117, 146, 173, 239, 184, 249, 224, 242, 134, 214, 202,
                209, 184, 201, 210, 185, 211, 160, 249, 130, 207, 219, 139, 192, 188, 175, 205, 183, 183
                        });
                    case e_MEASURE_TYPE.TYPE_COMB_ETERE:
                        return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            62, 219, 225, 222, 120, 211, 215, 120, 214, 139, 178, 94, 212, 205, 213, 220, 200, 198, 133,
                218, 246, 203, 216, 128, 182, 138, 136, 187
                        });
                    case e_MEASURE_TYPE.TYPE_COMB_ETILENE:
                        return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            67, 219, 225, 222, 120, 199, 198, 117, 195, 156, 171, 94, 214, 216, 197, 206, 200, 208, 216,
                130, 248, 237, 238, 91, 171, 206, 220
                        });
                    case e_MEASURE_TYPE.TYPE_COMB_ISOBUTANO:
                        return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            66, 193, 217, 218, 104, 233, 200, 141, 171, 143, 160, 88, 203, 221, 222, 231, 133, 229, 221,
                147, 185, 170, 179, 254, 173, 151, 212, 141, 176, 149, 217, 206
                        });
                    case e_MEASURE_TYPE.TYPE_COMB_NONANO:
                        return K_StringsUtils.FromFieldsToString(stackalloc byte[]
                        {
                            85, 205, 233, 223, 116, 212, 199, 141, 139, 130, 160, 81, 218, 235, 213, 218, 146, 144, 139,
                246, 141, 227, 163, 210, 183, 185, 208, 206, 130, 224, 155, 142, 130, 132
                        });
                }
            }

            // No fuel matched, so the input is returned unchanged, which lets callers pass any
            // text through without a separate check.
            return fuelName;
        }

        #endregion
        #region string to e_MEASURE_TYPE

        /// <summary>
        /// Reverse of MeasureTypeToString. Localized gas names are tried first. When isFuel is
        /// true, fuel texts are tried next. Null, empty or unmatched text gives TYPE_INVALID.
        /// </summary>
        public static e_MEASURE_TYPE MeasureTypeFromString(this string text, bool isFuel = false)
        {
            if (!string.IsNullOrEmpty(text))
            {
                // Each check reads the current localized string for the same id
                // MeasureTypeToStringId gives that type, so text produced by MeasureTypeToString
                // in the active language reads back to the same type.
                if (text == LanguageManager.Instance[6050])
                {
                    return e_MEASURE_TYPE.TYPE_GAS_MIN;
                }
                if (text == LanguageManager.Instance[624])
                {
                    return e_MEASURE_TYPE.TYPE_GAS_CH4;
                }
                if (text == LanguageManager.Instance[601])
                {
                    return e_MEASURE_TYPE.TYPE_GAS_O2;
                }
                if (text == LanguageManager.Instance[602])
                {
                    return e_MEASURE_TYPE.TYPE_GAS_CO;
                }
                if (text == LanguageManager.Instance[603])
                {
                    return e_MEASURE_TYPE.TYPE_GAS_NO;
                }
                if (text == LanguageManager.Instance[605])
                {
                    return e_MEASURE_TYPE.TYPE_GAS_SO2;
                }
                if (text == LanguageManager.Instance[604])
                {
                    return e_MEASURE_TYPE.TYPE_GAS_NO2;
                }
                if (text == LanguageManager.Instance[607])
                {
                    return e_MEASURE_TYPE.TYPE_GAS_H2S;
                }
                if (text == LanguageManager.Instance[614])
                {
                    return e_MEASURE_TYPE.TYPE_GAS_NH3;
                }
                if (text == LanguageManager.Instance[615])
                {
                    return e_MEASURE_TYPE.TYPE_GAS_H2;
                }
                if (text == LanguageManager.Instance[6031])
                {
                    return e_MEASURE_TYPE.TYPE_GAS_CL2;
                }
                if (text == LanguageManager.Instance[6032])
                {
                    return e_MEASURE_TYPE.TYPE_GAS_CO_DS;
                }
                if (text == LanguageManager.Instance[6033])
                {
                    return e_MEASURE_TYPE.TYPE_GAS_H2S_DS;
                }

                // Fuel names are matched only on request. With isFuel false, text naming a fuel
                // returns TYPE_INVALID.
                if (isFuel)
                {
                    // The prefix is put in front of the input before the comparisons. The byte
                    // sequences compared below are the same ones FuelNameToFormulas returns for
                    // each fuel type.
                    string parsedText = K_StringsUtils.FromFieldsToString(stackalloc byte[]
                    {
                        84, 214, 216, 219, 74
                    }) + text;

                    // Checks run in order and the first equal string returns, so the order matters
                    // only if two fuels ever share a text.
                    if (parsedText == K_StringsUtils.FromFieldsToString(stackalloc byte[]
                    {
                        35, 196, 232, 219, 101, 220, 4, 85, 245, 156, 133, 143, 185, 148, 161, 110, 229, 157,
                        21, 1, 214, 173, 4, 236, 13, 237, 5, 30, 253, 140, 137, 149, 243, 204, 143
                    }))
                    {
                        return e_MEASURE_TYPE.TYPE_COMB_MIN;
                    }
                    if (parsedText == K_StringsUtils.FromFieldsToString(stackalloc byte[]
                    {
                        42, 198, 213, 205, 37, 198, 216, 220, 75, 233, 136, 71, 174, 213, 249, 250, 178, 231, 254,
                        239, 146, 240, 203, 178, 209, 153, 145, 187, 207, 187, 161, 142, 154, 158, 178, 252, 204, 163, 149
                    }))
                    {
                        return e_MEASURE_TYPE.TYPE_COMB_ACETILENE;
                    }
                    if (parsedText == K_StringsUtils.FromFieldsToString(stackalloc byte[]
                    {
                        95, 219, 216, 219, 66, 212, 200, 65, 188, 151, 130, 86, 219, 202, 240, 234, 145, 163, 252,
                        225, 137, 205, 153, 179, 148, 166, 155, 163, 168, 202, 175, 165, 187, 143, 170, 197, 129, 187, 200
                    }))
                    {
                        return e_MEASURE_TYPE.TYPE_COMB_N_BUTANO;
                    }
                    if (parsedText == K_StringsUtils.FromFieldsToString(stackalloc byte[]
                    {
    29, 193, 219, 198, 21, 204, 219, 199, 55, 193, 125, 94, 237, 211, 209, 226, 131, 227, 253,
    225, 127, 214, 178, 167, 155, 185, 168, 178, 146, 194, 190, 199, 168, 141, 186
})) { return e_MEASURE_TYPE.TYPE_COMB_CICLOESANO; }
                    bool isNEptano = parsedText == K_StringsUtils.FromFieldsToString(stackalloc byte[]
                    {
    89, 220, 211, 221, 71, 235, 215, 128, 139, 158, 132, 92, 229, 212, 213, 229, 131, 227, 208,
    159, 180, 167, 188, 215, 130, 134, 182, 180, 198, 136, 201, 208, 142, 198, 217
});
                    if (isNEptano)
                    {
                        return e_MEASURE_TYPE.TYPE_COMB_N_EPTANO;
                    }
                    bool isEtanolo = parsedText == K_StringsUtils.FromFieldsToString(stackalloc byte[]
                    {
    93, 220, 216, 223, 117, 233, 214, 205, 130, 143, 128, 112, 212, 215, 213, 202, 131, 218,
    246, 140, 172, 200, 162, 160, 145, 179, 151, 243, 132, 205, 171, 186, 184, 167, 195, 180, 186
});
                    if (isEtanolo)
                    {
                        return e_MEASURE_TYPE.TYPE_COMB_ETANOLO;
                    }
                    bool isBenzina = parsedText == K_StringsUtils.FromFieldsToString(stackalloc byte[]
                    {
    4, 218, 236, 207, 101, 199, 224, 200, 49, 247, 128, 7, 242, 173, 210, 225, 204, 218, 130
});
                    if (isBenzina)
                    {
                        return e_MEASURE_TYPE.TYPE_COMB_BENZINA;
                    }
                    bool isNEsano = parsedText == K_StringsUtils.FromFieldsToString(stackalloc byte[]
                    {
    90, 204, 220, 221, 117, 235, 216, 197, 153, 158, 133, 116, 193, 200, 198, 242, 147, 232,
    235, 174, 182, 161, 168, 211, 184, 131, 211, 137, 248, 136, 204, 143, 137, 197, 193
});
                    if (isNEsano)
                    {
                        return e_MEASURE_TYPE.TYPE_COMB_N_ESANO;
                    }
                    bool isIdrogeno = parsedText == K_StringsUtils.FromFieldsToString(stackalloc byte[]
                    {
    13, 218, 212, 221, 65, 225, 102, 66, 166, 157, 137, 137, 192, 216, 196, 234, 145, 227, 196,
    156, 249, 141, 176, 196, 185, 152, 236, 217, 185, 237, 136, 151, 136, 204, 148, 202, 157, 170, 147
});
                    if (isIdrogeno)
                    {
                        return e_MEASURE_TYPE.TYPE_COMB_IDROGENO;
                    }
                    if (parsedText == K_StringsUtils.FromFieldsToString(stackalloc byte[]
                    {
    58, 212, 220, 223, 117, 200, 214, 198, 63, 152, 131, 123, 217, 238, 197, 231, 209, 198, 204,
    218, 121, 228, 176, 193, 202, 156, 217, 203, 189, 238, 160, 131, 204, 129, 220, 177, 188, 159
}))
                    {
                        return e_MEASURE_TYPE.TYPE_COMB_ISOPR_ALCOL;
                    }
                    if (parsedText == K_StringsUtils.FromFieldsToString(stackalloc byte[]
                    {
    21, 204, 234, 199, 40, 205, 191, 205, 96, 203, 180, 67, 192, 167, 247, 253, 255, 171, 133,
    226, 147, 233, 174, 144, 141, 206, 171, 151, 232, 206, 133, 146, 224, 164, 130, 232, 237, 169, 193
}))
                    {
                        return e_MEASURE_TYPE.TYPE_COMB_METANO;
                    }
                    if (parsedText == K_StringsUtils.FromFieldsToString(stackalloc byte[]
                    {
    4, 218, 236, 200, 40, 205, 191, 205, 96, 203, 180, 67, 192, 167, 247, 253, 255, 171, 133,
    226, 147, 233, 173, 222, 132, 161, 231, 211, 249, 146, 167, 134, 163, 130, 150, 148, 183, 218, 157
}))
                    {
                        return e_MEASURE_TYPE.TYPE_COMB_METANOLO;
                    }
                    if (parsedText == K_StringsUtils.FromFieldsToString(stackalloc byte[]
                    {
    61, 211, 212, 216, 112, 224, 185, 201, 109, 137, 134, 127, 200, 220, 194, 233, 147, 203, 190,
    253, 189, 202, 176, 239, 180, 230, 221, 149, 220, 224, 236, 156, 130, 134, 204, 136, 143, 162, 177
}))
                    {
                        return e_MEASURE_TYPE.TYPE_COMB_MEK;
                    }
                    if (parsedText == K_StringsUtils.FromFieldsToString(stackalloc byte[]
                    {
    75, 213, 217, 212, 97, 204, 200, 220, 85, 192, 143, 205, 142, 175, 254, 163, 241, 212, 192,
    206, 144, 237, 134, 156, 170, 183, 180, 180, 159, 135, 166, 187, 215, 160, 136, 198, 175, 181, 152
}))
                    {
                        return e_MEASURE_TYPE.TYPE_COMB_N_PENTANO;
                    }
                    if (parsedText == K_StringsUtils.FromFieldsToString(stackalloc byte[]
                    {
    69, 204, 220, 218, 66, 212, 200, 64, 188, 151, 131, 80, 217, 220, 242, 253, 149, 231, 212,
    157, 184, 163, 162, 180, 155, 192, 165, 190, 170, 169, 168, 202, 223, 166, 209, 129, 189, 187, 197
}))
                    {
                        return e_MEASURE_TYPE.TYPE_COMB_PROPANO;
                    }
                    if (parsedText == K_StringsUtils.FromFieldsToString(stackalloc byte[]
                    {
    94, 219, 216, 217, 111, 237, 196, 79, 250, 156, 157, 115, 216, 204, 218, 237, 141, 226, 213,
    142, 188, 233, 161, 137, 187, 205, 187, 187, 178, 163, 168, 135, 221, 164, 132, 219, 181, 182, 146
}))
                    {
                        return e_MEASURE_TYPE.TYPE_COMB_TOLUENE;
                    }
                    if (parsedText == K_StringsUtils.FromFieldsToString(stackalloc byte[]
                    {
    15, 220, 216, 222, 88, 233, 216, 89, 117, 146, 173, 239, 184, 249, 224, 242, 134, 214, 202,
    209, 184, 201, 210, 185, 211, 160, 249, 130, 207, 219, 139, 192, 188, 175, 205, 183, 183
}))
                    {
                        return e_MEASURE_TYPE.TYPE_COMB_XILENE;
                    }
                    bool isEtere = parsedText == K_StringsUtils.FromFieldsToString(stackalloc byte[]
                    {
    62, 219, 225, 222, 120, 211, 215, 120, 214, 139, 178, 94, 212, 205, 213, 220, 200, 198, 133,
    218, 246, 203, 216, 128, 182, 138, 136, 187
});
                    if (isEtere)
                    {
                        return e_MEASURE_TYPE.TYPE_COMB_ETERE;
                    }
                    if (parsedText == K_StringsUtils.FromFieldsToString(stackalloc byte[]
                    {
    67, 219, 225, 222, 120, 199, 198, 117, 195, 156, 171, 94, 214, 216, 197, 206, 200, 208, 216,
    130, 248, 237, 238, 91, 171, 206, 220
}))
                    {
                        return e_MEASURE_TYPE.TYPE_COMB_ETILENE;
                    }
                    bool isIsobutano = parsedText == K_StringsUtils.FromFieldsToString(stackalloc byte[]
                    {
    66, 193, 217, 218, 104, 233, 200, 141, 171, 143, 160, 88, 203, 221, 222, 231, 133, 229, 221,
    147, 185, 170, 179, 254, 173, 151, 212, 141, 176, 149, 217, 206
});
                    if (isIsobutano)
                    {
                        return e_MEASURE_TYPE.TYPE_COMB_ISOBUTANO;
                    }
                    if (parsedText == K_StringsUtils.FromFieldsToString(stackalloc byte[]
                    {
    85, 205, 233, 223, 116, 212, 199, 141, 139, 130, 160, 81, 218, 235, 213, 218, 146, 144, 139,
    246, 141, 227, 163, 210, 183, 185, 208, 206, 130, 224, 155, 142, 130, 132
}))
                    {
                        return e_MEASURE_TYPE.TYPE_COMB_NONANO;
                    }
                }
            }

            // Shared exit for null, empty and unmatched text.
            return e_MEASURE_TYPE.TYPE_INVALID;
        }

        #endregion

        /// <summary>
        /// Only TYPE_GAS_min_OBSOLETE has its own ADC label (id 6315); every other type, including
        /// invalid ones, gets id 6304.
        /// </summary>
        public static string MeasureTypeToADCLabel(this e_MEASURE_TYPE type)
        {
            switch (type)
            {
                case e_MEASURE_TYPE.TYPE_GAS_min_OBSOLETE:
                    return LanguageManager.Instance[6315];
                default:
                    return LanguageManager.Instance[6304];
            }
        }

        /// <summary>
        /// Same split as MeasureTypeToADCLabel: id 6318 for TYPE_GAS_min_OBSOLETE, id 6319 for
        /// everything else.
        /// </summary>
        public static string MeasureTypeToADCUnit(this e_MEASURE_TYPE type)
        {
            switch (type)
            {
                case e_MEASURE_TYPE.TYPE_GAS_min_OBSOLETE:
                    return LanguageManager.Instance[6318];
                default:
                    return LanguageManager.Instance[6319];
            }
        }

        #region single

        /// <summary>
        /// Maps each unit to a language-table id. StringToMeasureUnit tests the same ids, so the
        /// two must change together. Unlisted units, UNIT_INVALID among them, return 1000.
        /// </summary>
        public static int MeasureUnitToStringId(this e_MEASURE_UNIT unit)
        {
            switch (unit)
            {
                case e_MEASURE_UNIT.UNIT_ppm:
                    return 3452;
                case e_MEASURE_UNIT.UNIT_perc:
                    return 3453;
                case e_MEASURE_UNIT.UNIT_percLel:
                    return 6034;
                case e_MEASURE_UNIT.UNIT_percVol:
                    return 6035;
                case e_MEASURE_UNIT.UNIT_mg_m3:
                    return 3454;
                case e_MEASURE_UNIT.UNIT_umol:
                    return 6207;
                case e_MEASURE_UNIT.UNIT_mol:
                    return 6205;
                case e_MEASURE_UNIT.UNIT_mV:
                    return 3477;
                case e_MEASURE_UNIT.UNIT_uA:
                    return 3479;
                case e_MEASURE_UNIT.UNIT_mA:
                    return 3484;
                case e_MEASURE_UNIT.UNIT_oF:
                    return 3460;
                case e_MEASURE_UNIT.UNIT_oC:
                    return 3459;
                default:
                    return 1000;
            }
        }

        /// <summary>
        /// Looks up the id from MeasureUnitToStringId, so an unlisted unit shows the generic text
        /// with id 1000 rather than its enum name.
        /// </summary>
        public static string MeasureUnitToString(this e_MEASURE_UNIT unit)
        {
            return LanguageManager.Instance[unit.MeasureUnitToStringId()];
        }

        /// <summary>
        /// Fahrenheit uses id 4080. Celsius and any other value use id 4079, so an unknown
        /// temperature unit displays as Celsius.
        /// </summary>
        public static string MeasureUnitToString(this e_TemperatureUnit tempUnit)
        {
            switch (tempUnit)
            {
                case e_TemperatureUnit.Fahrenheit:
                    return LanguageManager.Instance[4080];
                default:
                    return LanguageManager.Instance[4079];
            }
        }

        #endregion
        #region string to e_MEASURE_UNT

        /// <summary>
        /// Converts a string representing a measure unity into <see cref="e_MEASURE_UNIT"/> type.
        /// </summary>
        /// <param name="text">Thh measure unity text.</param>
        /// <returns>The relative unit measure enum value.</returns>
        public static e_MEASURE_UNIT StringToMeasureUnit(this string text)
        {
            // Reverse of MeasureUnitToString. The input is compared with each unit's localized
            // text in the active language, in the order listed, and the first equal string
            // returns.
            if (!string.IsNullOrEmpty(text))
            {
                if (text == LanguageManager.Instance[3452])
                {
                    return e_MEASURE_UNIT.UNIT_ppm;
                }
                if (text == LanguageManager.Instance[3453])
                {
                    return e_MEASURE_UNIT.UNIT_perc;
                }
                if (text == LanguageManager.Instance[6034])
                {
                    return e_MEASURE_UNIT.UNIT_percLel;
                }
                if (text == LanguageManager.Instance[6035])
                {
                    return e_MEASURE_UNIT.UNIT_percVol;
                }
                if (text == LanguageManager.Instance[3454])
                {
                    return e_MEASURE_UNIT.UNIT_mg_m3;
                }
                bool isUmol = text == LanguageManager.Instance[6207];
                if (isUmol)
                {
                    return e_MEASURE_UNIT.UNIT_umol;
                }
                if (text == LanguageManager.Instance[6205])
                {
                    return e_MEASURE_UNIT.UNIT_mol;
                }
                if (text == LanguageManager.Instance[3477])
                {
                    return e_MEASURE_UNIT.UNIT_mV;
                }
                if (text == LanguageManager.Instance[3479])
                {
                    return e_MEASURE_UNIT.UNIT_uA;
                }
                if (text == LanguageManager.Instance[3484])
                {
                    return e_MEASURE_UNIT.UNIT_mA;
                }
                if (text == LanguageManager.Instance[3460])
                {
                    return e_MEASURE_UNIT.UNIT_oF;
                }
                if (text == LanguageManager.Instance[3459])
                {
                    return e_MEASURE_UNIT.UNIT_oC;
                }
            }

            // Null, empty or unmatched text gives UNIT_INVALID, which MeasureUnitToString renders
            // with id 1000.
            return e_MEASURE_UNIT.UNIT_INVALID;
        }

        #endregion

        #region single

        /// <summary>
        /// Returns a language-table id, not text. Valid statuses sit in a block starting at 6600,
        /// so a status with value 3 gives id 6603. Invalid and blacked-out statuses give 1000.
        /// </summary>
        public static int MeasureStatusToString(this e_MEASURE_STATUS status)
        {
            if (status == e_MEASURE_STATUS.MEASURE_STATUS_INVALID || status == e_MEASURE_STATUS.MEASURE_STATUS_BLACKED_OUT)
            {
                return 1000;
            }

            return 6600 + (int)status;
        }

        /// <summary>
        /// Maintenance events use ids offset by 55 inside the status block: 6600 + 55 + value, so
        /// an event type with value 2 gives id 6657. No value is treated as invalid here.
        /// </summary>
        public static int MeasureStatusToMaintenanceOperationsString(this e_WriteEventType writeEventType)
        {
            return 6600 + 55 + (int)writeEventType;
        }

        /// <summary>
        /// Short status ids start at 6401. Subtracting 0 leaves the enum value unchanged, so a
        /// status with value 2 gives id 6403. Invalid and blacked-out statuses give 1000, as in
        /// MeasureStatusToString.
        /// </summary>
        public static int MeasureStatusShortToString(this e_MEASURE_STATUS status)
        {
            if (status == e_MEASURE_STATUS.MEASURE_STATUS_INVALID || status == e_MEASURE_STATUS.MEASURE_STATUS_BLACKED_OUT)
            {
                return 1000;
            }

            return 6401 + (int)(status - 0);
        }

        /// <summary>
        /// Only MEASURE_STATUS_OK counts as valid, so any other status, including ones with their
        /// own display id, is treated as not valid.
        /// </summary>
        public static bool MeasureStatusIsValid(this e_MEASURE_STATUS status)
        {
            return status == e_MEASURE_STATUS.MEASURE_STATUS_OK;
        }

        /// <summary>
        /// Oxygen defaults to UNIT_percVol and the combustible type TYPE_GAS_MIN to UNIT_percLel.
        /// Every other type, including invalid ones, defaults to UNIT_ppm.
        /// </summary>
        public static e_MEASURE_UNIT DefaultMeasureUnit(this e_MEASURE_TYPE type)
        {
            switch (type)
            {
                case e_MEASURE_TYPE.TYPE_GAS_O2:
                    return e_MEASURE_UNIT.UNIT_percVol;
                case e_MEASURE_TYPE.TYPE_GAS_MIN:
                    return e_MEASURE_UNIT.UNIT_percLel;
                default:
                    return e_MEASURE_UNIT.UNIT_ppm;
            }
        }

        /// <summary>
        /// The default calibration unit is UNIT_percVol for oxygen and for TYPE_GAS_min_OBSOLETE,
        /// and UNIT_ppm for everything else. TYPE_GAS_MIN is not listed here, so it calibrates in
        /// ppm while DefaultMeasureUnit shows it in %LEL.
        /// </summary>
        public static e_MEASURE_UNIT ToDefaultCalibMU(this e_MEASURE_TYPE gas)
        {
            switch (gas)
            {
                case e_MEASURE_TYPE.TYPE_GAS_min_OBSOLETE:
                case e_MEASURE_TYPE.TYPE_GAS_O2:
                    return e_MEASURE_UNIT.UNIT_percVol;
                default:
                    return e_MEASURE_UNIT.UNIT_ppm;
            }
        }

        #endregion

        /// <summary>
        /// Maps the four real event types to localized names. EVENT_TYPE_INVALID and any other
        /// value share the generic id 1000.
        /// </summary>
        public static string EventTypeToString(this e_EVENT_TYPE type)
        {
            switch (type)
            {
                case e_EVENT_TYPE.EVENT_TYPE_MEASURE:
                    return LanguageManager.Instance[6004];
                case e_EVENT_TYPE.EVENT_TYPE_ALARM:
                    return LanguageManager.Instance[4285];
                case e_EVENT_TYPE.EVENT_TYPE_ERROR:
                    return LanguageManager.Instance[5051];
                case e_EVENT_TYPE.EVENT_TYPE_NOTIFY:
                    return LanguageManager.Instance[6076];
                case e_EVENT_TYPE.EVENT_TYPE_INVALID:
                default:
                    return LanguageManager.Instance[1000];
            }
        }

        /// <summary>
        /// Maps six languages to their own ids. Italian and any other value, including an unknown
        /// one, share id 4122.
        /// </summary>
        public static string LanguageToString(this e_LANGUAGE language)
        {
            switch (language)
            {
                case e_LANGUAGE.LANGUAGE_ENGLISH:
                    return LanguageManager.Instance[4123];
                case e_LANGUAGE.LANGUAGE_FRENCH:
                    return LanguageManager.Instance[4088];
                case e_LANGUAGE.LANGUAGE_SPANISH:
                    return LanguageManager.Instance[4171];
                case e_LANGUAGE.LANGUAGE_GERMAN:
                    return LanguageManager.Instance[4234];
                case e_LANGUAGE.LANGUAGE_RUSSIAN:
                    return LanguageManager.Instance[6016];
                case e_LANGUAGE.LANGUAGE_PORTUGUESE:
                    return LanguageManager.Instance[6017];
                case e_LANGUAGE.LANGUAGE_ITALIAN:
                default:
                    return LanguageManager.Instance[4122]; // it
            }
        }

        /// <summary>
        /// Reverse of LanguageToString using the same ids. Unmatched, null or empty text returns
        /// LANGUAGE_ITALIAN rather than an invalid value, so callers cannot tell a failed parse
        /// from a real Italian choice.
        /// </summary>
        public static e_LANGUAGE StringToLanguage(this string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                if (text == LanguageManager.Instance[4123])
                {
                    return e_LANGUAGE.LANGUAGE_ENGLISH;
                }
                if (text == LanguageManager.Instance[4088])
                {
                    return e_LANGUAGE.LANGUAGE_FRENCH;
                }
                if (text == LanguageManager.Instance[4171])
                {
                    return e_LANGUAGE.LANGUAGE_SPANISH;
                }
                if (text == LanguageManager.Instance[4234])
                {
                    return e_LANGUAGE.LANGUAGE_GERMAN;
                }
                if (text == LanguageManager.Instance[6016])
                {
                    return e_LANGUAGE.LANGUAGE_RUSSIAN;
                }
                if (text == LanguageManager.Instance[6017])
                {
                    return e_LANGUAGE.LANGUAGE_PORTUGUESE;
                }
            }

            return e_LANGUAGE.LANGUAGE_ITALIAN;
        }

        /// <summary>
        /// Returns Eu when the DATE_USA bit is set and US when it is clear. RtcStatusSetDateFormat
        /// clears that bit for US and sets it for any other format, so the two methods read and
        /// write the bit the same way.
        /// </summary>
        public static e_DateFormat RtcStatusToDateFormat(this f_RTC_STATUS status)
        {
            if ((status & f_RTC_STATUS.DATE_USA) != f_RTC_STATUS.INVALID)
            {
                return e_DateFormat.Eu;
            }
            return e_DateFormat.US;
        }

        /// <summary>
        /// The ref receiver means the caller's configuration struct is changed in place. The
        /// language requires the receiver to be a writable variable, not a readonly field or a
        /// returned value.
        /// </summary>
        public static void RtcStatusSetDateFormat(this ref MEMORY_INSTRUMENT_CONFIG status, e_DateFormat dateFmt)
        {
            if (dateFmt == e_DateFormat.US)
            {
                // The ref local points straight into status.rtcConfig.status, so the compound
                // assignment below writes to the caller's struct rather than to a copy.
                ref f_RTC_STATUS temp = ref status.rtcConfig.status;

                // Keeps only the H12, DAY, CFG_DONE and FREE bits. Every other bit, DATE_USA among
                // them, is cleared, so any flag added to f_RTC_STATUS must be added to this mask
                // or it will be lost when switching to US.
                temp &= f_RTC_STATUS.H12
                    | f_RTC_STATUS.DAY
                    | f_RTC_STATUS.CFG_DONE
                    | f_RTC_STATUS.FREE;
            }
            else
            {
                ref f_RTC_STATUS temp = ref status.rtcConfig.status;

                // Only sets DATE_USA and leaves every other bit as it was.
                temp |= f_RTC_STATUS.DATE_USA;
            }
        }

        /// <summary>
        /// F12 when the H12 bit is set, F24 otherwise; RtcStatusSetTimeFormat writes the bit the
        /// same way.
        /// </summary>
        public static e_TimeFormat RtcStatusToTimeFormat(this f_RTC_STATUS status)
        {
            if ((status & f_RTC_STATUS.H12) != f_RTC_STATUS.INVALID)
            {
                return e_TimeFormat.F12;
            }
            return e_TimeFormat.F24;
        }

        /// <summary>
        /// Changes the caller's configuration in place through the ref receiver, like
        /// RtcStatusSetDateFormat.
        /// </summary>
        public static void RtcStatusSetTimeFormat(this ref MEMORY_INSTRUMENT_CONFIG status, e_TimeFormat timeFmt)
        {
            if (timeFmt == e_TimeFormat.F24)
            {
                ref f_RTC_STATUS temp = ref status.rtcConfig.status;

                // Keeps only the DATE_USA, DAY, CFG_DONE and FREE bits. H12 is cleared along with
                // any bit not in this list, so new f_RTC_STATUS flags must be added here too.
                temp &= f_RTC_STATUS.DATE_USA
                    | f_RTC_STATUS.DAY
                    | f_RTC_STATUS.CFG_DONE
                    | f_RTC_STATUS.FREE;
            }
            else
            {
                ref f_RTC_STATUS temp = ref status.rtcConfig.status;

                // Any format other than F24 sets H12 and leaves every other bit untouched.
                temp |= f_RTC_STATUS.H12;
            }
        }

        /// <summary>
        /// Fahrenheit when TEMPERATURE_UNIT_F is set in the instrument settings, Celsius otherwise.
        /// </summary>
        public static e_TemperatureUnit StatusToTemperatureUnit(this e_INSTRUMENT_SETTINGS status)
        {
            if ((status & e_INSTRUMENT_SETTINGS.TEMPERATURE_UNIT_F) != e_INSTRUMENT_SETTINGS.INVALID)
            {
                return e_TemperatureUnit.Fahrenheit;
            }
            return e_TemperatureUnit.Celsius;
        }

        /// <summary>
        /// Writes the temperature-unit bit of the caller's configuration in place: Celsius clears
        /// it, and any other unit sets it.
        /// </summary>
        public static void StatusSetTemperatureUnit(this ref MEMORY_INSTRUMENT_CONFIG status, e_TemperatureUnit unit)
        {
            if (unit == e_TemperatureUnit.Celsius)
            {
                // The ref local targets the caller's status field, so the masking below changes
                // the original configuration.
                ref e_INSTRUMENT_SETTINGS flags = ref status.status;

                // AND con tutto tranne MEMORY_INSTRUMENT_FLAGS.TEMPERATURE_UNIT_F
                flags &= e_INSTRUMENT_SETTINGS.LCD_FLIP |
                    e_INSTRUMENT_SETTINGS.ANALYSIS_REVERSE_OBSOLETE |
                    e_INSTRUMENT_SETTINGS.ALARM_TOGGLE |
                    e_INSTRUMENT_SETTINGS.DATALOGGER_ENABLE |
                    e_INSTRUMENT_SETTINGS.SHOW_EOL |
                    e_INSTRUMENT_SETTINGS.FREE;
            }
            else
            {
                ref e_INSTRUMENT_SETTINGS flags = ref status.status;

                // Sets only TEMPERATURE_UNIT_F; no other bit changes.
                flags |= e_INSTRUMENT_SETTINGS.TEMPERATURE_UNIT_F;

            }
        }

        /// <summary>
        /// True when the DATALOGGER_ENABLE bit is set; StatusSetDatalogger writes the same bit.
        /// </summary>
        public static bool StatusToDatalogger(this e_INSTRUMENT_SETTINGS status)
        {
            return (status & e_INSTRUMENT_SETTINGS.DATALOGGER_ENABLE) != e_INSTRUMENT_SETTINGS.INVALID;
        }

        /// <summary>
        /// Sets or clears DATALOGGER_ENABLE in the caller's configuration in place.
        /// </summary>
        public static void StatusSetDatalogger(this ref MEMORY_INSTRUMENT_CONFIG status, bool dlMeasures)
        {
            if (dlMeasures)
            {
                ref e_INSTRUMENT_SETTINGS flags = ref status.status;

                // Setting uses OR, so no other bit changes.
                flags |= e_INSTRUMENT_SETTINGS.DATALOGGER_ENABLE;
            }
            else
            {
                // Clearing keeps only the six listed flags. Any bit not named in the mask is
                // dropped too, so new e_INSTRUMENT_SETTINGS flags must be added to this list and
                // to the one in StatusSetTemperatureUnit.
                ref e_INSTRUMENT_SETTINGS flags = ref status.status;

                // AND con tutto tranne MEMORY_INSTRUMENT_FLAGS.DATALOGGER_ENABLE
                flags &= e_INSTRUMENT_SETTINGS.LCD_FLIP |
                    e_INSTRUMENT_SETTINGS.ANALYSIS_REVERSE_OBSOLETE |
                    e_INSTRUMENT_SETTINGS.ALARM_TOGGLE |
                    e_INSTRUMENT_SETTINGS.TEMPERATURE_UNIT_F |
                    e_INSTRUMENT_SETTINGS.SHOW_EOL |
                    e_INSTRUMENT_SETTINGS.FREE;
            }
        }

        /// <summary>
        /// True when any bit of flagToGet is set. For a mask of several flags this means "at least
        /// one", not "all".
        /// </summary>
        public static bool StatusGet(this e_INSTRUMENT_SETTINGS status, e_INSTRUMENT_SETTINGS flagToGet)
        {
            return (status & flagToGet) != e_INSTRUMENT_SETTINGS.INVALID;
        }

        /// <summary>
        /// Generic setter that changes only the bits of flagToset in the caller's configuration,
        /// unlike the hand-written masks above, which also clear any bit they do not list.
        /// </summary>
        public static void StatusSet(this ref MEMORY_INSTRUMENT_CONFIG cfg, e_INSTRUMENT_SETTINGS flagToset, bool value)
        {
            if (value)
            {
                ref e_INSTRUMENT_SETTINGS flags = ref cfg.status;
                flags |= flagToset;
            }
            else
            {
                ref e_INSTRUMENT_SETTINGS flags = ref cfg.status;
                // The complement clears exactly the bits in flagToset and keeps every other bit,
                // including flags added to the enum later.
                flags &= ~flagToset;
            }
        }
    }
}
