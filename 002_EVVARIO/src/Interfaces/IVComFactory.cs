/*
 * Builds an IVCom communication object for the requested e_VComLayer.
 */
using MITEVEX.VCom;
namespace EVVARIO.Interfaces {
  public interface IVComFactory {
    IVCom BuildVCom(e_VComLayer layer);
  }
}
