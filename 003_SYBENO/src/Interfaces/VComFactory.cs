/*
 * Turns an e_VComLayer value into a newly built IVCom. BLE SPP and gRPC over BLE each get their
 * own new BleManager, and BLE TIO gets a BleTIOManager, so no manager is shared between layers.
 */
using MITEVEX.BLE.Core;
using MITEVEX.BLE.W10;
using MITEVEX.VCom;
using MITEVEX.VComOverBle;
using MITEVEX.VComSerial;
using EVVARIO.Interfaces;
using Sw.VComGrpc;

namespace SYBENO.Interfaces
{
	/// <summary>
	/// Builds communication layers.
	/// </summary>
	public class VComFactory : IVComFactory
	{
		/// <summary>
		/// Builds the communication layer of the given type.
		/// </summary>
		/// <param name="layer">The layer.</param>
		/// <returns></returns>
		public IVCom BuildVCom(e_VComLayer layer)
		{
			IVCom _vCom = null;
			IBleManager _bleManager;

			switch (layer)
			{
				case e_VComLayer.USB:
					_vCom = new VComSerial();
					break;

				case e_VComLayer.BLE_TIO:
					IBleTIOManager _bleTIOManager = new BleTIOManager();
					_vCom = new VComTIOOverBLE(_bleTIOManager);
					break;

				case e_VComLayer.BLE_SPP:
					_bleManager = new BleManager();
					_vCom = new VComOverBLE(_bleManager);
					break;

				case e_VComLayer.GRPC:
					_vCom = new VComGrpc();
					break;

				case e_VComLayer.GRPC_BLE:
					_bleManager = new BleManager();
					_vCom = new VComGrpcOverBLE(_bleManager);
					break;
			}

			// Any layer value without a case returns null, so callers must check the result.
			return _vCom;
		}
	}
}
