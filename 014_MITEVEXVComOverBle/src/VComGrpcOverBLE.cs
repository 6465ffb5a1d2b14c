using MITEVEX.BLE.Core;
using MITEVEX.Utility.Core;
using MITEVEX.VCom;

namespace MITEVEX.VComOverBle
{
    /// <summary>
    /// VCom over BLE 传输GPRC层
    /// 
    /// 数据封包为： 长度LengthL，LengthH + 命令PID + 数据
    /// </summary>
    public class VComGrpcOverBLE : VComOverBLE
    {
        public VComGrpcOverBLE(IBleManager bleManager) : base(bleManager)  { }

        public override e_VComLayer Layer { get { return e_VComLayer.edgeGprc; } }
    }
}
