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
    /// <summary>
    /// Enum values are the numbers sent on the wire, so existing values must not be renumbered.
    /// </summary>
    [pbr::OriginalName("COMB_PHASE_GAS")] CombPhaseGas = 0,
    [pbr::OriginalName("COMB_PHASE_LIQUID")] CombPhaseLiquid = 1,
    [pbr::OriginalName("COMB_PHASE_SOLID")] CombPhaseSolid = 2,
    /// <summary>
    /// Marks the count of real phases, so it is not itself a valid fuel phase.
    /// </summary>
    [pbr::OriginalName("COMB_PHASE_MAX")] CombPhaseMax = 3,
    /// <summary>
    /// 255 stays outside the 0 to 3 range so that "invalid" never collides with a real or future
    /// phase.
    /// </summary>
    [pbr::OriginalName("COMB_PHASE_INVALID")] CombPhaseInvalid = 255,
  }

  /// <summary>
  /// Datalog type groups
  /// </summary>
  public enum DatalogTypeGroups {
    [pbr::OriginalName("StandardDL")] StandardDl = 0,
    [pbr::OriginalName("Uni10389DL")] Uni10389Dl = 1,
  }

  /// <summary>
  /// Datalog types
  /// </summary>
  public enum DataloggerMode {
    /// <summary>
    /// OriginalName keeps the protobuf spelling, which differs from the C# member names.
    /// </summary>
    [pbr::OriginalName("AUTO")] Auto = 0,
    [pbr::OriginalName("SNAPSHOT")] Snapshot = 1,
    [pbr::OriginalName("MANUAL")] Manual = 2,
    [pbr::OriginalName("UNI10389")] Uni10389 = 3,
    [pbr::OriginalName("ADE")] Ade = 4,
    [pbr::OriginalName("UNI103892")] Uni103892 = 5,
  }

  /// <summary>
  /// Draft mode 
  /// </summary>
  public enum DraftMode {
    [pbr::OriginalName("StandardDM")] StandardDm = 0,
    [pbr::OriginalName("Uni10845DM")] Uni10845Dm = 1,
  }

  /// <summary>
  /// Datetime mode 
  /// </summary>
  public enum DatetimeMode {
    /// <summary>
    /// Zero is the default, so an unset value reads as Manual.
    /// </summary>
    [pbr::OriginalName("Manual")] Manual = 0,
    [pbr::OriginalName("Auto")] Auto = 1,
  }

  #endregion

}

#endregion Designer generated code
