/*
 * Builds the protobuf file descriptor for the software schema and declares the fuelType enum. The
 * descriptor is decoded from embedded bytes and linked to the Empty, Wrappers and Analyzer
 * descriptors, so the types it references can resolve. It registers SwSensors with its parser and
 * its one List property, which lets reflection map schema fields to CLR members.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace mitevex.j1grpc {

  /// <summary>Holder for reflection information generated from proto/software.proto</summary>
  public static partial class SoftwareReflection {
    #region Descriptor
    /// <summary>File descriptor for proto/software.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only in the static constructor, which the runtime runs before any static member is
    /// read, so Descriptor never returns an unset value.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    static SoftwareReflection() {
      // The decoded bytes are a serialized FileDescriptorProto whose contents are read by the
      // Protobuf library.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChRwcm90by9zb2Z0d2FyZS5wcm90bxIIajFfcHJvdG8aG2dvb2dsZS9wcm90",
            "b2J1Zi9lbXB0eS5wcm90bxoeZ29vZ2xlL3Byb3RvYnVmL3dyYXBwZXJzLnBy",
            "b3RvGhRwcm90by9hbmFseXplci5wcm90byI2CglTd1NlbnNvcnMSKQoEbGlz",
            "dBgBIAMoCzIbLmoxX3Byb3RvLkRpYVNlbnNvckVsZW1lbnRzQgyqAglzdy5q",
            "MWdycGNiBnByb3RvMw=="));
      // Reading the three dependency Descriptor properties runs their own initialization first.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, global::mitevex.j1grpc.AnalyzerReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::mitevex.j1grpc.SwSensors), global::mitevex.j1grpc.SwSensors.Parser, new[]{ "List" }, null, null, null)
          }));
    }
    #endregion
  }

  #region Enums
  /// <summary>
  /// Fuel type
  /// </summary>
  public enum fuelType {
    /// <summary>
    /// Zero is the proto3 default, so an unset or missing fuel field reads as NaturalGas.
    /// </summary>
    [pbr::OriginalName("NATURAL_GAS")] NaturalGas = 0,
    [pbr::OriginalName("OIL_2")] Oil2 = 1,
    [pbr::OriginalName("OIL_4")] Oil4 = 2,
    [pbr::OriginalName("OIL_6")] Oil6 = 3,
    [pbr::OriginalName("DIESEL")] Diesel = 4,
    [pbr::OriginalName("WOODPELLETS_8_PE")] Woodpellets8Pe = 5,
    [pbr::OriginalName("BAGASSE")] Bagasse = 6,
    [pbr::OriginalName("COAL")] Coal = 7,
    [pbr::OriginalName("BIOGAS")] Biogas = 8,
    [pbr::OriginalName("BIO_MINUS_FUEL_5")] BioMinusFuel5 = 9,
    [pbr::OriginalName("BUTANE")] Butane = 10,
    [pbr::OriginalName("PROPANE")] Propane = 11,
    /// <summary>
    /// Wire data carries only these numbers, not the names.
    /// </summary>
    [pbr::OriginalName("GAS_NATURALE")] GasNaturale = 12,
    [pbr::OriginalName("PROPANO")] Propano = 13,
    [pbr::OriginalName("GPL")] Gpl = 14,
    [pbr::OriginalName("BUTANO")] Butano = 15,
    [pbr::OriginalName("GASOLIO")] Gasolio = 16,
    [pbr::OriginalName("OLIO_COMBUSTIBIL")] OlioCombustibil = 17,
    [pbr::OriginalName("ARIA_PROPANATA")] AriaPropanata = 18,
    [pbr::OriginalName("PELLET_8_PERC__R")] Pellet8PercR = 19,
    [pbr::OriginalName("LEGNO_20_PERC__R")] Legno20PercR = 20,
    [pbr::OriginalName("CIPPATO")] Cippato = 21,
    [pbr::OriginalName("CARBONE")] Carbone = 22,
    [pbr::OriginalName("CO_OFF_GAS")] CoOffGas = 23,
    [pbr::OriginalName("NOCCIOLINO_OLIVA")] NocciolinoOliva = 24,
    [pbr::OriginalName("LOLLA_DI_RISO")] LollaDiRiso = 25,
    /// <summary>
    /// A new fuel needs an unused number, since renumbering would misread data that was already
    /// encoded.
    /// </summary>
    [pbr::OriginalName("BENZINA")] Benzina = 26,
  }

  #endregion
}

#endregion Designer generated code
