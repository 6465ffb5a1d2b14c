// ============================================================
// VCom/IVComFactory.cs
// VCom 工厂接口：用于获取 VCom 实例
// ============================================================
using MITEVEX.VCom;

namespace MITEVEX.VCom
{
    /// <summary>
    /// VCom 工厂接口
    /// 提供 VCom 实例的获取
    /// </summary>
    public interface IVComFactory
    {
        /// <summary>
        /// 获取指定层的 VCom 实例
        /// </summary>
        IVCom GetVCom(e_VComLayer layer);
    }
}
