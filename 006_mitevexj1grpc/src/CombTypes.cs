/*
 * Declares the protobuf-generated comb phase enum; each OriginalName attribute keeps the schema's
 * name for its member so protobuf reflection maps to it.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;

namespace mitevex.j1grpc
{

  #region Enums
  /// <summary>
  /// Enum type for Comb's Phase
  /// </summary>
  public enum COMB_PHASE_ENUM {
    [pbr::OriginalName("COMB_PHASE_GAS")] CombPhaseGas = 0,
    [pbr::OriginalName("COMB_PHASE_LIQUID")] CombPhaseLiquid = 1,
    [pbr::OriginalName("COMB_PHASE_SOLID")] CombPhaseSolid = 2,
    /// <summary>
    /// Equals the count of real phases (gas 0, liquid 1, solid 2), so valid phases lie below it.
    /// </summary>
    [pbr::OriginalName("COMB_PHASE_MAX")] CombPhaseMax = 3,
    [pbr::OriginalName("COMB_PHASE_INVALID")] CombPhaseInvalid = 255,
  }

  #endregion

}

#endregion Designer generated code
