/*
 * Maps a device ID to the class that holds its parameters or its measures, then reads the
 * IdAssociationAttribute on a named public field of that class to get either a control byte or an
 * e_ControlId. Both lookups go through GetParametersType or GetMeasuresType first, so a device
 * that those switches don't list yields the fallback value: 0 from GetControlId, Timestamp from
 * GetApiId.
 */
using System;
using System.Reflection;
using ApiService.Customers;
using ApiService.Models;
using static ApiService.Models.DataStructs;
using MITEVEX.Lang.Core;

namespace ApiService.Utility
{
    public static class ApiEnumExtension
    {
        /// <summary>
        /// Returns null for any device not listed in the switch, so callers must test for null
        /// before reflecting on the result.
        /// </summary>
        public static Type GetParametersType(this e_DevId devId)
        {
            switch (devId)
            {
                case e_DevId.GIW01MR_CHRONO:
                    return typeof(ThermoParameters);
                case e_DevId.GS001M_SWITCH:
                    return typeof(SwitchMainParameters);
                case e_DevId.GS001M_RELE:
                    return typeof(SwitchReleParameters);
                case e_DevId.GG0315_CONTROLLER:
                    return typeof(GGGatewayParameters);
                case e_DevId.DTD_THERMO:
                    return typeof(GGDTDParameters);
                case e_DevId.GDMBX1R_BEAGLE:
                    return typeof(BeagleParameters);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Only two devices have a measures type; every other ID returns null, which sends GetApiId
        /// straight to its Timestamp fallback.
        /// </summary>
        public static Type GetMeasuresType(this e_DevId devId)
        {
            switch (devId)
            {
                case e_DevId.GIW01MR_CHRONO:
                    return typeof(ThermoMeasures);
                case e_DevId.DTD_THERMO:
                    return typeof(GGDTDMeasures);

                default:
                    return null;
            }
        }

        public static byte GetControlId(this string fieldName, e_DevId devId)
        {
            Type retType = devId.GetParametersType();
            if (retType != null)
            {
                // Type.GetField with no binding flags finds public fields only and matches the
                // name case-sensitively, so a misspelled or non-public field name ends in the 0
                // fallback.
                FieldInfo fInfo = retType.GetField(fieldName);
                if (fInfo != null)
                {
                    if (fInfo.IsDefined(typeof(IdAssociationAttribute), false))
                    {
                        // Only the first IdAssociationAttribute found is used; IsDefined is
                        // checked first so fields without it skip the attribute scan.
                        object[] attr = fInfo.GetCustomAttributes(false);
                        for (int i = 0; i < attr.Length; i++)
                        {
                            IdAssociationAttribute idAssociation = attr[i] as IdAssociationAttribute;
                            if (idAssociation != null)
                            {
                                return idAssociation.ControlsID;
                            }
                        }
                    }
                }
            }
            return 0;
        }

        public static e_ControlId GetApiId(this string fieldName, e_DevId devId, bool parameters = true)
        {
            Type retType;

            if (parameters)
                retType = devId.GetParametersType();
            else
                retType = devId.GetMeasuresType();

            // If the field is not found on a type, the loop retries on its BaseType and stops once
            // BaseType is null, after object.
            while (retType != null)
            {
                FieldInfo fInfo = retType.GetField(fieldName);
                if (fInfo != null)
                {
                    if (fInfo.IsDefined(typeof(IdAssociationAttribute), false))
                    {
                        object[] attr = fInfo.GetCustomAttributes(false);
                        for (int i = 0; i < attr.Length; i++)
                        {
                            IdAssociationAttribute idAssociation = attr[i] as IdAssociationAttribute;
                            if (idAssociation != null)
                            {
                                return idAssociation.ApiID;
                            }
                        }
                    }
                }
                retType = retType.BaseType;
            }
            return e_ControlId.Timestamp;
        }
    }
}
