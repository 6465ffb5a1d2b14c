/*
 * Stands in for a BLE manager so the UI can run without hardware. Scanning and connecting are
 * simulated by thread-pool tasks that report device names through DeviceFound and move Status
 * along after fixed delays. Each status change goes through the private Status setter, which logs
 * it and raises StatusChanged. Writes return 0 and do nothing, and the ReceivedData,
 * CreditsForSendReceived and MtuReceived callbacks are stored but never invoked here.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using MITEVEX.Utility.Core;

namespace EVVARIO.MockupUI
{
    // BLE Manager to mockup all application UI flow and debug
    public class BLEManagerMock : MITEVEX.BLE.Core.IBleManager
    {

        public BLEManagerMock()
        {
            this.Status = MITEVEX.BLE.Core.e_BLEStatus.Ini_ok;
        }

        #region Public

        public void DisposeDelegate()
        {
            return;
        }

        public string Version
        {
            get
            {
                return "0.0.0.1";
            }
        }

        public MITEVEX.BLE.Core.e_BLEStatus Status
        {
            get
            {
                return _status;
            }
            private set
            {
                // The equality check stops an unchanged status, such as ScanStop while already at
                // Ini_ok, from logging or notifying again.
                if (_status != value)
                {
                    _status = value;
                    // CallerMemberName supplies "Status" here, so entries read like "Status:
                    // Connected".
                    Log(_status.ToString());
                    // ScanStart and ConnectStart finish on thread-pool tasks, so this callback can
                    // also fire on a background thread.
                    StatusChanged?.Invoke(_status);
                }
            }
        }

        public MITEVEX.BLE.Core.e_BLEErrors Errors
        {
            get
            {
                return MITEVEX.BLE.Core.e_BLEErrors.OK;
            }
        }

        public Action<string> DeviceFound
        {
            get
            {
                return _deviceFound;
            }
            set
            {
                _deviceFound = value;
            }
        }



        public string CurrentDevice
        {
            get
            {
                return _currentDevice;
            }
        }

        /// <summary>
        /// timeoutMs is ignored. The call returns 0 at once, and the simulated scan then takes
        /// about 1.5 s.
        /// </summary>
        public int ScanStart(int timeoutMs)
        {
            this.Status = MITEVEX.BLE.Core.e_BLEStatus.Starting_Scan;
            Task.Run(() => scanDone());
            return 0;
        }

        /// <summary>
        /// This only resets Status. The task started by ScanStart keeps running, still reports its
        /// devices, and sets Ini_ok again when it ends.
        /// </summary>
        public void ScanStop()
        {
            this.Status = MITEVEX.BLE.Core.e_BLEStatus.Ini_ok;
        }

        /// <summary>
        /// Both timeouts are ignored. The name is stored at once, so CurrentDevice returns it
        /// before Connected is reported.
        /// </summary>
        public int ConnectStart(string deviceName, int scanTimeoutMs, int connectTimeoutMs)
        {
            this.Status = MITEVEX.BLE.Core.e_BLEStatus.Starting_Connection;
            _currentDevice = deviceName;
            Task.Run(() => connectionDone());
            return 0;
        }

        /// <summary>
        /// This does not stop a pending connectionDone task, which still sets Connected once its 3
        /// s delay ends.
        /// </summary>
        public void ConnectStop()
        {
            this.Status = MITEVEX.BLE.Core.e_BLEStatus.Ini_ok;
        }

        public int MTU
        {
            get
            {
                return 20;
            }
        }

        public Action<MITEVEX.BLE.Core.e_BLEStatus> StatusChanged
        {
            get
            {
                return _StatusChanged;
            }
            set
            {
                _StatusChanged = value;
            }
        }

        public Action<byte[]> ReceivedData
        {
            get { return _ReceivedData;  }
            set { _ReceivedData = value; }
        }

        public Action<byte> CreditsForSendReceived
        {
            get { return _CreditsForSendReceived; }
            set { _CreditsForSendReceived = value; }
        }

        public Action<int> MtuReceived
        {
            get { return _MtuReceived; }
            set { _MtuReceived = value; }
        }

        public bool IsEnabledDebug
        {
            get
            {
                return true;
            }
        }

        public MITEVEX.BLE.Core.e_BleFeatureSupport Features
        {
            get
            {
                return MITEVEX.BLE.Core.e_BleFeatureSupport.NEW_API;
            }
        }

        /// <summary>
        /// Completes at once with 0 and ignores the bytes and the timeout.
        /// </summary>
        public Task<int> WriteData(byte[] data, int timeout = 500)
        {
            return Task.FromResult(0);
        }

        public int WriteCredits (byte credits)
        {
            return 0;
        }

        public int WriteMTU(int mtu)
        {
            return 0;
        }

        /// <summary>
        /// The method is not async, so the exception is thrown at the call rather than through the
        /// returned task.
        /// </summary>
        public Task<byte> ModbusAddressRead(int timeout = 500)
        {
            throw new NotSupportedException();
        }
        #endregion


        #region Private

        #region Private Fields
        private MITEVEX.BLE.Core.e_BLEStatus _status;
        private string _currentDevice;
        private Action<string> _deviceFound;
        private Action<MITEVEX.BLE.Core.e_BLEStatus> _StatusChanged;
        Action<byte[]> _ReceivedData;
        Action<byte> _CreditsForSendReceived;
        Action<int> _MtuReceived;
        #endregion

        #region Private Methods
        /// <summary>
        /// Makes three DeviceFound calls 500 ms apart, the last with an empty name, then returns
        /// Status to Ini_ok. If the callback is set to null during the scan, the remaining reports
        /// are skipped.
        /// </summary>
        private void scanDone()
        {
            Thread.Sleep(500);
            if (this.DeviceFound != null)
            {
                this.DeviceFound("BLE Device 2");
            }

            Thread.Sleep(500);
            if (this.DeviceFound != null)
            {
                this.DeviceFound("Device BLE 1");
            }

            Thread.Sleep(500);
            if (this.DeviceFound != null)
            {
                this.DeviceFound("");
            }

            this.Status = MITEVEX.BLE.Core.e_BLEStatus.Ini_ok;
        }

        /// <summary>
        /// Blocks its pool thread for 3 s and then reports Connected. There is no failure path.
        /// </summary>
        private void connectionDone()
        {
            Thread.Sleep(3000);
            this.Status =  MITEVEX.BLE.Core.e_BLEStatus.Connected;
        }
        #endregion
        #region IBleManager Logs
        /// <summary>
        /// The text is prefixed with the caller's member name and logged under the "BLEManagerMock"
        /// tag.
        /// </summary>
        void Log(string text, [CallerMemberName] String funcName = "BLE")
        {
            Logger.D(funcName + ": " + text, "BLEManagerMock");
        }

        void LogError(string text, Exception exception = null, [CallerMemberName] String funcName = "BLE")
        {

            Logger.E(funcName + ": " + text, exception, "BLEManagerMock");
        }
        #endregion
        #endregion

    }
}
