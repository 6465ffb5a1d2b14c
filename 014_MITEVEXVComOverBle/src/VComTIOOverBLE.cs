/*
 * Sends and receives data over a BLE TIO link with credit-based flow control. Each outgoing packet
 * spends one send credit, and the manager's CreditsForSendReceived callback tops the send balance
 * back up. Each incoming packet uses up one receive credit, and when the count falls to the
 * trigger level a background task grants the peer a new batch. The constructor wires the callbacks
 * and resets both counters, and ConnectStart resets them again before each connection.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MITEVEX.BLE.Core;
using MITEVEX.VCom;

namespace MITEVEX.VComOverBle
{
	public class VComTIOOverBLE : VComOverBLE
	{
		#region Private properties

		/// <summary>
		/// The base manager is cast with "as", so a manager that isn't an IBleTIOManager gives null
		/// here and the constructor's first use of it throws.
		/// </summary>
		private IBleTIOManager _Manager => this._BleManager as IBleTIOManager;

		#endregion Private properties

		#region Internal and public properties

		public override e_VComLayer Layer => e_VComLayer.Network;

		#endregion Internal and public properties

		#region Private data

		/// <summary>
		/// Receive credits the peer still has, lowered per received packet and raised after each
		/// successful WriteCredits.
		/// </summary>
		private int _CreditForRead;
		/// <summary>
		/// Set while a credit refill task is running, so receives in the meantime don't start a
		/// second one.
		/// </summary>
		private bool _creditForReadPending;
		/// <summary>
		/// Shared with ConnectStop, which can stop it to end WriteData's wait loop early.
		/// </summary>
		private Stopwatch _creditWaitStopwatch;

		#endregion Private data

		#region Construction and Destruction

		public VComTIOOverBLE(IBleTIOManager bleManager) : base(bleManager)
		{
			// The received MTU is written back through WriteMTU, and the keep-alive timer restarts
			// because the link is active.
			this._Manager.MtuReceived = (mtu) =>
			{
				this.VCOM_D($"MTU received {mtu}", "MtuReceived");
				var writtenMTU = this._Manager.WriteMTU(mtu);
				_KeepAliveTimer.Restart();
				this.VCOM_D($"MTU for REcieve {writtenMTU}", "MtuReceived");
			};

			this._Manager.CreditsForSendReceived = (balance) =>
			{
				this.VCOM_D($"{_Manager.CreditForSend} balance, by {balance} credits added = {_Manager.CreditForSend + balance}", "CreditsForSendReceived");
				this._Manager.CreditForSend += balance;
				_KeepAliveTimer.Restart();
			};

			resetConfiguration();
		}

		protected override void Dispose(bool disposing)
		{
			if (_Disposed) return;

			if (disposing)
			{
				_creditWaitStopwatch?.Stop();
				_creditWaitStopwatch = null;
			}

			base.Dispose(disposing);
		}

		#endregion Construction and Destruction

		#region Public and internal methods

		public override int ConnectStart(string deviceName, int scanTimeoutMs, int connectTimeoutMs)
		{
			resetConfiguration();
			return base.ConnectStart(deviceName, scanTimeoutMs, connectTimeoutMs);
		}

		public override void ConnectStop()
		{
			// WriteData's wait loop checks IsRunning, so stopping the stopwatch ends any wait for
			// credit at once.
			_creditWaitStopwatch?.Stop();

			base.ConnectStop();
		}
		public override async Task<int> WriteData(byte[] command)
		{
			int mtu = this._BleManager.MTU;
			// Ceiling division: 50 bytes at MTU 20 gives 2 + 1 = 3 packets of 20, 20 and 10 bytes.
			int packs = command.Length / mtu + (command.Length % mtu > 0 ? 1 : 0);

			for (int count = 0; count < packs; count++)
			{
				int startIndex = count * mtu;
				int transferLength = Math.Min(mtu, command.Length - startIndex);
				byte[] pack = new byte[transferLength];
				Array.Copy(command, startIndex, pack, 0, transferLength);

				// when the credit balance is spent already, wait until credit has been received
				_creditWaitStopwatch = Stopwatch.StartNew();

				// let CreditsForSendReceived land
				while (_Manager.CreditForSend <= 0 && _creditWaitStopwatch.IsRunning && _creditWaitStopwatch.ElapsedMilliseconds < 3000)
					System.Threading.Thread.Sleep(50);

				// Stopping the stopwatch keeps ElapsedMilliseconds fixed for the error message
				// below.
				_creditWaitStopwatch.Stop();

				if (_Manager.CreditForSend <= 0)
					throw new Exception($"Does not receive credit for send, already waited for {_creditWaitStopwatch.ElapsedMilliseconds} ms, but still credit = 0.");

				VCOM_DS($"(creditForSend={_Manager.CreditForSend})SEND:", pack, "WriteData()");

				// The credit is spent before the write, so a failed write still uses it up.
				_Manager.CreditForSend--;
				var writtenBytes = await this._BleManager.WriteData(pack, 500);

				// A zero-byte write stops the loop and returns 0, not the count already sent.
				if (writtenBytes == 0)
				{
					VCOM_W($"data pushed, no credit left: {count}", "WriteData()");
					return 0;
				}
			}

			return command.Length;
		}
		#endregion Public and internal methods

		#region Private and protected methods

		private void resetConfiguration()
		{
			_Manager.CreditForSend = 0;
			_CreditForRead = MITEVEX.BLE.Core.Constants.TIO_INITIAL_CREDITS_FOR_RECEIVE;
		}

		protected override void BleDataReceived(byte[] data)
		{
			if (_CreditForRead <= 0)
				VCOM_W($"credit should be reset for receiving, current credit = {_CreditForRead}, connected {_creditForReadPending}");

			_CreditForRead--;

			base.BleDataReceived(data);

			// A refill starts only once the balance is at or below the trigger level.
			if (_CreditForRead > MITEVEX.BLE.Core.Constants.TIO_TRIGGER_CREDITS_FOR_RECEIVE)
				return;

			if (_creditForReadPending)
				return;

			_creditForReadPending = true;

			Task.Run(() =>
			{
				try
				{
					VCOM_D($"pushing {MITEVEX.BLE.Core.Constants.TIO_INITIAL_CREDITS_FOR_RECEIVE} Credit for Read");
					var code = _Manager.WriteCredits(MITEVEX.BLE.Core.Constants.TIO_INITIAL_CREDITS_FOR_RECEIVE);
					if (code != 0)
						throw new Exception($"Failed to write Credit for Read, error {code}");

					VCOM_D($"pushed {MITEVEX.BLE.Core.Constants.TIO_INITIAL_CREDITS_FOR_RECEIVE} Credit for Read by keep alive");
					// Credits are counted only after WriteCredits returns 0. The finally block
					// clears the pending flag either way, so after a failure the next received
					// packet tries again.
					_CreditForRead += MITEVEX.BLE.Core.Constants.TIO_INITIAL_CREDITS_FOR_RECEIVE;
					return;
				}
				catch (Exception ex)
				{
					VCOM_E($"failed to send credit for Read {MITEVEX.BLE.Core.Constants.TIO_INITIAL_CREDITS_FOR_RECEIVE}", ex);
				}
				finally
				{
					_creditForReadPending = false;
				}
			});
		}

		/// <summary>
		/// CallerMemberName fills the caller with the calling method's name, so the default string
		/// is used only when no name is available.
		/// </summary>
		protected override void VCOM_DS(string message, byte[] pack = null, [CallerMemberName] string caller = "VCOM_TIOBLE_DS") => base.VCOM_DS(message, pack, caller);
		protected override void VCOM_D(string message, [CallerMemberName] string caller = "VCOM_TIOBLE_D") => base.VCOM_D(message, caller);
		protected override void VCOM_E(string message, Exception ex = null, [CallerMemberName] string caller = "VCOM_TIOBLE_E") => base.VCOM_E(message, ex, caller);
		protected override void VCOM_W(string message, [CallerMemberName] string caller = "VCOM_TIOBLE_W") => base.VCOM_D(message, caller);

		#endregion Private and protected methods
	}
}
