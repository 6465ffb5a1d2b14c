/*
 * Extends the BLE manager contract with credit-based flow control and MTU exchange callbacks and
 * writes.
 */
using System;

namespace MITEVEX.BLE.Core
{
	public interface IBleTIOManager : IBleManager
	{
		Action<Byte> CreditsForSendReceived { get; set; }
		Action<Int32> MtuReceived { get; set; }
		Int32 WriteCredits(Byte creditsForReceive);
		Int32 WriteMTU(Int32 mtu);
		Byte CreditForSend { get; set; }
	}
}
