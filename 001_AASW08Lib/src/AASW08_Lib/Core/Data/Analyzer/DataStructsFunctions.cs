/*
 * Maps analyzer measurement types to gas families, translated labels and lists of selectable
 * units, and converts m64 measurements between units using the static tables in Conversions.
 * UnitConvGas takes a measurement and a Configuration5, picks the family converter from meas.Type
 * and the unit from the configuration, and that converter rewrites the value and resolution of the
 * same m64 object it returns. UnitGasActive and UnitGasEnergy use the same type grouping to report
 * which unit a measurement is shown in and whether that unit takes the fuel-dependent branch of
 * the conversion. The class keeps no state of its own; it reads LanguageManager.Instance and the
 * static arrays in DataStructs and Conversions. It also holds small helpers for time and altitude
 * units, DataTable building, byte-array comparison, debug dumps and serial-number text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.K2.Data.Analyzer;
using MITEVEX.Lang.Core;
using CORRECTION_TYPE = AASW08_Lib.Core.Data.Analyzer.DataStructs.CORRECTION_TYPE;
using DATE = AASW08_Lib.Core.Data.Analyzer.DataStructs.DATE;

namespace AASW08_Lib.Core.Data.Analyzer
{
  /// <summary>
  /// Declared static and top-level so that ToDataTable, ToDump, ToDumpLinear,
  /// ToThousandthsOfPercentage and the serial helpers can be called as extension methods.
  /// </summary>
  public static class DataStructsFunctions
  {
    // --------------------------- String related funcitons ------------------

    public static MEAS_TYPE_ENUM GetMeasTypeNormalizedType(MEAS_TYPE_ENUM measType)
    {
      // Collapses each variant of a gas (dilution, low, high and auto ranges) onto one type per
      // family, so callers can compare families rather than exact sensor types. Types not listed,
      // including TYPE_CO_EXT, TYPE_VELOCITY_GAS and the temperature and pressure types, fall to
      // TYPE_DUMMY.
      switch (measType)
      {
        case MEAS_TYPE_ENUM.TYPE_O2:
          return MEAS_TYPE_ENUM.TYPE_O2;

        // Every CO range and dilution variant is reported as plain TYPE_CO; TYPE_COIR stays
        // separate further down.
        case MEAS_TYPE_ENUM.TYPE_CO:
        case MEAS_TYPE_ENUM.TYPE_CO_DIL:
        case MEAS_TYPE_ENUM.TYPE_CO_LOW:
        case MEAS_TYPE_ENUM.TYPE_CO_LOW_DIL:
        case MEAS_TYPE_ENUM.TYPE_CO_20000:
        case MEAS_TYPE_ENUM.TYPE_CO_20000_DIL:
        case MEAS_TYPE_ENUM.TYPE_CO_100000:
        case MEAS_TYPE_ENUM.TYPE_CO_AUTO:
          return MEAS_TYPE_ENUM.TYPE_CO;

        // NO, NO2 and both NOx variants all collapse to TYPE_NO, so after normalization NO and NO2
        // sensors count as the same family.
        case MEAS_TYPE_ENUM.TYPE_NO:
        case MEAS_TYPE_ENUM.TYPE_NO_LOW:
        case MEAS_TYPE_ENUM.TYPE_NO2:
        case MEAS_TYPE_ENUM.TYPE_NO2_LOW:
        case MEAS_TYPE_ENUM.TYPE_NOx_CALC:
        case MEAS_TYPE_ENUM.TYPE_NOx_CALC_LOW:
        case MEAS_TYPE_ENUM.TYPE_NOx_TRUE:
        case MEAS_TYPE_ENUM.TYPE_NOx_TRUE_LOW:
          return MEAS_TYPE_ENUM.TYPE_NO;

        case MEAS_TYPE_ENUM.TYPE_SO2:
        case MEAS_TYPE_ENUM.TYPE_SO2_LOW:
        case MEAS_TYPE_ENUM.TYPE_SO2_200_LOW:
          return MEAS_TYPE_ENUM.TYPE_SO2;

        case MEAS_TYPE_ENUM.TYPE_CxHy:
        case MEAS_TYPE_ENUM.TYPE_CH4IR_PEL:
          return MEAS_TYPE_ENUM.TYPE_CxHy;

        case MEAS_TYPE_ENUM.TYPE_H2S_LOW:
        case MEAS_TYPE_ENUM.TYPE_H2S:
          return MEAS_TYPE_ENUM.TYPE_H2S;
        // The three CO2IR variants share TYPE_CO2IR_20 as their family value, the same grouping
        // SensorGasMultiple uses when it treats any two of them as a match.
        case MEAS_TYPE_ENUM.TYPE_CO2IR_20:
        case MEAS_TYPE_ENUM.TYPE_CO2IR_LUM:
        case MEAS_TYPE_ENUM.TYPE_CO2IR_50:
          return MEAS_TYPE_ENUM.TYPE_CO2IR_20;
        case MEAS_TYPE_ENUM.TYPE_SNIFFER:
          return MEAS_TYPE_ENUM.TYPE_SNIFFER;

        case MEAS_TYPE_ENUM.TYPE_COIR:
          return MEAS_TYPE_ENUM.TYPE_COIR;

        case MEAS_TYPE_ENUM.TYPE_HCIR:
          return MEAS_TYPE_ENUM.TYPE_HCIR;

        case MEAS_TYPE_ENUM.TYPE_NH3:
        case MEAS_TYPE_ENUM.TYPE_NH3_LOW:
          return MEAS_TYPE_ENUM.TYPE_NH3;
        case MEAS_TYPE_ENUM.TYPE_H2:
        case MEAS_TYPE_ENUM.TYPE_H2_LOW:
        case MEAS_TYPE_ENUM.TYPE_H2_HIGH:
          return MEAS_TYPE_ENUM.TYPE_H2;

        // TYPE_DUMMY marks a type with no gas family; callers that compare normalized types should
        // not read two DUMMY results as the same gas.
        default:
          return MEAS_TYPE_ENUM.TYPE_DUMMY;
      }
    }

    /// <summary>
    /// Builds the translation key from the status's byte value plus 180. For example, a status
    /// whose byte value is 2 gives the key "L_AACSE_STATUS_182".
    /// </summary>
    public static string GetSensorStatusString(SENS_STATUS_ENUM status)
    {
      string label = "";
      // The range test relies on the enum values between STATUS_DOWN and STATUS_TO_BE_REPLACED
      // being contiguous; a status outside that span gets the not-available text and no
      // translation lookup.
      if ((status >= SENS_STATUS_ENUM.STATUS_DOWN) && (status <= SENS_STATUS_ENUM.STATUS_TO_BE_REPLACED))
        label = LanguageManager.Instance.GetTranslation("L_AACSE_STATUS_" + (180 + (byte) status));
      else
        label = LangConsts.NA_VALUE;
      return label;
    }

    /**
    // Gets the sens name string
    // \param [in] name is the sensor name
    // \return the translated string corresponding to the sensor.
    **/

    public static string GetSensorName(SENS_NAME_ENUM name)
    {
      // Returns the language key itself, for example "L_AACSE_11", not its translation. The caller
      // must pass the result through LanguageManager to get display text. Unknown names return
      // LangConsts.NA_VALUE.
      string sensor = "";
      switch (name)
      {
        case SENS_NAME_ENUM.SENS_AACSE11:
          sensor = "L_AACSE_11";
          break;
        case SENS_NAME_ENUM.SENS_AACSE12:
          sensor = "L_AACSE_12";
          break;
        case SENS_NAME_ENUM.SENS_AACSE10:
          sensor = "L_AACSE_10";
          break;
        case SENS_NAME_ENUM.SENS_AACSE15:
          sensor = "L_AACSE_15";
          break;
        case SENS_NAME_ENUM.SENS_AACSExx:
          sensor = "L_AACSE_XX";
          break;
        case SENS_NAME_ENUM.SENS_AACSE13:
          sensor = "L_AACSE_13";
          break;
        case SENS_NAME_ENUM.SENS_AACSE14:
          sensor = "L_AACSE_14";
          break;
        case SENS_NAME_ENUM.SENS_AACSE18:
          sensor = "L_AACSE_18";
          break;
        case SENS_NAME_ENUM.SENS_AACSE17:
          sensor = "L_AACSE_17";
          break;
        case SENS_NAME_ENUM.SENS_AACSE23:
          sensor = "L_AACSE_23";
          break;
        case SENS_NAME_ENUM.SENS_AACSE20:
          sensor = "L_AACSE_20";
          break;
        case SENS_NAME_ENUM.SENS_AACSE34:
          sensor = "L_AACSE_34";
          break;
        case SENS_NAME_ENUM.SENS_AACSE21:
          sensor = "L_AACSE_21";
          break;
        case SENS_NAME_ENUM.SENS_AACSE30:
          sensor = "L_AACSE_30";
          break;
        case SENS_NAME_ENUM.SENS_AACSE19:
          sensor = "L_AACSE_19";
          break;
        case SENS_NAME_ENUM.SENS_AACSE35:
          sensor = "L_AACSE_35";
          break;
        case SENS_NAME_ENUM.SENS_AACSE38_1:
          sensor = "L_AACSE_38_1";
          break;
        case SENS_NAME_ENUM.SENS_AACSE38_2:
          sensor = "L_AACSE_38_2";
          break;
        case SENS_NAME_ENUM.SENS_AACSE38_3:
          sensor = "L_AACSE_38_3";
          break;
        case SENS_NAME_ENUM.SENS_AACSE24:
          sensor = "L_AACSE_24";
          break;
        case SENS_NAME_ENUM.SENS_AACSE25:
          sensor = "L_AACSE_25";
          break;
        case SENS_NAME_ENUM.SENS_AACSE26:
          sensor = "L_AACSE_26";
          break;
        case SENS_NAME_ENUM.SENS_AACSE28:
          sensor = "L_AACSE_28";
          break;
        case SENS_NAME_ENUM.SENS_AACSE39:
          sensor = "L_AACSE_39";
          break;
        case SENS_NAME_ENUM.SENS_AACSE40:
          sensor = "L_AACSE_40";
          break;
        case SENS_NAME_ENUM.SENS_AACSE41:
          sensor = "L_AACSE_41";
          break;
        case SENS_NAME_ENUM.SENS_AACSE42:
          sensor = "L_AACSE_42";
          break;
        case SENS_NAME_ENUM.SENS_AACSE43:
          sensor = "L_AACSE_43";
          break;
        case SENS_NAME_ENUM.SENS_AACSE44:
          sensor = "L_AACSE_44";
          break;
        case SENS_NAME_ENUM.SENS_AACSE45:
          sensor = "L_AACSE_45";
          break;
        case SENS_NAME_ENUM.SENS_AACSE47:
          sensor = "L_AACSE_47";
          break;
        case SENS_NAME_ENUM.SENS_AACSE48:
          sensor = "L_AACSE_48";
          break;
        case SENS_NAME_ENUM.SENS_AACSE56:
          sensor = "L_AACSE_56";
          break;
        case SENS_NAME_ENUM.SENS_AACSE57:
          sensor = "L_AACSE_57";
          break;
        case SENS_NAME_ENUM.SENS_AACSE68:
          sensor = "L_AACSE_68";
          break;
        case SENS_NAME_ENUM.SENS_AACSE71:
          sensor = "L_AACSE_71";
          break;
        case SENS_NAME_ENUM.SENS_AACSE72:
          sensor = "L_AACSE_72";
          break;
        case SENS_NAME_ENUM.SENS_AACSE73:
          sensor = "L_AACSE_73";
          break;
        case SENS_NAME_ENUM.SENS_AACSE74:
          sensor = "L_AACSE_74";
          break;
        case SENS_NAME_ENUM.SENS_AACSE75:
          sensor = "L_AACSE_75";
          break;
        case SENS_NAME_ENUM.SENS_AACSE76_1:
          sensor = "L_AACSE_76_1";
          break;
        case SENS_NAME_ENUM.SENS_AACSE76_2:
          sensor = "L_AACSE_76_2";
          break;
        case SENS_NAME_ENUM.SENS_AACSE76_3:
          sensor = "L_AACSE_76_3";
          break;
        case SENS_NAME_ENUM.SENS_AACSE77:
          sensor = "L_AACSE_77";
          break;
        case SENS_NAME_ENUM.SENS_AACSE78:
          sensor = "L_AACSE_78";
          break;
        case SENS_NAME_ENUM.SENS_AACSE79:
          sensor = "L_AACSE_79";
          break;
        case SENS_NAME_ENUM.SENS_AACSE80_1:
          sensor = "L_AACSE_80_1";
          break;
        case SENS_NAME_ENUM.SENS_AACSE80_2:
          sensor = "L_AACSE_80_2";
          break;
        case SENS_NAME_ENUM.SENS_AACSE80_3:
          sensor = "L_AACSE_80_3";
          break;

        // Any sensor added to SENS_NAME_ENUM needs its own case here, or it is shown as not
        // available.
        default:
          sensor = LangConsts.NA_VALUE;
          break;
      }

      return sensor;
    }

    // -------------------- Check and utility functions on structures----------

    /**
    // This function converts a generic IList type into a DataTable type (as we need for most reports)
    // The type is converted and returned
    **/
    public static DataTable ToDataTable<T>(this IList<T> data)
    {
      // Columns come from TypeDescriptor, which lists public properties of T; public fields are
      // not turned into columns. Column order follows the order of the
      // PropertyDescriptorCollection.
      PropertyDescriptorCollection props =
        TypeDescriptor.GetProperties(typeof (T));
      DataTable table = new DataTable();
      for (int i = 0; i < props.Count; i++)
      {
        PropertyDescriptor prop = props[i];
        // DataColumn does not accept Nullable<T> as a column type, so a T with a nullable property
        // makes this Add throw NotSupportedException.
        table.Columns.Add(prop.Name, prop.PropertyType);
      }
      // One buffer is refilled for each item; this works because Rows.Add copies the array's
      // values into the new row. An empty list yields a table with columns and no rows.
      object[] values = new object[props.Count];
      foreach (T item in data)
      {
        for (int i = 0; i < values.Length; i++)
        {
          values[i] = props[i].GetValue(item);
        }
        // Each item becomes one row, in the list's order.
        table.Rows.Add(values);
      }
      return table;
    }

    // return the string for a given altitude unit
    public static string AltitudeUnitS(byte altitude_unit)
    {
      // Indexes DataStructs.MU_ALTITUDE by the stored unit code. An index past the end of the
      // array gives an empty string rather than an exception.
      string result = "";

      if (altitude_unit >= 0 && altitude_unit < DataStructs.MU_ALTITUDE.Length)
      {
        result = DataStructs.MU_ALTITUDE[altitude_unit];
      }

      return result;
    }

    // Check if two sensors using the same sensor
    public static bool SensorGasMultiple(byte gasIndex0based, List<SensorLib> sensors, Configuration5 cfg5)
    {
      // Returns true when another gas slot j, from 0 up to sensors.Count - 1, has the same gas
      // type as gasIndex0based, or a type paired with it below. Null sensors or cfg5 give false.
      bool result = false;

      // Any exception thrown by GetTypeGas, for example for an index the configuration does not
      // hold, is swallowed and the method reports false.
      try
      {
        if (sensors != null && cfg5 != null)
        {
          for (int i = 0; i < sensors.Count; i++)
          {
            for (byte j = 0; j < sensors.Count; j++)
            {
              // The slot is not compared with itself, so a single configured gas never counts as a
              // duplicate.
              if (gasIndex0based != j)
              {
                // Besides exact equality, these pairs match in both directions: any two of the
                // three CO2IR types, CO with CO_DIL, CO_LOW with CO_LOW_DIL, and CO_20000 with
                // CO_20000_DIL. Other variants of one family, such as CO with CO_LOW, do not
                // match.
                if (cfg5.GetTypeGas(gasIndex0based) == cfg5.GetTypeGas(j))
                {
                  return true;
                }
                else if (cfg5.GetTypeGas(gasIndex0based) == MEAS_TYPE_ENUM.TYPE_CO2IR_20 && cfg5.GetTypeGas(j) == MEAS_TYPE_ENUM.TYPE_CO2IR_LUM)
                {
                  return true;
                }
                else if (cfg5.GetTypeGas(gasIndex0based) == MEAS_TYPE_ENUM.TYPE_CO2IR_LUM && cfg5.GetTypeGas(j) == MEAS_TYPE_ENUM.TYPE_CO2IR_20)
                {
                  return true;
                }
                else if (cfg5.GetTypeGas(gasIndex0based) == MEAS_TYPE_ENUM.TYPE_CO2IR_50 && cfg5.GetTypeGas(j) == MEAS_TYPE_ENUM.TYPE_CO2IR_LUM)
                {
                  return true;
                }
                else if (cfg5.GetTypeGas(gasIndex0based) == MEAS_TYPE_ENUM.TYPE_CO2IR_LUM && cfg5.GetTypeGas(j) == MEAS_TYPE_ENUM.TYPE_CO2IR_50)
                {
                  return true;
                }
                else if (cfg5.GetTypeGas(gasIndex0based) == MEAS_TYPE_ENUM.TYPE_CO2IR_20 && cfg5.GetTypeGas(j) == MEAS_TYPE_ENUM.TYPE_CO2IR_50)
                {
                  return true;
                }
                else if (cfg5.GetTypeGas(gasIndex0based) == MEAS_TYPE_ENUM.TYPE_CO2IR_50 && cfg5.GetTypeGas(j) == MEAS_TYPE_ENUM.TYPE_CO2IR_20)
                {
                  return true;
                }
                else if (cfg5.GetTypeGas(gasIndex0based) == MEAS_TYPE_ENUM.TYPE_CO && cfg5.GetTypeGas(j) == MEAS_TYPE_ENUM.TYPE_CO_DIL)
                {
                  return true;
                }
                else if (cfg5.GetTypeGas(gasIndex0based) == MEAS_TYPE_ENUM.TYPE_CO_DIL && cfg5.GetTypeGas(j) == MEAS_TYPE_ENUM.TYPE_CO)
                {
                  return true;
                }
                else if (cfg5.GetTypeGas(gasIndex0based) == MEAS_TYPE_ENUM.TYPE_CO_LOW && cfg5.GetTypeGas(j) == MEAS_TYPE_ENUM.TYPE_CO_LOW_DIL)
                {
                  return true;
                }
                else if (cfg5.GetTypeGas(gasIndex0based) == MEAS_TYPE_ENUM.TYPE_CO_LOW_DIL && cfg5.GetTypeGas(j) == MEAS_TYPE_ENUM.TYPE_CO_LOW)
                {
                  return true;
                }
                else if (cfg5.GetTypeGas(gasIndex0based) == MEAS_TYPE_ENUM.TYPE_CO_20000 && cfg5.GetTypeGas(j) == MEAS_TYPE_ENUM.TYPE_CO_20000_DIL)
                {
                  return true;
                }
                else if (cfg5.GetTypeGas(gasIndex0based) == MEAS_TYPE_ENUM.TYPE_CO_20000_DIL && cfg5.GetTypeGas(j) == MEAS_TYPE_ENUM.TYPE_CO_20000)
                {
                  return true;
                }
              }
            }
          }
        }
      }
      catch
      {
      }

      return result;
    }

    // -------------------- Conversions ---------------------------

    // Find the number of decimals
    public static byte GetDecimal(decimal value)
    {
      // Counts the digits after the decimal point by recursion, one digit per call, with the count
      // capped at 5.
      byte decimals = 0;

      if (value % 1 != 0)
      {
        // Worked example: for 1.25, 1.25 % 1 is 0.25, so it recurses on 12.5. 12.5 % 1 is 0.5, so
        // it recurses on 125, which returns 0. Adding 1 at each level gives 1 and then 2.
        decimals += (byte) (GetDecimal(value*10) + 1);
      }

      // The cap is applied at every level of the recursion, so a value such as 0.1234567 returns 5
      // rather than 7.
      if (decimals > 5)
      {
        decimals = 5;
      }

      return decimals;
    }

    /**
    // It gets the MU list of combo, depending on gas to be measured and MEAS_TYPE_ENUM type
    // eg. for MEAS_TYPE_enum=MEAS_O2 it gets list of MU corrisponding to MEAS_O2
    // \param [in]  type is the gas type
    // \return List of MU
    **/

    public static string[] GetMULists(byte type)
    {
      // Takes the raw type byte and returns the unit-name array for that gas family. The static
      // array is returned itself, not a copy, so a caller that changes an element changes it for
      // all callers.
      switch ((MEAS_TYPE_ENUM) type)
      {
        case MEAS_TYPE_ENUM.TYPE_CO:
        case MEAS_TYPE_ENUM.TYPE_CO_DIL:
        case MEAS_TYPE_ENUM.TYPE_CO_LOW:
        case MEAS_TYPE_ENUM.TYPE_CO_LOW_DIL:
        case MEAS_TYPE_ENUM.TYPE_CO_20000:
        case MEAS_TYPE_ENUM.TYPE_CO_20000_DIL:
        case MEAS_TYPE_ENUM.TYPE_CO_100000:
        case MEAS_TYPE_ENUM.TYPE_CO_AUTO:
          // All CO set
          return DataStructs.MU_CO_CONCENTRATION;

        case MEAS_TYPE_ENUM.TYPE_NO:
        case MEAS_TYPE_ENUM.TYPE_NO_LOW:
        case MEAS_TYPE_ENUM.TYPE_NO2:
        case MEAS_TYPE_ENUM.TYPE_NO2_LOW:
        case MEAS_TYPE_ENUM.TYPE_NOx_CALC:
        case MEAS_TYPE_ENUM.TYPE_NOx_CALC_LOW:
        case MEAS_TYPE_ENUM.TYPE_NOx_TRUE:
        case MEAS_TYPE_ENUM.TYPE_NOx_TRUE_LOW:
          // All NO set
          return DataStructs.MU_NO_CONCENTRATION;

        case MEAS_TYPE_ENUM.TYPE_SO2:
        case MEAS_TYPE_ENUM.TYPE_SO2_LOW:
        case MEAS_TYPE_ENUM.TYPE_SO2_200_LOW:
          // All SO2 set
          return DataStructs.MU_SO_CONCENTRATION;

        case MEAS_TYPE_ENUM.TYPE_CxHy:
        case MEAS_TYPE_ENUM.TYPE_CH4IR_PEL:
          // All CxHy set
          return DataStructs.MU_CxHy_CONCENTRATION;

        case MEAS_TYPE_ENUM.TYPE_H2S_LOW:
        case MEAS_TYPE_ENUM.TYPE_H2S:
          // All H2S set
          return DataStructs.MU_H2S_CONCENTRATION;

        case MEAS_TYPE_ENUM.TYPE_CO2IR_20:
        case MEAS_TYPE_ENUM.TYPE_CO2IR_LUM:
        case MEAS_TYPE_ENUM.TYPE_CO2IR_50:
          // All CO2IR set
          return DataStructs.MU_CO2IR_CONCENTRATION;

        case MEAS_TYPE_ENUM.TYPE_COIR:
          // All COIR set
          return DataStructs.MU_COIR_CONCENTRATION;

        case MEAS_TYPE_ENUM.TYPE_HCIR:
          // All HCIR set
          return DataStructs.MU_HCIR_CONCENTRATION;
        // TYPE_VELOCITY_GAS has a unit list here even though GetMeasTypeNormalizedType maps it to
        // TYPE_DUMMY.
        case MEAS_TYPE_ENUM.TYPE_VELOCITY_GAS:
          // All Velocity Gas/Pitot exept for st 406
          return DataStructs.MU_VELOCITY;
        case MEAS_TYPE_ENUM.TYPE_NH3:
        case MEAS_TYPE_ENUM.TYPE_NH3_LOW:
          return DataStructs.MU_NH3_CONCENTRATION;
        case MEAS_TYPE_ENUM.TYPE_H2:
        case MEAS_TYPE_ENUM.TYPE_H2_LOW:
        case MEAS_TYPE_ENUM.TYPE_H2_HIGH:
          // All H2 set
          return DataStructs.MU_H2_CONCENTRATION;

        default:
          break;
      }

      // TYPE_O2 and every unlisted type, including TYPE_CO_EXT, get an empty array rather than
      // null, so callers can bind it without a null check.
      return new string[0];
    }

    /// <summary>
    /// Returns the translated gas label, optionally followed by the range suffix from AddInfoRange.
    /// gasIndex1Based is read only for TYPE_CO_H2.
    /// </summary>
    public static string MeasTypeToString(MEAS_TYPE_ENUM type, bool addInfoRange, byte gasIndex1Based)
    {
      string result;
      switch (type)
      {
        case MEAS_TYPE_ENUM.TYPE_O2:
          result = LanguageManager.Instance.GetTranslation("L_O2");
          break;

        case MEAS_TYPE_ENUM.TYPE_CO:
        case MEAS_TYPE_ENUM.TYPE_CO_DIL:
        case MEAS_TYPE_ENUM.TYPE_CO_LOW:
        case MEAS_TYPE_ENUM.TYPE_CO_LOW_DIL:
        case MEAS_TYPE_ENUM.TYPE_CO_20000:
        case MEAS_TYPE_ENUM.TYPE_CO_20000_DIL:
        case MEAS_TYPE_ENUM.TYPE_CO_100000:
        case MEAS_TYPE_ENUM.TYPE_CO_AUTO:
        // TYPE_CO_EXT gets the CO label here although GetMeasTypeNormalizedType does not put it in
        // the CO family.
        case MEAS_TYPE_ENUM.TYPE_CO_EXT:
          result = LanguageManager.Instance.GetTranslation("L_CO");
          break;

        case MEAS_TYPE_ENUM.TYPE_NO:
        case MEAS_TYPE_ENUM.TYPE_NO_LOW:
          result = LanguageManager.Instance.GetTranslation("L_NO");
          break;
        case MEAS_TYPE_ENUM.TYPE_NO2:
        case MEAS_TYPE_ENUM.TYPE_NO2_LOW:
          result = LanguageManager.Instance.GetTranslation("L_NO2");
          break;
        case MEAS_TYPE_ENUM.TYPE_NOx_CALC:
        case MEAS_TYPE_ENUM.TYPE_NOx_CALC_LOW:
        case MEAS_TYPE_ENUM.TYPE_NOx_TRUE:
        case MEAS_TYPE_ENUM.TYPE_NOx_TRUE_LOW:
          result = LanguageManager.Instance.GetTranslation("L_NOx");
          break;

        case MEAS_TYPE_ENUM.TYPE_SO2:
        case MEAS_TYPE_ENUM.TYPE_SO2_LOW:
        case MEAS_TYPE_ENUM.TYPE_SO2_200_LOW:
          result = LanguageManager.Instance.GetTranslation("L_SO2");
          break;

        case MEAS_TYPE_ENUM.TYPE_CxHy:
        case MEAS_TYPE_ENUM.TYPE_CH4IR_PEL:
          result = LanguageManager.Instance.GetTranslation("L_CXHY");
          break;

        case MEAS_TYPE_ENUM.TYPE_H2S_LOW:
        case MEAS_TYPE_ENUM.TYPE_H2S:
          result = LanguageManager.Instance.GetTranslation("L_H2S");
          break;
        case MEAS_TYPE_ENUM.TYPE_CO2IR_20:
        case MEAS_TYPE_ENUM.TYPE_CO2IR_LUM:
        case MEAS_TYPE_ENUM.TYPE_CO2IR_50:
          result = LanguageManager.Instance.GetTranslation("L_CO2IR");
          break;
        case MEAS_TYPE_ENUM.TYPE_COIR:
          result = LanguageManager.Instance.GetTranslation("L_COIR");
          break;
        case MEAS_TYPE_ENUM.TYPE_HCIR:
          result = LanguageManager.Instance.GetTranslation("L_HCIR");
          break;
        case MEAS_TYPE_ENUM.TYPE_SNIFFER:
          result = LanguageManager.Instance.GetTranslation("L_SNIFFER");
          break;
        // NH3, NH3_LOW and the three H2 types are read by numeric index from LanguageManager
        // rather than by key.
        case MEAS_TYPE_ENUM.TYPE_NH3:
          // For reports administrated by DataTable sum unit in measure label
          result = LanguageManager.Instance[614];
          break;
        case MEAS_TYPE_ENUM.TYPE_NH3_LOW:
          // For reports administrated by DataTable sum unit in measure label
          result = LanguageManager.Instance[614];
          break;
        case MEAS_TYPE_ENUM.TYPE_H2:
        case MEAS_TYPE_ENUM.TYPE_H2_LOW:
        case MEAS_TYPE_ENUM.TYPE_H2_HIGH:
          // For reports administrated by DataTable sum unit in measure label
          result = LanguageManager.Instance[615];
          break;

        // For TYPE_CO_H2 the label depends on the slot: slot 2 uses entry 602, and any other slot
        // uses entry 615, the same entry the H2 types use.
        case MEAS_TYPE_ENUM.TYPE_CO_H2:
          // For reports donw lable for selected reserve gas
          if (gasIndex1Based == 2)
            // For reports administrated by DataTable sum unit in measure label
            result = LanguageManager.Instance[602];
          else
            // For reports administrated by DataTable sum unit in measure label
            result = LanguageManager.Instance[615];
          break;

        default:
          {
              result = LangConsts.NA_VALUE;
              break;
          }
      }

      // The suffix is appended after the base label. With TYPE_CO_LOW this yields the CO label,
      // then the '\x0003' character, then the "L_LOW" translation.
      if (addInfoRange)
      {
        result += AddInfoRange(type);
      }

      return result;
    }

    /// <summary>
    /// Gives the suffix that marks a reduced, high or extended range. It is the '\x0003' character
    /// followed by a translated word, or an empty string for full-range and unlisted types.
    /// </summary>
    private static string AddInfoRange(MEAS_TYPE_ENUM mk)
    {
      switch (mk)
      {
        case MEAS_TYPE_ENUM.TYPE_O2:
          return "";
        case MEAS_TYPE_ENUM.TYPE_CO:
        case MEAS_TYPE_ENUM.TYPE_CO_DIL:
          return "";
        case MEAS_TYPE_ENUM.TYPE_CO_LOW:
        case MEAS_TYPE_ENUM.TYPE_CO_LOW_DIL:
          // Both low CO variants use "L_LOW", the 20000 pair uses "L_HIGH" and CO_100000 uses
          // "L_ULTRA".
          return '\x0003' + LanguageManager.Instance.GetTranslation("L_LOW");
        case MEAS_TYPE_ENUM.TYPE_CO_20000:
        case MEAS_TYPE_ENUM.TYPE_CO_20000_DIL:
          return '\x0003' + LanguageManager.Instance.GetTranslation("L_HIGH");
        case MEAS_TYPE_ENUM.TYPE_CO_100000:
          return '\x0003' + LanguageManager.Instance.GetTranslation("L_ULTRA");
        case MEAS_TYPE_ENUM.TYPE_CO_AUTO:
          return "";
        case MEAS_TYPE_ENUM.TYPE_NO:
          return "";
        case MEAS_TYPE_ENUM.TYPE_NO_LOW:
          return '\x0003' + LanguageManager.Instance.GetTranslation("L_LOW");
        case MEAS_TYPE_ENUM.TYPE_NO2:
          return "";
        case MEAS_TYPE_ENUM.TYPE_NO2_LOW:
          return '\x0003' + LanguageManager.Instance.GetTranslation("L_LOW");
        case MEAS_TYPE_ENUM.TYPE_NOx_CALC:
        case MEAS_TYPE_ENUM.TYPE_NOx_TRUE:
          return "";
        case MEAS_TYPE_ENUM.TYPE_NOx_CALC_LOW:
        case MEAS_TYPE_ENUM.TYPE_NOx_TRUE_LOW:
          return '\x0003' + LanguageManager.Instance.GetTranslation("L_LOW");
        case MEAS_TYPE_ENUM.TYPE_SO2:
          return "";
        case MEAS_TYPE_ENUM.TYPE_SO2_LOW:
        case MEAS_TYPE_ENUM.TYPE_SO2_200_LOW:
          return '\x0003' + LanguageManager.Instance.GetTranslation("L_LOW");
        case MEAS_TYPE_ENUM.TYPE_CxHy:
        case MEAS_TYPE_ENUM.TYPE_CH4IR_PEL:
          return "";
        case MEAS_TYPE_ENUM.TYPE_H2S:
          return "";
        case MEAS_TYPE_ENUM.TYPE_H2S_LOW:
          return '\x0003' + LanguageManager.Instance.GetTranslation("L_LOW");
        case MEAS_TYPE_ENUM.TYPE_CO2IR_20:
        case MEAS_TYPE_ENUM.TYPE_CO2IR_LUM:
        case MEAS_TYPE_ENUM.TYPE_CO2IR_50:
          return "";
        case MEAS_TYPE_ENUM.TYPE_COIR:
          return "";
        case MEAS_TYPE_ENUM.TYPE_HCIR:
          return "";
        case MEAS_TYPE_ENUM.TYPE_SNIFFER:
          return "";
        case MEAS_TYPE_ENUM.TYPE_CO_H2:
          return '\x0003' + LanguageManager.Instance.GetTranslation("L_LOW");
        case MEAS_TYPE_ENUM.TYPE_H2_LOW:
          return '\x0003' + LanguageManager.Instance.GetTranslation("L_LOW");
        case MEAS_TYPE_ENUM.TYPE_DUMMY:
          return "";
        // Types with no case, such as TYPE_NH3_LOW and TYPE_H2_HIGH, get no suffix, while
        // TYPE_H2_LOW and TYPE_CO_H2 do get "L_LOW".
        default:
          return "";
      }
    }

    /// <summary>
    /// Compares two arrays element by element. If either array is null the result is false, so two
    /// nulls are not equal; two empty arrays are equal.
    /// </summary>
    public static bool ByteArrayCompare(byte[] a1, byte[] a2)
    {
      // Checking the lengths first means the loop below can index a2 with a1's indices without
      // going out of bounds.
      if (a1 != null && a2 != null)
      {
        if (a1.Length != a2.Length)
        {
          return false;
        }
      }
      else
      {
        return false;
      }

      // Returns at the first differing byte.
      for (int i = 0; i < a1.Length; i++)
      {
        if (a1[i] != a2[i])
        {
          return false;
        }
      }

      return true;
    }

    // Convert temperature
    public static m64 UnitConv_T(m64 meas, UNIT_TEMP_ENUM muID)
    {
      // Converts a temperature with value * convA1[muID] + convA0[muID], then picks the display
      // resolution for the probe type. A null or MEAS_NONE measurement is returned unchanged. The
      // object passed in is changed in place and also returned.
      if (meas != null)
      {
        if (meas.Status != MEAS_STATUS_ENUM.MEAS_NONE)
        {
          decimal resol = meas.ToDecimal();
          // muID indexes every Unit_T table, so it must lie within their bounds or an
          // IndexOutOfRangeException is thrown. The A0 term is the offset of the target scale.
          resol = (resol*Conversions.Unit_T.convA1[(int) muID]) + Conversions.Unit_T.convA0[(int) muID];

          // Only the listed probe types get a new resolution; any other type keeps its previous
          // Resol, while its value is still converted.
          switch (meas.Type)
          {
            case MEAS_TYPE_ENUM.TYPE_T_RTD:
              meas.Resol = Conversions.Unit_T.resolTYPE_T_RTD[(int) muID];
              break;
            case MEAS_TYPE_ENUM.TYPE_T_TcK:
              meas.Resol = Conversions.Unit_T.resolTYPE_T_TcK[(int) muID];
              break;
            case MEAS_TYPE_ENUM.TYPE_T_TcT:
              meas.Resol = Conversions.Unit_T.resolTYPE_T_TcT[(int) muID];
              break;
            case MEAS_TYPE_ENUM.TYPE_T_BOILER:
              meas.Resol = Conversions.Unit_T.res_Tboiler[(int) muID];
              break;
          }

          meas.SetDecimal(resol);
        }
      }

      return meas;
    }

    // Convert temperature if it is a temperature differential (ie DeltaT)
    public static m64 UnitConv_dT(m64 meas, UNIT_TEMP_ENUM muID)
    {
      // Handles temperature differences. It scales by convA1 only, because the offset cancels in a
      // difference: (a*A1 + A0) - (b*A1 + A0) = (a - b)*A1. Unlike UnitConv_T, it has no
      // TYPE_T_BOILER resolution case.
      if (meas != null)
      {
        if (meas.Status != MEAS_STATUS_ENUM.MEAS_NONE)
        {
          decimal resol = meas.ToDecimal();
          // Using UnitConv_T here would add the scale offset to a difference and shift it by
          // convA0.
          resol *= Conversions.Unit_T.convA1[(int) muID];
          switch (meas.Type)
          {
            case MEAS_TYPE_ENUM.TYPE_T_RTD:
              meas.Resol = Conversions.Unit_T.resolTYPE_T_RTD[(int) muID];
              break;
            case MEAS_TYPE_ENUM.TYPE_T_TcK:
              meas.Resol = Conversions.Unit_T.resolTYPE_T_TcK[(int) muID];
              break;
            case MEAS_TYPE_ENUM.TYPE_T_TcT:
              meas.Resol = Conversions.Unit_T.resolTYPE_T_TcT[(int) muID];
              break;
          }

          meas.SetDecimal(resol);
        }
      }

      return meas;
    }

    // Conver CO gas ((true and dry) + efficiency)
    public static m64 UnitConv_CO(m64 meas, Fuel fuel, UNIT_GAS_ENUM muID, decimal engineEfficiency)
    {
      // Scales a CO reading by the factor for the target unit. For units flagged in combDep it
      // then applies a fuel-dependent energy factor, and for efficiency-dependent units it divides
      // by engine efficiency. Null meas, MEAS_NONE or null fuel leave the measurement untouched.
      if (meas != null)
      {
        if (meas.Status != MEAS_STATUS_ENUM.MEAS_NONE)
        {
          if (fuel != null)
          {
            decimal resol = meas.ToDecimal();
            // The base factor for muID is applied before any fuel term.
            resol = resol*Conversions.Unit_CO.conv[(int) muID];

            if (Conversions.Unit_CO.combDep[(int) muID])
            {
              // The fuel branch always uses conv[1], whatever muID is, together with 3600,
              // fuel.VgasDry and fuel.LHV. A fuel with LHV of zero makes this decimal division
              // throw DivideByZeroException.
              resol = resol*new decimal(3600)*Conversions.Unit_CO.conv[1]*fuel.VgasDry/fuel.LHV;
            }

            if (Conversions.Unit_CO.EfficiencyDependant(muID))
            {
              // An engineEfficiency of zero makes this division throw DivideByZeroException; the
              // efficiency is used as a fraction exactly as configured.
              resol /= (engineEfficiency);
            }

            // The resolution table is chosen by the exact CO variant. TYPE_CO_AUTO has no case and
            // keeps its previous Resol.
            switch (meas.Type)
            {
              case MEAS_TYPE_ENUM.TYPE_CO:
                meas.Resol = Conversions.Unit_CO.resolTYPE_CO[(int) muID];
                break;
              case MEAS_TYPE_ENUM.TYPE_CO_DIL:
                meas.Resol = Conversions.Unit_CO.resolTYPE_CO_DIL[(int) muID];
                break;
              case MEAS_TYPE_ENUM.TYPE_CO_LOW:
                meas.Resol = Conversions.Unit_CO.resolTYPE_CO_LOW[(int) muID];
                break;
              case MEAS_TYPE_ENUM.TYPE_CO_LOW_DIL:
                meas.Resol = Conversions.Unit_CO.resolTYPE_CO_LOW_DIL[(int) muID];
                break;
              case MEAS_TYPE_ENUM.TYPE_CO_20000:
                meas.Resol = Conversions.Unit_CO.resolTYPE_CO_20000[(int) muID];
                break;
              case MEAS_TYPE_ENUM.TYPE_CO_20000_DIL:
                meas.Resol = Conversions.Unit_CO.resolTYPE_CO_20000_DIL[(int) muID];
                break;
              case MEAS_TYPE_ENUM.TYPE_CO_100000:
                meas.Resol = Conversions.Unit_CO.resolTYPE_CO_100000[(int) muID];
                break;
              case MEAS_TYPE_ENUM.TYPE_COIR:
                meas.Resol = Conversions.Unit_CO.resolTYPE_COIR[(int) muID];
                break;
              case MEAS_TYPE_ENUM.TYPE_CO_EXT:
                meas.Resol = Conversions.Unit_CO.resolTYPE_CO_ext[(int) muID];
                break;
            }

            meas.SetDecimal(resol);
          }
        }
      }

      return meas;
    }

    // Convert NO Gas (true and dry + efficiency)
    private static m64 UnitConv_NO(m64 meas, Fuel fuel, UNIT_GAS_ENUM muID, decimal engineEfficiency)
    {
      // Same pipeline as UnitConv_CO with the Unit_NO tables. It is reached only through
      // UnitConvGas for TYPE_NO and TYPE_NO_LOW.
      if (meas != null)
      {
        if (meas.Status != MEAS_STATUS_ENUM.MEAS_NONE)
        {
          if (fuel != null)
          {
            decimal resol = meas.ToDecimal();
            resol = resol*Conversions.Unit_NO.conv[(int) muID];

            if (Conversions.Unit_NO.combDep[(int) muID])
            {
              resol = resol*new decimal(3600)*Conversions.Unit_NO.conv[1]*fuel.VgasDry/fuel.LHV;
            }

            if (Conversions.Unit_NO.EfficiencyDependant(muID))
            {
              resol /= (engineEfficiency);
            }

            // Only TYPE_NO and TYPE_NO_LOW set a resolution; any other type is still scaled but
            // keeps its Resol.
            if (meas.Type == MEAS_TYPE_ENUM.TYPE_NO)
            {
              meas.Resol = Conversions.Unit_NO.resolTYPE_NO[(int) muID];
            }
            else if (meas.Type == MEAS_TYPE_ENUM.TYPE_NO_LOW)
            {
              meas.Resol = Conversions.Unit_NO.resolTYPE_NO_LOW[(int) muID];
            }

            meas.SetDecimal(resol);
          }
        }
      }

      return meas;
    }

    // Convert NO2 Gas (true and dry + efficiency)
    private static m64 UnitConv_NO2(m64 meas, Fuel fuel, UNIT_GAS_ENUM muID, decimal engineEfficiency)
    {
      // Uses the Unit_NO2 factors for NO2 and for both NOx variants, so calculated and true NOx
      // are converted with the same factor.
      if (meas != null)
      {
        if (meas.Status != MEAS_STATUS_ENUM.MEAS_NONE)
        {
          if (fuel != null)
          {
            decimal resol = meas.ToDecimal();
            resol = resol*Conversions.Unit_NO2.conv[(int) muID];

            if (Conversions.Unit_NO2.combDep[(int) muID])
            {
              resol = resol*new decimal(3600)*Conversions.Unit_NO2.conv[1]*fuel.VgasDry/fuel.LHV;
            }

            if (Conversions.Unit_NO2.EfficiencyDependant(muID))
            {
              resol /= (engineEfficiency);
            }
            // Calculated NOx takes its resolution from the NO tables, while true NOx and NO2 take
            // it from the NO2 tables, even though the value itself was scaled with the NO2
            // factors.
            switch (meas.Type)
            {
              case MEAS_TYPE_ENUM.TYPE_NOx_CALC:
                meas.Resol = Conversions.Unit_NO.resolTYPE_NO[(int) muID];
                break;
              case MEAS_TYPE_ENUM.TYPE_NOx_CALC_LOW:
                meas.Resol = Conversions.Unit_NO.resolTYPE_NO_LOW[(int) muID];
                break;
              case MEAS_TYPE_ENUM.TYPE_NOx_TRUE:
                meas.Resol = Conversions.Unit_NO2.resolTYPE_NO2[(int) muID];
                break;
              case MEAS_TYPE_ENUM.TYPE_NOx_TRUE_LOW:
                meas.Resol = Conversions.Unit_NO2.resolTYPE_NO2_LOW[(int) muID];
                break;
              case MEAS_TYPE_ENUM.TYPE_NO2:
                meas.Resol = Conversions.Unit_NO2.resolTYPE_NO2[(int) muID];
                break;
              case MEAS_TYPE_ENUM.TYPE_NO2_LOW:
                meas.Resol = Conversions.Unit_NO2.resolTYPE_NO2_LOW[(int) muID];
                break;
              default:
                break;
            }

            meas.SetDecimal(resol);
          }
        }
      }

      return meas;
    }

    // Convert SO2 Gas (true and dry + efficiency)
    private static m64 UnitConv_SO2(m64 meas, Fuel fuel, UNIT_GAS_ENUM muID, decimal engineEfficiency)
    {
      // Same pipeline with the Unit_SO2 tables for the three SO2 variants.
      if (meas != null)
      {
        if (meas.Status != MEAS_STATUS_ENUM.MEAS_NONE)
        {
          if (fuel != null)
          {
            decimal resol = meas.ToDecimal();
            resol = resol*Conversions.Unit_SO2.conv[(int) muID];

            if (Conversions.Unit_SO2.combDep[(int) muID])
            {
              resol = resol*new decimal(3600)*Conversions.Unit_SO2.conv[1]*fuel.VgasDry/fuel.LHV;
            }

            if (Conversions.Unit_SO2.EfficiencyDependant(muID))
            {
              resol /= (engineEfficiency);
            }

            // TYPE_SO2_200_LOW shares the SO2_LOW resolution table.
            if (meas.Type == MEAS_TYPE_ENUM.TYPE_SO2)
            {
              meas.Resol = Conversions.Unit_SO2.resolTYPE_SO2[(int) muID];
            }
            else if (meas.Type == MEAS_TYPE_ENUM.TYPE_SO2_LOW)
            {
              meas.Resol = Conversions.Unit_SO2.resolTYPE_SO2_LOW[(int) muID];
            }
            else if (meas.Type == MEAS_TYPE_ENUM.TYPE_SO2_200_LOW)
            {
              meas.Resol = Conversions.Unit_SO2.resolTYPE_SO2_LOW[(int) muID];
            }

            meas.SetDecimal(resol);
          }
        }
      }

      return meas;
    }

    // Convert CxHy Gas (true and dry + efficiency)
    private static m64 UnitConv_CxHy(m64 meas, Fuel fuel, UNIT_GAS_ENUM muID, decimal engineEfficiency)
    {
      // Applies only the plain unit factor. CxHy has no fuel-energy step and no efficiency step,
      // so fuel is checked for null but otherwise unused.
      if (meas != null)
      {
        if (meas.Status != MEAS_STATUS_ENUM.MEAS_NONE)
        {
          if (fuel != null)
          {
            decimal resol = meas.ToDecimal();
            // With no combDep check, choosing an energy-based unit for CxHy still applies only
            // conv[muID]. UnitGasEnergy, however, reads Unit_CxHy.combDep for this family.
            resol = resol*Conversions.Unit_CxHy.conv[(int) muID];

            meas.Resol = Conversions.Unit_CxHy.resolTYPE_CxHy[(int) muID];

            meas.SetDecimal(resol);
          }
        }
      }

      return meas;
    }

    // Convert H2S Gas (true and dry + efficiency)
    private static m64 UnitConv_H2S(m64 meas, Fuel fuel, UNIT_GAS_ENUM muID, decimal engineEfficiency)
    {
      // Same pipeline with the Unit_H2S tables; the low and standard ranges use separate
      // resolution tables.
      if (meas != null)
      {
        if (meas.Status != MEAS_STATUS_ENUM.MEAS_NONE)
        {
          if (fuel != null)
          {
            decimal resol = meas.ToDecimal();
            resol = resol*Conversions.Unit_H2S.conv[(int) muID];

            if (Conversions.Unit_H2S.combDep[(int) muID])
            {
              resol = resol*new decimal(3600)*Conversions.Unit_H2S.conv[1]*fuel.VgasDry/fuel.LHV;
            }

            if (Conversions.Unit_H2S.EfficiencyDependant(muID))
            {
              resol /= (engineEfficiency);
            }

            if (meas.Type == MEAS_TYPE_ENUM.TYPE_H2S_LOW)
            {
              meas.Resol = Conversions.Unit_H2S.resolTYPE_H2S_LOW[(int) muID];
            }
            else if (meas.Type == MEAS_TYPE_ENUM.TYPE_H2S)
            {
              meas.Resol = Conversions.Unit_H2S.resolTYPE_H2S[(int) muID];
            }

            meas.SetDecimal(resol);
          }
        }
      }

      return meas;
    }

    // Convert NH3 Gas (true and dry + efficiency)
    private static m64 UnitConv_NH3(m64 meas, Fuel fuel, UNIT_GAS_ENUM muID, decimal engineEfficiency)
    {
      // Same pipeline with the Unit_NH3 tables; the low and standard ranges use separate
      // resolution tables.
      if (meas != null)
      {
        if (meas.Status != MEAS_STATUS_ENUM.MEAS_NONE)
        {
          if (fuel != null)
          {
            decimal resol = meas.ToDecimal();
            resol = resol*Conversions.Unit_NH3.conv[(int) muID];

            if (Conversions.Unit_NH3.combDep[(int) muID])
            {
              resol = resol*new decimal(3600)*Conversions.Unit_NH3.conv[1]*fuel.VgasDry/fuel.LHV;
            }

            if (Conversions.Unit_NH3.EfficiencyDependant(muID))
            {
              resol /= (engineEfficiency);
            }

            if (meas.Type == MEAS_TYPE_ENUM.TYPE_NH3)
            {
              meas.Resol = Conversions.Unit_NH3.resolTYPE_NH3[(int) muID];
            }
            else if (meas.Type == MEAS_TYPE_ENUM.TYPE_NH3_LOW)
            {
              meas.Resol = Conversions.Unit_NH3.resolTYPE_NH3_LOW[(int) muID];
            }

            meas.SetDecimal(resol);
          }
        }
      }

      return meas;
    }

    /// <summary>
    /// Same pipeline with the Unit_H2 tables. TYPE_H2_HIGH reuses the standard H2 resolution table;
    /// only TYPE_H2_LOW has its own.
    /// </summary>
    private static m64 UnitConv_H2(m64 meas, Fuel fuel, UNIT_GAS_ENUM muID, decimal engineEfficiency)
    {
      if (meas != null)
      {
        if (meas.Status != MEAS_STATUS_ENUM.MEAS_NONE)
        {
          if (fuel != null)
          {
            decimal resol = meas.ToDecimal();
            resol = resol*Conversions.Unit_H2.conv[(int) muID];

            if (Conversions.Unit_H2.combDep[(int) muID])
            {
              resol = resol*new decimal(3600)*Conversions.Unit_H2.conv[1]*fuel.VgasDry/fuel.LHV;
            }

            if (Conversions.Unit_H2.EfficiencyDependant(muID))
            {
              resol /= (engineEfficiency);
            }

            if (meas.Type == MEAS_TYPE_ENUM.TYPE_H2)
            {
              meas.Resol = Conversions.Unit_H2.resolTYPE_H2[(int) muID];
            }
            else if (meas.Type == MEAS_TYPE_ENUM.TYPE_H2_LOW)
            {
              meas.Resol = Conversions.Unit_H2.resolTYPE_H2_LOW[(int) muID];
            }
            else if (meas.Type == MEAS_TYPE_ENUM.TYPE_H2_HIGH)
            {
              meas.Resol = Conversions.Unit_H2.resolTYPE_H2[(int) muID];
            }

            meas.SetDecimal(resol);
          }
        }
      }

      return meas;
    }

    // Convert CO2 Gas (true and dry + efficiency)
    private static m64 UnitConv_CO2IR(m64 meas, Fuel fuel, UNIT_GAS_ENUM muID, decimal engineEfficiency)
    {
      // Same pipeline with the Unit_CO2IR tables, with an extra fixed multiplication at the start.
      // All three CO2IR variants share one resolution table.
      if (meas != null)
      {
        if (meas.Status != MEAS_STATUS_ENUM.MEAS_NONE)
        {
          if (fuel != null)
          {
            decimal resol = meas.ToDecimal();
            // The raw value is multiplied by 10000 before the table factor. For example, 2.5
            // becomes 25000 and is then multiplied by conv[muID].
            resol = resol*new decimal(10000);
            resol = resol*Conversions.Unit_CO2IR.conv[(int) muID];

            if (Conversions.Unit_CO2IR.combDep[(int) muID])
            {
              resol = resol*new decimal(3600)*Conversions.Unit_CO2IR.conv[1]*fuel.VgasDry/fuel.LHV;
            }

            if (Conversions.Unit_CO2IR.EfficiencyDependant(muID))
            {
              resol /= (engineEfficiency);
            }

            meas.Resol = Conversions.Unit_CO2IR.resolTYPE_CO2IR[(int) muID];

            meas.SetDecimal(resol);
          }
        }
      }

      return meas;
    }

    // Convert HCIR Gas (true and dry + efficiency)
    private static m64 UnitConv_HCIR(m64 meas, Fuel fuel, UNIT_GAS_ENUM muID, decimal engineEfficiency)
    {
      // Same pipeline with the Unit_HCIR tables and a single resolution table.
      if (meas != null)
      {
        if (meas.Status != MEAS_STATUS_ENUM.MEAS_NONE)
        {
          if (fuel != null)
          {
            decimal resol = meas.ToDecimal();
            resol = resol*Conversions.Unit_HCIR.conv[(int) muID];

            if (Conversions.Unit_HCIR.combDep[(int) muID])
            {
              resol = resol*new decimal(3600)*Conversions.Unit_HCIR.conv[1]*fuel.VgasDry/fuel.LHV;
            }

            if (Conversions.Unit_HCIR.EfficiencyDependant(muID))
            {
              resol /= (engineEfficiency);
            }

            meas.Resol = Conversions.Unit_HCIR.resolTYPE_HCIR[(int) muID];

            meas.SetDecimal(resol);
          }
        }
      }

      return meas;
    }

    // Convert all gases (true and dry + efficiency)
    public static m64 UnitConvGas(m64 meas, Fuel fuel, Configuration5 cfg5)
    {
      // Dispatches a measurement to the converter for its gas family, with the unit taken from the
      // matching Configuration5 field. TYPE_O2 and unlisted types pass through unchanged. cfg5
      // must not be null for any gas type listed here.
      if (meas != null)
      {
        if (meas.Status != MEAS_STATUS_ENUM.MEAS_NONE)
        {
          if (fuel != null)
          {
            switch (meas.Type)
            {
              case MEAS_TYPE_ENUM.TYPE_CO:
              case MEAS_TYPE_ENUM.TYPE_CO_DIL:
              case MEAS_TYPE_ENUM.TYPE_CO_LOW:
              case MEAS_TYPE_ENUM.TYPE_CO_LOW_DIL:
              case MEAS_TYPE_ENUM.TYPE_CO_20000:
              case MEAS_TYPE_ENUM.TYPE_CO_20000_DIL:
              case MEAS_TYPE_ENUM.TYPE_CO_100000:
              case MEAS_TYPE_ENUM.TYPE_COIR:
              case MEAS_TYPE_ENUM.TYPE_CO_AUTO:
              case MEAS_TYPE_ENUM.TYPE_CO_EXT:
                // TYPE_COIR uses the UnitCOIR setting, which exists only on K2Configuration5. If
                // cfg5 is another Configuration5 subtype, the cast throws InvalidCastException for
                // COIR readings. The other CO variants read cfg5.UnitCO.
                meas = UnitConv_CO(meas, fuel, (meas.Type != MEAS_TYPE_ENUM.TYPE_COIR) ? cfg5.UnitCO : ((K2Configuration5) cfg5).UnitCOIR, cfg5.EngineEfficiency);
                break;
              case MEAS_TYPE_ENUM.TYPE_NO:
              case MEAS_TYPE_ENUM.TYPE_NO_LOW:
                meas = UnitConv_NO(meas, fuel, cfg5.UnitNOx, cfg5.EngineEfficiency);
                break;
              case MEAS_TYPE_ENUM.TYPE_NO2:
              case MEAS_TYPE_ENUM.TYPE_NO2_LOW:
              case MEAS_TYPE_ENUM.TYPE_NOx_CALC:
              case MEAS_TYPE_ENUM.TYPE_NOx_CALC_LOW:
              case MEAS_TYPE_ENUM.TYPE_NOx_TRUE:
              case MEAS_TYPE_ENUM.TYPE_NOx_TRUE_LOW:
                meas = UnitConv_NO2(meas, fuel, cfg5.UnitNOx, cfg5.EngineEfficiency);
                break;
              case MEAS_TYPE_ENUM.TYPE_SO2:
              case MEAS_TYPE_ENUM.TYPE_SO2_LOW:
              case MEAS_TYPE_ENUM.TYPE_SO2_200_LOW:
                meas = UnitConv_SO2(meas, fuel, cfg5.UnitSO2, cfg5.EngineEfficiency);
                break;
              case MEAS_TYPE_ENUM.TYPE_CxHy:
              case MEAS_TYPE_ENUM.TYPE_CH4IR_PEL:
                meas = UnitConv_CxHy(meas, fuel, cfg5.UnitCxHy, cfg5.EngineEfficiency);
                break;
              case MEAS_TYPE_ENUM.TYPE_H2S_LOW:
              case MEAS_TYPE_ENUM.TYPE_H2S:
                meas = UnitConv_H2S(meas, fuel, cfg5.UnitH2S, cfg5.EngineEfficiency);
                break;
              case MEAS_TYPE_ENUM.TYPE_CO2IR_20:
              case MEAS_TYPE_ENUM.TYPE_CO2IR_LUM:
              case MEAS_TYPE_ENUM.TYPE_CO2IR_50:
                meas = UnitConv_CO2IR(meas, fuel, cfg5.UnitCO2IR, cfg5.EngineEfficiency);
                break;
              case MEAS_TYPE_ENUM.TYPE_HCIR:
                // HCIR also needs cfg5 to be a K2Configuration5.
                meas = UnitConv_HCIR(meas, fuel, ((K2Configuration5)cfg5).UnitHCIR, cfg5.EngineEfficiency);
                break;
              case MEAS_TYPE_ENUM.TYPE_NH3:
              case MEAS_TYPE_ENUM.TYPE_NH3_LOW:
                meas = UnitConv_NH3(meas, fuel, cfg5.UnitNH3, cfg5.EngineEfficiency);
                break;
              case MEAS_TYPE_ENUM.TYPE_H2:
              case MEAS_TYPE_ENUM.TYPE_H2_LOW:
              case MEAS_TYPE_ENUM.TYPE_H2_HIGH:
                meas = UnitConv_H2(meas, fuel, cfg5.UnitH2, cfg5.EngineEfficiency);
                break;
              // O2 stays in its native unit; UnitGasActive reports UNIT_pct for it.
              case MEAS_TYPE_ENUM.TYPE_O2:
                break;
              default:
                break;
            }
          }
        }
      }

      return meas;
    }

    // get the unit active (which is the correct unit relative to sensor type)
    public static UNIT_GAS_ENUM UnitGasActive(MEAS_TYPE_ENUM type, Configuration5 cfg5)
    {
      // Returns the unit a measurement type is displayed in, using the same families UnitConvGas
      // converts with, so the two must be kept in step when types are added.
      switch (type)
      {
        // O2 has no configurable unit.
        case MEAS_TYPE_ENUM.TYPE_O2:
          return UNIT_GAS_ENUM.UNIT_pct;

        case MEAS_TYPE_ENUM.TYPE_CO:
        case MEAS_TYPE_ENUM.TYPE_CO_DIL:
        case MEAS_TYPE_ENUM.TYPE_CO_LOW:
        case MEAS_TYPE_ENUM.TYPE_CO_LOW_DIL:
        case MEAS_TYPE_ENUM.TYPE_CO_20000:
        case MEAS_TYPE_ENUM.TYPE_CO_20000_DIL:
        case MEAS_TYPE_ENUM.TYPE_CO_100000:
        case MEAS_TYPE_ENUM.TYPE_CO_AUTO:
          return cfg5.UnitCO;

        case MEAS_TYPE_ENUM.TYPE_CO_EXT:
          return cfg5.UnitCO;

        case MEAS_TYPE_ENUM.TYPE_NO:
        case MEAS_TYPE_ENUM.TYPE_NO_LOW:
        case MEAS_TYPE_ENUM.TYPE_NO2:
        case MEAS_TYPE_ENUM.TYPE_NO2_LOW:
        case MEAS_TYPE_ENUM.TYPE_NOx_CALC:
        case MEAS_TYPE_ENUM.TYPE_NOx_CALC_LOW:
        case MEAS_TYPE_ENUM.TYPE_NOx_TRUE:
        case MEAS_TYPE_ENUM.TYPE_NOx_TRUE_LOW:
          return cfg5.UnitNOx;

        case MEAS_TYPE_ENUM.TYPE_SO2:
        case MEAS_TYPE_ENUM.TYPE_SO2_LOW:
        case MEAS_TYPE_ENUM.TYPE_SO2_200_LOW:
          return cfg5.UnitSO2;

        case MEAS_TYPE_ENUM.TYPE_CxHy:
        case MEAS_TYPE_ENUM.TYPE_CH4IR_PEL:
          return cfg5.UnitCxHy;

        case MEAS_TYPE_ENUM.TYPE_H2S_LOW:
        case MEAS_TYPE_ENUM.TYPE_H2S:
          return cfg5.UnitH2S;

        case MEAS_TYPE_ENUM.TYPE_NH3:
        case MEAS_TYPE_ENUM.TYPE_NH3_LOW:
          return cfg5.UnitNH3;
        case MEAS_TYPE_ENUM.TYPE_H2:
        case MEAS_TYPE_ENUM.TYPE_H2_LOW:
        case MEAS_TYPE_ENUM.TYPE_H2_HIGH:
          return cfg5.UnitH2;
        case MEAS_TYPE_ENUM.TYPE_CO2IR_20:
        case MEAS_TYPE_ENUM.TYPE_CO2IR_LUM:
        case MEAS_TYPE_ENUM.TYPE_CO2IR_50:
          return cfg5.UnitCO2IR;
        case MEAS_TYPE_ENUM.TYPE_COIR:
          // COIR and HCIR read fields that exist only on K2Configuration5; for any other
          // configuration subtype the cast throws InvalidCastException.
          return ((K2Configuration5)cfg5).UnitCOIR;
        case MEAS_TYPE_ENUM.TYPE_HCIR:
          return ((K2Configuration5)cfg5).UnitHCIR;
        // Unlisted types report ppm, although UnitConvGas leaves such types unconverted.
        default:
          return UNIT_GAS_ENUM.UNIT_ppm;
      }
    }

    // Get the unit active (which is the correct unit relative to sensor type)
    public static bool UnitGasEnergy(m64 meas, Configuration5 cfg5)
    {
      // Looks up the active unit and returns the family's combDep flag for it. This is the same
      // flag that decides whether the UnitConv_* methods apply the fuel-energy factor. meas must
      // not be null.
      byte UnitGA = (byte) UnitGasActive(meas.Type, cfg5);

      switch (meas.Type)
      {
        case MEAS_TYPE_ENUM.TYPE_O2:
          return false;

        case MEAS_TYPE_ENUM.TYPE_CO:
        case MEAS_TYPE_ENUM.TYPE_CO_DIL:
        case MEAS_TYPE_ENUM.TYPE_CO_LOW:
        case MEAS_TYPE_ENUM.TYPE_CO_LOW_DIL:
        case MEAS_TYPE_ENUM.TYPE_CO_20000:
        case MEAS_TYPE_ENUM.TYPE_CO_20000_DIL:
        case MEAS_TYPE_ENUM.TYPE_CO_100000:
        case MEAS_TYPE_ENUM.TYPE_COIR:
        case MEAS_TYPE_ENUM.TYPE_CO_AUTO:
        case MEAS_TYPE_ENUM.TYPE_CO_EXT:
          // COIR is checked against the Unit_CO table, but its unit index comes from UnitCOIR.
          return Conversions.Unit_CO.combDep[UnitGA];

        case MEAS_TYPE_ENUM.TYPE_NO:
        case MEAS_TYPE_ENUM.TYPE_NO_LOW:
        case MEAS_TYPE_ENUM.TYPE_NO2:
        case MEAS_TYPE_ENUM.TYPE_NO2_LOW:
        case MEAS_TYPE_ENUM.TYPE_NOx_CALC:
        case MEAS_TYPE_ENUM.TYPE_NOx_CALC_LOW:
        case MEAS_TYPE_ENUM.TYPE_NOx_TRUE:
        case MEAS_TYPE_ENUM.TYPE_NOx_TRUE_LOW:
          return Conversions.Unit_NO.combDep[UnitGA];

        case MEAS_TYPE_ENUM.TYPE_SO2:
        case MEAS_TYPE_ENUM.TYPE_SO2_LOW:
        case MEAS_TYPE_ENUM.TYPE_SO2_200_LOW:
          return Conversions.Unit_SO2.combDep[UnitGA];

        case MEAS_TYPE_ENUM.TYPE_CxHy:
        case MEAS_TYPE_ENUM.TYPE_CH4IR_PEL:
          return Conversions.Unit_CxHy.combDep[UnitGA];

        case MEAS_TYPE_ENUM.TYPE_H2S_LOW:
        case MEAS_TYPE_ENUM.TYPE_H2S:
          return Conversions.Unit_H2S.combDep[UnitGA];

        case MEAS_TYPE_ENUM.TYPE_CO2IR_20:
        case MEAS_TYPE_ENUM.TYPE_CO2IR_LUM:
        case MEAS_TYPE_ENUM.TYPE_CO2IR_50:
          return Conversions.Unit_CO2IR.combDep[UnitGA];

        case MEAS_TYPE_ENUM.TYPE_HCIR:
          return Conversions.Unit_HCIR.combDep[UnitGA];

        case MEAS_TYPE_ENUM.TYPE_NH3:
        case MEAS_TYPE_ENUM.TYPE_NH3_LOW:
          return Conversions.Unit_NH3.combDep[UnitGA];
        case MEAS_TYPE_ENUM.TYPE_H2:
        case MEAS_TYPE_ENUM.TYPE_H2_LOW:
        case MEAS_TYPE_ENUM.TYPE_H2_HIGH:
          return Conversions.Unit_H2.combDep[UnitGA];
        default:
          return false;
      }
    }


    // --------------------- Algorithms for pressure, temperature, altidude, npress, velocity, fanspeed

    // convert pressure:
    public static m64 UnitConv_P(m64 meas, UNIT_PRESS_ENUM muID)
    {
      // Multiplies a pressure by conv[muID] and sets the resolution for the three pressure types.
      // Other types are scaled but keep their Resol. Null and MEAS_NONE measurements are returned
      // as given.
      if (meas != null)
      {
        if (meas.Status != MEAS_STATUS_ENUM.MEAS_NONE)
        {
          decimal resol = meas.ToDecimal();

          resol *= Conversions.Unit_P.conv[(int) muID];

          // Internal and external low-pressure readings share one resolution table.
          switch (meas.Type)
          {
            case MEAS_TYPE_ENUM.TYPE_P_HIGH:
              meas.Resol = Conversions.Unit_P.resolTYPE_P_HIGH[(int) muID];
              break;
            case MEAS_TYPE_ENUM.TYPE_P_LOW_INT:
              meas.Resol = Conversions.Unit_P.resolTYPE_P_LOW[(int) muID];
              break;
            case MEAS_TYPE_ENUM.TYPE_P_LOW_EXT:
              meas.Resol = Conversions.Unit_P.resolTYPE_P_LOW[(int) muID];
              break;
          }

          meas.SetDecimal(resol);
        }
      }

      return meas;
    }
    // convert altitude
    public static m64 UnitConv_Altitude(ushort altitude, int muID)
    {
      // Builds a new m64 each call, marked OK, TYPE_DUMMY and free of alarms, so the result is
      // independent of any stored measurement.
      m64 meas = new m64(false);
      meas.Status = MEAS_STATUS_ENUM.MEAS_OK;
      meas.Type = MEAS_TYPE_ENUM.TYPE_DUMMY;
      meas.Alarm = false;
      meas.Value = 0;
      meas.Resol = 0;

      decimal resol = altitude;

      // muID indexes both Unit_Altitude tables; a value outside them throws
      // IndexOutOfRangeException.
      resol *= Conversions.Unit_Altitude.conv[muID];
      meas.Resol = Conversions.Unit_Altitude.resol[muID];

      meas.SetDecimal(resol);

      return meas;
    }

    // convert velocity pitot 
    public static m64 UnitConv_Velocity(m64 meas, int muID)
    {
      // Scales a Pitot velocity by conv[muID] and always assigns the Pitot resolution table,
      // whatever meas.Type is.
      if (meas != null)
      {
        if (meas.Status != MEAS_STATUS_ENUM.MEAS_NONE)
        {
          decimal resol = meas.ToDecimal();

          resol *= Conversions.Unit_Velocity.conv[muID];
          meas.Resol = Conversions.Unit_Velocity.resolPitot[muID];

          meas.SetDecimal(resol);
        }
      }

      return meas;
    }

    /**
    // Convert from one unit of time to another one
    // Both units and the time are supplied and the time in the wanted unit is returned.
    // \param [in] timeNullable time to be converted.
    // \param [in] fromNullable unit in which time will be converted.
    // \param [in] to Unit in which timeNullable is to be converted.
    // \param [in] ceilingUp bool to use or not Math.Ceiling.
    // \return time expressed in the supplied unit::UNIT_TIME_ENUM.
    **/

    public static int UnitConv_Time(int? timeNullable, UNIT_TIME_ENUM? fromNullable, UNIT_TIME_ENUM to, bool ceilingUp = true)
    {
      // Supports seconds, minutes and hours. A null time or null source unit, or an unlisted unit
      // pair, returns 0.
      int result = 0;

      // The result is 0 when either input is missing, which cannot be told apart from a genuine
      // zero duration.
      if (timeNullable != null && fromNullable != null)
      {
        int time = (int) timeNullable;

        switch (fromNullable)
        {
          case UNIT_TIME_ENUM.UNIT_TIME_s:
            switch (to)
            {
              case UNIT_TIME_ENUM.UNIT_TIME_s:
                result = time;
                break;
              case UNIT_TIME_ENUM.UNIT_TIME_min:
                // Downward conversions divide as double and then round up or truncate. For
                // example, 90 s gives 2 min with ceilingUp and 1 min without, and 3601 s gives 2 h
                // with ceilingUp.
                result = ceilingUp
                           ? (int) Math.Ceiling((((double) time)/60))
                           : (int) (((double) time)/60);
                break;
              case UNIT_TIME_ENUM.UNIT_TIME_h:
                result = ceilingUp
                           ? (int) Math.Ceiling((((double) time)/3600))
                           : (int) (((double) time)/3600);
                break;
              default:
                break;
            }
            break;
          case UNIT_TIME_ENUM.UNIT_TIME_min:
            switch (to)
            {
              case UNIT_TIME_ENUM.UNIT_TIME_s:
                // Upward conversions are exact integer multiplications; ceilingUp has no effect on
                // them.
                result = time*60;
                break;
              case UNIT_TIME_ENUM.UNIT_TIME_min:
                result = time;
                break;
              case UNIT_TIME_ENUM.UNIT_TIME_h:
                result = ceilingUp
                           ? (int) Math.Ceiling((((double) time)/60))
                           : (int) (((double) time)/60);
                break;
              default:
                break;
            }
            break;
          case UNIT_TIME_ENUM.UNIT_TIME_h:
            switch (to)
            {
              case UNIT_TIME_ENUM.UNIT_TIME_s:
                result = time*3600;
                break;
              case UNIT_TIME_ENUM.UNIT_TIME_min:
                result = time*60;
                break;
              case UNIT_TIME_ENUM.UNIT_TIME_h:
                result = time;
                break;
              default:
                break;
            }
            break;
          default:
            break;
        }
      }

      return result;
    }

    // Convert altitude from feet to meters
    public static float UnitConv_Altitude(float altitude, byte altitudeMu)
    {
      // Converts with the Unit_Altitude factor for altitudeMu, then rounds to the nearest 100. For
      // example, with a factor of 1, 1234 becomes 12.34, which rounds to 12 and gives 1200. Any
      // exception is swallowed.
      decimal d = 0;

      try
      {
        // A NaN or infinite float makes this decimal cast throw OverflowException, and the method
        // then returns 0.
        d = (decimal) altitude;
        d = d*Conversions.Unit_Altitude.conv[altitudeMu];
        // The hundreds value is rounded with Math.Round's default to-even rule, then multiplied
        // back and cast through ushort.
        d = (decimal) (ushort) (Math.Round(((double) d)/100, 0)*100);
      }
      catch
      {
        // ignored
      }

      return (float) d;
    }

    /// <summary>
    /// Stores a percentage as thousandths, truncating toward zero. For example, 12.3456 becomes
    /// 12345. Only values from 0 to 65.535 fit in the ushort.
    /// </summary>
    public static ushort ToThousandthsOfPercentage(this double d){
      return (ushort) (d*1000);
    }

    /// <summary>
    /// Inverse view of ToThousandthsOfPercentage for logs: 12345 prints as 12.345. The "n3" format
    /// follows the current culture's separators and adds group separators.
    /// </summary>
    public static string ToDump(this ushort u)
    {
      return string.Format("{0:n3}", u/1000d);
    }

    /// <summary>
    /// Produces a text dump of the correction points with 1-based indices, one line per point. A
    /// null array gives "null".
    /// </summary>
    public static string ToDumpLinear(this CORRECTION_TYPE[] LinearCoords)
    {
      if (LinearCoords == null)
      {
        return "null";
      }

      string str = string.Format("Linear coords, len {0}{1}", LinearCoords.Length, Environment.NewLine);

      for (int i = 0; i < LinearCoords.Length; i++)
      {
        ushort x = LinearCoords[i].x;
        const int iVALUE_NOT_SET = 0xFFFF;
        // Listing stops at the first point whose x or y equals 0xFFFF, so points after an unset
        // entry are never shown.
        if (x != iVALUE_NOT_SET)
        {
          //Scrive la coord. lineare solo se e' valorizzata
          if (LinearCoords[i].y != iVALUE_NOT_SET)
          {
            // Both coordinates are printed through ToDump and therefore appear as thousandths, for
            // example 1500 as 1.500.
            str += string.Format("i:{0}:\t{1}\t|\t{2}{3}", i + 1, LinearCoords[i].x.ToDump(), LinearCoords[i].y.ToDump(), Environment.NewLine);
          }
          else
          {
            break;
          }
        }
        else
        {
          break;
        }
      }
      return str;
    }

    /// <summary>
    /// Splits a seconds count into hours, minutes and seconds. For example, 3725 gives 1 h, 2 min
    /// and 5 s. The largest ushort, 65535, gives 18 h, 12 min and 15 s, so the hours always fit in
    /// a byte.
    /// </summary>
    public static DATE SecondsToDate(ushort seconds)
    {
      DATE date = new DATE();

      try
      {
        date.hrs = (byte) (seconds/3600);
        date.min = (byte) ((seconds/60)%60);
        date.sec = (byte) (seconds%60);
      }
      catch
      {
        // ignored
      }

      return date;
    }

    /// <summary>
    /// Ticks of 0 mean no date and give null, matching DatetimeToTicks; DateTime.MinValue is
    /// therefore read back as null.
    /// </summary>
    public static DateTime? DatetimeFromTicks(long ticks){
      if (ticks == 0)
      {
        return null;
      }
      return new DateTime(ticks);
    }

    /// <summary>
    /// Stores a missing date as 0 ticks so that DatetimeFromTicks restores it as null.
    /// </summary>
    public static long DatetimeToTicks(DateTime? date)
    {
      if (date==null)
      {
        return 0L;
      }
      return date.Value.Ticks;
    }

    /// <summary>
    /// Renders the serial as decimal text of at most eight digits, without left padding. For
    /// example, 123 gives "123". Any value above 99999999 ends in the exception below.
    /// </summary>
    public static string TracciabilitàPatchToString8(this uint serialDecimal)
    {
      string result;
      if (serialDecimal <= 99999999)
      {
        result = serialDecimal.ToString();
      }
      else
      {
        // Formatting a number above 99999999 with an eight-digit pattern still produces nine or
        // more digits, so the length check that follows always throws for this branch.
        result=string.Format("{0:00000000}", serialDecimal);
      }

      // The eight-character limit is enforced by throwing a plain Exception that contains the
      // serial.
      if (result.Length>8)
      {
        throw new Exception(string.Format("{0} Serial too long", serialDecimal));
      }

      return result;
    }

    /// <summary>
    /// Accepts either decimal text or hexadecimal text with a leading "X" in either case. For
    /// example, "x1A" gives 26 and "26" gives 26. Null input throws NullReferenceException, and
    /// invalid digits make uint.Parse throw FormatException.
    /// </summary>
    public static uint TracciabilitàPatchToDecimal(this string serialUnknownFormat)
    {
      // The prefix test is case-insensitive, and the prefix is stripped before the hexadecimal
      // parse.
      if (serialUnknownFormat.ToUpperInvariant().StartsWith("X"))
      {
        return uint.Parse(serialUnknownFormat.Substring(1), System.Globalization.NumberStyles.HexNumber);
      }
      // Plain decimal text uses uint.Parse with the current culture, so the output of
      // TracciabilitàPatchToString8 round-trips to the same value.
      return uint.Parse(serialUnknownFormat);
    }

  }
}
