#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace mitevex.j1grpc {

  /// <summary>Holder for reflection information generated from common_types.proto</summary>
  public static class CommonTypesReflection {

    #region Descriptor
    /// <summary>File descriptor for common_types.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the field filled by the static constructor, so the getter does no work of its own
      // and every caller shares one descriptor instance.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only inside the static constructor. Nothing else writes it, so after type
    /// initialization it stays fixed for the life of the process.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime guarantees this runs exactly once and thread-safely, before the first access to
    /// any static member of the class. Reading the two dependency descriptors below in turn forces
    /// their own static constructors to run first, so the imported files are linked before this
    /// one.
    /// </summary>
    static CommonTypesReflection() {
      // The string pieces are concatenated and then decoded as a whole. Splitting the text at any
      // other point would still decode the same way, but any change to the characters themselves
      // makes FromGeneratedCode reject or misread the descriptor.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChJjb21tb25fdHlwZXMucHJvdG8SCGoxX3Byb3RvGhJtZWFzdXJlX3R5cGUu",
            "cHJvdG8aEGZ1ZWxfdHlwZXMucHJvdG8iQwoUQW5hbHlzaXNEYXRhRWxlbWVu",
            "dHMSKwoEbGlzdBgBIAMoCzIdLmoxX3Byb3RvLkFuYWx5c2lzRGF0YUVsZW1l",
            "bnQiggIKE0FuYWx5c2lzRGF0YUVsZW1lbnQSIQoCaWQYASABKA4yFS5qMV9w",
            "cm90by5NZWFzdXJlVHlwZRILCgNwb3MYAiABKAUSDQoFdmFsdWUYAyABKAkS",
            "JwoEdW5pdBgEIAEoDjIZLmoxX3Byb3RvLk1lYXN1cmVVbml0VHlwZRIOCgZl",
            "bmFibGUYBSABKAgSFgoOdW5pdFJhbmdlU3RhcnQYBiABKA0SFAoMdW5pdFJh",
            "bmdlRW5kGAcgASgNEg0KBWVycm9yGAggASgNEhIKCnZpc2liaWxpdHkYCSAB",
            "KA0SEgoKZGlzcGxheVBvcxgKIAEoDRIOCgZzdWZmaXgYCyABKAkiJAoERGF0",
            "ZRIcCgRkYXRlGAEgAygLMg4uajFfcHJvdG8uRGF0YSJtCgREYXRhEg0KBXZh",
            "bHVlGAEgASgDEgwKBHllYXIYAiABKA0SDQoFbW9udGgYAyABKA0SCwoDZGF5",
            "GAQgASgNEgwKBGhvdXIYBSABKA0SDgoGbWludXRlGAYgASgNEg4KBnNlY29u",
            "ZBgHIAEoDSJ8ChlBbmFseXNpc1VuaTEwMzg5MkVsZW1lbnRzEjgKEGFuYWx5",
            "c2lzRWxlbWVudHMYASABKAsyHi5qMV9wcm90by5BbmFseXNpc0RhdGFFbGVt",
            "ZW50cxIYChB3YXRlckNvbnRlbnRQZXJjGAIgASgBEgsKA3BjaRgDIAEoASov",
            "CgtXb3JraW5nTW9kZRIOCgpERUJVR19NT0RFEAASEAoMUkVMRUFTRV9NT0RF",
            "EAEqKQoDRmlyEgoKBk5PX1JFShAAEgoKBlJFSl81MBABEgoKBlJFSl82MBAC",
            "KuUCCgtKMUxhbmd1YWdlcxIKCgZub2xhbmcQABIJCgVFTl9VUxABEg4KCkZJ",
            "UlNUX0xBTkcQARIJCgVGUl9DQRACEgkKBUVTX0FSEAMSCQoFUFRfQlIQBBIJ",
            "CgVJVF9JVBAFEgkKBVJPX1JPEAYSCQoFWkhfQ0gQBxIJCgVDU19DWhAIEgkK",
            "BVNLX1NLEAkSCQoFSFJfSFIQChIJCgVERV9ERRALEgkKBVJVX1JVEAwSCQoF",
            "UExfUEwQDRIJCgVOTF9OTBAOEgkKBUJHX0JHEA8SCQoFREFfREsQEBIJCgVF",
            "VF9FRRAREgkKBUZJX0ZJEBISCQoFRUxfR1IQExIJCgVIVV9IVRAUEgkKBUdB",
            "X0lFEBUSCQoFTFZfTFYQFhIJCgVMVF9MVBAXEgkKBVNMX1NJEBgSCQoFU1Zf",
            "U0UQGRIJCgVOTl9OTxAaEgkKBU5MX0JFEBsSDQoJTEFTVF9MQU5HEBsaAhAB",
            "Kt8CCglKMUNvdW50cnkSFAoQVW5kZWZpbmVkQ291bnRyeRAAEgcKA1VTQRAB",
            "EgoKBkNhbmFkYRACEgoKBk1leGljbxADEgwKCENvbG9tYmlhEAQSCAoEUGVy",
            "dRAFEggKBENpbGUQBhINCglBcmdlbnRpbmEQBxIKCgZCcmF6aWwQCBINCglQ",
            "b3J0b1JpY28QCRIRCg1BbWVyaWNhc090aGVyEAoSCQoFSXRhbHkQCxIJCgVT",
            "cGFpbhAMEgkKBUN6ZWNoEA0SCgoGRnJhbmNlEA4SCwoHUm9tYW5pYRAPEgoK",
            "BlBvbGFuZBAQEgsKB0dlcm1hbnkQERIKCgZHcmVlY2UQEhILCgdCZWxnaXVt",
            "EBMSDAoIU2xvdmFraWEQFBIMCghFVU90aGVycxAVEgkKBUNoaW5hEBYSCgoG",
            "VGFpd2FuEBcSCgoGUnVzc2lhEBgSEQoNRXh0cmFFVU90aGVycxAZKusGCgxB",
            "bmFseXNpc1R5cGUSGgoWQU5BTFlTSVNfVFlQRV9BTkFMWVNJUxAAEiIKHkFO",
            "QUxZU0lTX1RZUEVfQU5BTFlTSVNfQVZFUkFHRRABEhcKE0FOQUxZU0lTX1RZ",
            "UEVfRFJBRlQQAhIcChhBTkFMWVNJU19UWVBFX0JMQUNLU01PS0UQAxIXChNB",
            "TkFMWVNJU19UWVBFX1BESUZGEAQSFgoSQU5BTFlTSVNfVFlQRV9QR0FTEAUS",
            "HAoYQU5BTFlTSVNfVFlQRV9BTUJJRU5UX0NPEAYSGwoXQU5BTFlTSVNfVFlQ",
            "RV9USUdIVE5FU1MQBxIdChlBTkFMWVNJU19UWVBFX0FNQklFTlRfR0FTEAgS",
            "HQoZQU5BTFlTSVNfVFlQRV9URU1QRVJBVFVSRRAJEhwKGEFOQUxZU0lTX1RZ",
            "UEVfSU9OSVpBVElPThAKEhcKE0FOQUxZU0lTX1RZUEVfUElUT1QQCxIfChtB",
            "TkFMWVNJU19UWVBFX1RIRVJNQUxfUE9XRVIQDBIeChpBTkFMWVNJU19UWVBF",
            "X0hFQVRFRF9QUk9CRRANEh0KGUFOQUxZU0lTX1RZUEVfVkVOVElMQVRJT04Q",
            "DhIjCh9BTkFMWVNJU19UWVBFX0FOQUxZU0lTX1VOSTEwMzg5EA8SIAocQU5B",
            "TFlTSVNfVFlQRV9DT01CVVNUSU9OX0FERRAQEiIKHkFOQUxZU0lTX1RZUEVf",
            "QU5BTFlTSVNfQklNU0NIVhAREiAKHEFOQUxZU0lTX1RZUEVfRFJBRlRfVU5J",
            "MTA4NDUQEhIjCh9BTkFMWVNJU19UWVBFX1RJR0hUTkVTU19VTkk3MTI5EBMS",
            "JAogQU5BTFlTSVNfVFlQRV9USUdIVE5FU1NfVU5JMTExMzcQFBIgChxBTkFM",
            "WVNJU19UWVBFX1RJR0hUTkVTU19UUkdJEBUSHwobQU5BTFlTSVNfVFlQRV9U",
            "SUdIVE5FU1NfRFRVEBYSJQohQU5BTFlTSVNfVFlQRV9BTkFMWVNJU19VTkkx",
            "MDM4OV8yEBcSHAoYQU5BTFlTSVNfVFlQRV9ERVBSRVNTVVJFEBgSFAoQQU5B",
            "TFlTSVNfVFlQRV9UMRAZEhQKEEFOQUxZU0lTX1RZUEVfRFQQGhIXChJBTkFM",
            "WVNJU19UWVBFX05PTkUQ6AcqUAoJTWFjcm9BcmVhEhEKDVVuZGVmaW5lZEFy",
            "ZWEQABIMCghBbWVyaWNhcxABEgYKAkVVEAISDQoJQ2hpbmFBcmVhEAMSCwoH",
            "RXh0cmFVRRAEKkAKDU1lYVZpc2liaWxpdHkSEQoNTm9SZXN0cmljdGlvbhAA",
            "EhwKGE5vdEluQW5hbHlzaXNNZWFzdXJlTGlzdBABKisKCURyYWZ0TW9kZRIO",
            "CgpTdGFuZGFyZERNEAASDgoKVW5pMTA4NDVETRABKjMKEURhdGFsb2dUeXBl",
            "R3JvdXBzEg4KClN0YW5kYXJkREwQABIOCgpVbmkxMDM4OURMEAEqWgoORGF0",
            "YWxvZ2dlck1vZGUSCAoEQVVUTxAAEgwKCFNOQVBTSE9UEAESCgoGTUFOVUFM",
            "EAISDAoIVU5JMTAzODkQAxIHCgNBREUQBBINCglVTkkxMDM4OTIQBSpDCgxQ",
            "cmludGluZ01vZGUSCQoFTUVESUEQABINCglTSU5URVRJQ08QARIMCghDT01Q",
            "TEVUTxACEgsKB0NPTE9OTkUQAypOCgtlX0oxQmF0dGVyeRILCgdtQWg2MDAw",
            "EAASCwoHbUFoMjYwMBABEgsKB21BaDUyMDAQAhILCgdtQWg1ODAwEAMSCwoH",
            "bUFoNjQwMBAEKjIKEFdhdGVyQ29udGVudFR5cGUSEAoMV2F0ZXJDb250ZW50",
            "EAASDAoISHVtaWRpdHkQASqPCgoPRHluYW1pY01lbnVUeXBlEhcKE01FTlVf",
            "TUVBU19VTkRFRklORUQQABITCg9NRU5VX01FQVNfRFJBRlQQARIUChBNRU5V",
            "X01FQVNfQlNNT0tFEAISFwoTTUVOVV9NRUFTX0FNQklFTlRDTxADEhkKFU1F",
            "TlVfTUVBU19URU1QRVJBVFVSRRAEEhYKEk1FTlVfTUVBU19QUkVTU1VSRRAF",
            "EhkKFU1FTlVfTUVBU19QUkVTU1VSRUdBUxAGEhkKFU1FTlVfTUVBU19WRU5U",
            "SUxBVElPThAHEhcKE01FTlVfTUVBU19USUdIVE5FU1MQCBIYChRNRU5VX01F",
            "QVNfREVQUkVTU1VSRRAJEhMKD01FTlVfTUVBU19QSVRPVBAzEhYKEk1FTlVf",
            "TUVBU19ERVdQT0lOVBA0EhcKE01FTlVfU0VUU19VTkRFRklORUQQZBIYChRN",
            "RU5VX1NFVFNfSU5TVFJVTUVOVBBlEhYKEk1FTlVfU0VUU19PUEVSQVRPUhBm",
            "EhkKFU1FTlVfU0VUU19JTkZPUk1BVElPThBnEhgKFE1FTlVfU0VUU19ESUFH",
            "Tk9TVElDEGgSFgoSTUVOVV9TRVRTX0FVVE9aRVJPEGkSGAoTTUVOVV9JTlNU",
            "X1VOREVGSU5FRBDIARISCg1NRU5VX0lOU1RfQkxFEMkBEhcKEk1FTlVfSU5T",
            "VF9USU1FREFURRDKARIZChRNRU5VX0lOU1RfQlJJR0hUTkVTUxDLARIXChJN",
            "RU5VX0lOU1RfTEFOR1VBR0UQzAESFgoRTUVOVV9JTlNUX0NPVU5UUlkQzQES",
            "FgoRTUVOVV9JTlNUX1JFU1RPUkUQzgESEwoOTUVOVV9JTlNUX0dSSUQQzwES",
            "GAoTTUVOVV9JTlNUX1dBVEVSX0xFRBDQARITCg5NRU5VX0lOU1RfQkVFUBDR",
            "ARIWChFNRU5VX0lOU1RfQkFUVEVSWRDSARIYChNNRU5VX0RJQUdfVU5ERUZJ",
            "TkVEEKwCEhEKDE1FTlVfRElBR19GVxCtAhIaChVNRU5VX0RJQUdfTUFJTlRF",
            "TkFOQ0UQrgISEwoOTUVOVV9ESUFHX1BVTVAQrwISGwoWTUVOVV9ESUFHX09O",
            "U0lURV9DQUxJQhCwAhIWChFNRU5VX0RJQUdfU0VOU09SUxCxAhIXChJNRU5V",
            "X0RJQUdfTEVBS1RFU1QQsgISGAoTTUVOVV9QUk5UX1VOREVGSU5FRBCQAxIW",
            "ChFNRU5VX1BSTlRfUFJJTlRFUhCRAxIVChBNRU5VX1BSTlRfQ09ORklHEJID",
            "EhgKE01FTlVfUFJOVF9NRUFTX0xJU1QQkwMSEwoOTUVOVV9QUk5UX1RFU1QQ",
            "lAMSGQoUTUVOVV9QUk5UX1BBUEVSX0ZFRUQQlQMSGAoTTUVOVV9BTkxTX1VO",
            "REVGSU5FRBD0AxITCg5NRU5VX0FOTFNfRlVFTBD1AxIbChZNRU5VX0FOTFNf",
            "Q09OREVOU0FUSU9OEPYDEhQKD01FTlVfQU5MU19NT0RFUxD3AxIZChRNRU5V",
            "X0FOTFNfQ09fRElMVVRPUhD4AxIUCg9NRU5VX0FOTFNfTzJSRUYQ+QMSGAoT",
            "TUVOVV9BTkxTX05PWF9SQVRJTxD6AxIYChNNRU5VX0FOTFNfTUVBU19MSVNU",
            "EPsDEhcKEk1FTlVfQU5MU19BSVJfVEVNUBD8AxIYChNNRU5VX0FOTFNfQ09f",
            "RVhURVJOEP0DKugBCiBEdWFsRnJvbnRlbmRFbnRyeXBvaW50RnVuY3Rpb25J",
            "ZBINCglVTkRFRklORUQQABIMCghBTkFMWVNJUxABEgwKCE1FQVNVUkVTEAIS",
            "DAoIU0VUVElOR1MQAxILCgdBUkNISVZFEAQSCwoHUFJJTlRFUhAFEgwKCE9Q",
            "RVJBVE9SEAYSDwoLRFJBRlRfQ0hBUlQQBxIUChBUSUdIVE5FU1NfU1RBQklM",
            "EAgSFgoSVElHSFRORVNTX0FOQUxZU0lTEAkSEgoOQU5BTFlTSVNfQ0hBUlQQ",
            "ChIQCgxBTkFMWVNJU19QUk8QCyokCgxEYXRldGltZU1vZGUSCgoGTWFudWFs",
            "EAASCAoEQXV0bxABQjcKE2l0LnNlaXRyb24uajEucHJvdG9CEFByb3RvQ29t",
            "bW9uVHlwZXNIA1ABqgIJc3cuajFncnBjYgZwcm90bzM="));
      // Links the decoded descriptor against the MeasureTypeReflection and FuelTypesReflection
      // descriptors, which it imports. It then binds the CLR types positionally: the enum array
      // and the message array must follow the order in which the descriptor declares its enums and
      // messages. Each name array must also match the field order of its message; for example,
      // AnalysisDataElement lists eleven property names, from Id to Suffix, one per declared
      // field. The null after the enum list means the file defines no extensions. The four
      // trailing nulls on each message mean it has no oneofs, nested enums, extensions or nested
      // messages. Date's single field surfaces as Date_ because a C# member may not share its
      // enclosing type's name.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::mitevex.j1grpc.MeasureTypeReflection.Descriptor, global::mitevex.j1grpc.FuelTypesReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::mitevex.j1grpc.WorkingMode), typeof(global::mitevex.j1grpc.Fir), typeof(global::mitevex.j1grpc.J1Languages), typeof(global::mitevex.j1grpc.J1Country), typeof(global::mitevex.j1grpc.AnalysisType), typeof(global::mitevex.j1grpc.MacroArea), typeof(global::mitevex.j1grpc.MeaVisibility), typeof(global::mitevex.j1grpc.DraftMode), typeof(global::mitevex.j1grpc.DatalogTypeGroups), typeof(global::mitevex.j1grpc.DataloggerMode), typeof(global::mitevex.j1grpc.PrintingMode), typeof(global::mitevex.j1grpc.e_J1Battery), typeof(global::mitevex.j1grpc.WaterContentType), typeof(global::mitevex.j1grpc.DynamicMenuType), typeof(global::mitevex.j1grpc.DualFrontendEntrypointFunctionId), typeof(global::mitevex.j1grpc.DatetimeMode), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::mitevex.j1grpc.AnalysisDataElements), global::mitevex.j1grpc.AnalysisDataElements.Parser, new[]{ "List" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::mitevex.j1grpc.AnalysisDataElement), global::mitevex.j1grpc.AnalysisDataElement.Parser, new[]{ "Id", "Pos", "Value", "Unit", "Enable", "UnitRangeStart", "UnitRangeEnd", "Error", "Visibility", "DisplayPos", "Suffix" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::mitevex.j1grpc.Date), global::mitevex.j1grpc.Date.Parser, new[]{ "Date_" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::mitevex.j1grpc.Data), global::mitevex.j1grpc.Data.Parser, new[]{ "Value", "Year", "Month", "Day", "Hour", "Minute", "Second" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::mitevex.j1grpc.AnalysisUni103892Elements), global::mitevex.j1grpc.AnalysisUni103892Elements.Parser, new[]{ "AnalysisElements", "WaterContentPerc", "Pci" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
