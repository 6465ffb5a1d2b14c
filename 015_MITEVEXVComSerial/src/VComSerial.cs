/*
 * Wraps a System.IO.Ports serial port behind the IVCom interface so callers can list ports, open
 * one, write bytes and receive framed packets through callbacks. ConnectStart builds and opens the
 * port and hooks DataReceived, WriteData sends synchronously, and ConnectStop closes and releases
 * the port. The port, the receive buffer and the connection timestamp are shared between caller
 * threads and the port's event thread, so every operation on them runs under one lock through
 * SafeLocker. Incoming bytes accumulate until the buffer ends in two zero bytes, and then the
 * whole buffer goes to ReceivedData. Each status change is pushed to StatusChanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;

using MITEVEX.Utility.Core;
using MITEVEX.VCom;
using static MITEVEX.Utility.Core.Utility;

namespace MITEVEX.VComSerial
{
    public class VComSerial : IVCom
    {
        private SerialPort _serialPort; //the serial port object
        private int _baudRate = 115200; //communications speed
        private Parity _parity = Parity.None; //for error detection
        private int _dataBits = 8; //serial data bits per frame
        private StopBits _stopBits = StopBits.One; //serial data stop bits

        /// <summary>
        /// Shared by connect, write, clear, close and receive handling, so port access and the
        /// _readBytes buffer are serialized between caller threads and the serial event thread.
        /// </summary>
        private readonly object _lock = new object();

        private e_VComStatus _status;

        private Action<e_VComStatus> _statusChangedAction;
        private Action<byte[]> _receivedAction;
        private Action<string> _deviceFoundAction;
        private string _currentDevice;

        /// <summary>
        /// Measures time since construction or since the last successful read, because
        /// SerialDataReceived restarts it; IsAlive and IsPingable derive from it.
        /// </summary>
        private Stopwatch _connectTS;

        /// <summary>
        /// Holds the bytes received so far; it grows on each read and is emptied when a packet is
        /// delivered or the buffer is cleared.
        /// </summary>
        private byte[] _readBytes;
        private bool _dtr;
        private bool _rts;

        public VComSerial()
        {
            _status = e_VComStatus.Discnct;
            _readBytes = new byte[] { };
            CurrentDevice = "";
            _connectTS = Stopwatch.StartNew();
            // DTR and RTS default to enabled; the second constructor overrides both after this one
            // runs.
            _rts = _dtr = true;
        }
        public VComSerial(bool dtr, bool rts):this()
        {
            _dtr = dtr;
            _rts = rts;
        }

        #region VCom
		// VCom
		public static string[] GetSerialPorts()
		{
			List<string> serialPorts = new List<string>();
			foreach (string serialPort in SerialPort.GetPortNames())
			{
				// A port name whose last character isn't a digit loses that character, e.g.
				// "COM3x" becomes "COM3", and duplicates produced this way are listed once.
				string port = char.IsNumber(serialPort[serialPort.Length - 1]) ? serialPort
					: serialPort.Remove(serialPort.Length - 1);
				if (!serialPorts.Contains(port))
					serialPorts.Add(port);
			}
			return serialPorts.ToArray();
		}
        public void DisposeDelegate()
        {
        }
        public string Version => nameof(VComSerial) + @" 1.0.0.0";
        public e_VComLayer Layer => e_VComLayer.HWSerial;

        public e_VComStatus Status
        {
            get { return _status; }
			set
			{
				// The callback fires only on a real change, so assigning the same status twice
				// notifies once.
				if (_status == value)
					return;
				_status = value;
				_statusChangedAction?.Invoke(_status);
			}
        }

        public Action<e_VComStatus> StatusChanged
        {
            get { return _statusChangedAction; }
            set { _statusChangedAction = value; }
        }
		public Action<byte[]> ReceivedData
		{
			get { return _receivedAction; }
			set { _receivedAction = value; }
		}

        public bool IsOpen => _serialPort != null && _serialPort.IsOpen;
        /// <summary>
        /// True while the elapsed time is under the layer's connect timeout; received data keeps it
        /// true by restarting the stopwatch.
        /// </summary>
        public bool IsAlive => _connectTS != null && _connectTS.ElapsedMilliseconds < LayerUtility.ConnectTimeoutMS(Layer);
        /// <summary>
        /// True when the link is still alive but has been silent longer than the ping timeout, i.e.
        /// between the ping and connect thresholds.
        /// </summary>
        public bool IsPingable => IsAlive && _connectTS.ElapsedMilliseconds > LayerUtility.PingTimeoutMS(Layer);
        public string PortName => _serialPort == null ? "" : _serialPort.PortName;

        public Action<string> DeviceFound
        {
            get { return _deviceFoundAction; }
            set { _deviceFoundAction = value; }
        }

        public int ScanStart(int timeoutMs)
        {
			// Runs synchronously: each distinct normalized port name is reported once through
			// DeviceFound, then the status returns to disconnected and 0 is returned.
			Status = e_VComStatus.Scanng; // ScanStart

			List<string> serialPorts = new List<string>();
			foreach (string serialPort in SerialPort.GetPortNames())
			{
				string port = char.IsNumber(serialPort[serialPort.Length - 1]) ? serialPort
					: serialPort.Remove(serialPort.Length - 1);
				if (!serialPorts.Contains(port))
				{
					serialPorts.Add(port);
					if (DeviceFound != null)
						DeviceFound(port);
				}
			}
			Status = e_VComStatus.Discnct; //ScanStart
            return 0;
        }

        public void ScanStop()
        {
            Status = e_VComStatus.Discnct;
        }

        public string CurrentDevice { get => _currentDevice; private set => _currentDevice = value; }
        public e_VComErrors Errors => e_VComErrors.NO_ERROR;
        public bool PrintBleSupported => true;

        public int ConnectStart(string portName, int scanTimeoutMs, int connectTimeoutMs) => ConnectStart(portName, scanTimeoutMs, connectTimeoutMs, LayerUtility.COMM_TIMEOUT_WRITE_MS);

        public int ConnectStart(string portName, int bogusScanTimeoutMs, int bogusConnectTimeoutMs, int serialPortRWTimeoutMs)
        {
            Status = e_VComStatus.Connng; //start
            CurrentDevice = portName;

            // Returns 0 when the port opened, 1 when SafeLocker succeeded but the port isn't open,
            // and 2 with PortClsd status when SafeLocker returns false.
            if (SafeLocker(_lock, 3000, () => {
                var sp = new SerialPort(portName, _baudRate, _parity, _dataBits, _stopBits);
                sp.DtrEnable = _dtr;
                sp.RtsEnable = _rts;
                sp.ReadTimeout = serialPortRWTimeoutMs;
                sp.WriteTimeout = serialPortRWTimeoutMs;
                _serialPort = sp;

                LogSerialOpen(true, string.Format("Serial port {0} Open, baudrate {1}", PortName, _baudRate));
                // Finalization of the port and its base stream is suppressed while connected;
                // CloseSerialDevice re-registers both before closing.
                GC.SuppressFinalize(_serialPort);
                _serialPort.Open();

                // The handler is attached after Open, and it runs on the port's event thread and
                // competes for the same _lock.
                _serialPort.DataReceived += new SerialDataReceivedEventHandler(DataReceived);

                GC.SuppressFinalize(_serialPort.BaseStream);
            }) == true)
            {
                Status = e_VComStatus.Connctd; //connect
                return IsOpen ? 0 : 1;
            }
            else
            {  //connection failed
                LogSerialError(true, "Error; port already in use");
                Status = e_VComStatus.PortClsd;
                return 2;
            }
        }
        /// <summary>
        /// The write is synchronous under the lock with a 30 s wait; the returned task is already
        /// complete and holds cmd.Length, while write exceptions are logged and rethrown and a lock
        /// failure throws.
        /// </summary>
        public Task<int> WriteData(byte[] cmd)
        {
            Stopwatch ts = Stopwatch.StartNew();
                if (SafeLocker(_lock, 30000, () =>
                {
                    try
                    {
                        _serialPort.Write(cmd, 0, cmd.Length);
                    }
                    catch (IOException io)
                    {
                        LogSerialError(false, "Serial port write, WriteTimeout: " + _serialPort?.WriteTimeout + "ms, actual: " + (int)ts.ElapsedMilliseconds + "ms, " + io.Message, cmd);
                        throw;
                    }
                    catch (Exception ex)
                    {
                        LogSerialError(false, "Serial port write error, after " + (int)ts.ElapsedMilliseconds + "ms", cmd, ex);
                        throw;
                    }
                }) == false) throw new Exception("_lock error in WriteData");
            return Task.FromResult(cmd.Length);
        }
        public void ClearBuffer()
        {
			// Failure to get the lock is only logged, so the buffer may be left as it was.
			if (SafeLocker(_lock, 3000, () => SPDiscard()) == false)
				LogSerialError(true, "_lock error in ClearBuffer");
        }

        public void ConnectStop()
        {
            try
            {
                LogSerial(true, "Serial port disconnecting.");
                if (SafeLocker(_lock, 3000, () => CloseSerialDevice()) == false)
                    throw new Exception("_lock error in ConnectStop");
            }
            catch (IOException io)
            {
                LogSerialError(true, "Error; Couldn't DISCONNECT port; No IO exception.", null, io);
            }
            catch (Exception ex)
            {
                LogSerialError(true, "Error; Write to serial port error.", null, ex);
            }
            finally {
                // Runs after any outcome, so the status ends as disconnected even if closing
                // failed.
                Status = e_VComStatus.Discnct;
				}
        }
        #endregion

        //incoming bytes handler
        private void DataReceived(Object sender, SerialDataReceivedEventArgs e)
        {
            // Called on the serial event thread; if the lock can't be had, this notification is
            // logged and its bytes stay in the port until the next event.
            if (SafeLocker(_lock, 3000, () => SerialDataReceived()) == false)
                LogSerialError(true, "_lock error in DataReceived");
        }

        private void LogSerialOpen(bool info, string message, byte[] b = null)
        {
            var msg = PortName.PadRight(7) + "Rx, " + (info ? "INFO" : "ERROR") + ": " + message;
            Logger.DS(msg, b);
        }

        private void LogSerial(bool info, string message, byte[] b = null)
        {
            var msg = PortName.PadRight(7) + "Rx; " + (info ? "INFO" : "ERROR") + ": " + message;
            Logger.DS(msg, b);
        }

        private void LogSerialError(bool info, string message, byte[] b = null, Exception e = null)
        {
            var msg = PortName.PadRight(7) + "Rx, " + (info ? "INFO" : "ERROR") + ": " + message;
            Logger.ES(msg, b, e);
        }

        #region Serial Manipulators
        private void SPDiscard()
        {
            int? bytesToRead = null;
            // bytesToRead stays null when there is no open port or nothing pending, and the null >
            // 0 comparison below is false, so nothing is discarded.
            if (_serialPort != null && _serialPort.IsOpen && _serialPort.BytesToRead > 0)
                bytesToRead = _serialPort.BytesToRead;
            if (bytesToRead > 0)
            {
                LogSerialError(true, "discarding " + bytesToRead);
                _serialPort.DiscardInBuffer();
            }
            // The partial packet is dropped too, so the next packet starts from an empty buffer.
            Array.Resize(ref _readBytes, 0);
        }

        private void CloseSerialDevice()
        {
            if (_serialPort == null)
                return;
            LogSerial(true, "Port is open = " + IsOpen);
            var serialPort = _serialPort;
            bool lockTaken = false;
            try
            {
                // Locks on the port object itself in addition to _lock held by the caller.
                Monitor.Enter(serialPort, ref lockTaken);
                if (_serialPort.IsOpen)
                {
                    LogSerial(true, "Serial port closing: " + PortName);
                    GC.ReRegisterForFinalize(_serialPort.BaseStream);
                    _serialPort.Close();
                    LogSerial(true, "Serial port closed: " + PortName);
                    _serialPort.Dispose();
                    LogSerial(true, "Serial port disposed: " + PortName);
                    GC.ReRegisterForFinalize(_serialPort);
                }
            }
            finally
            {
                if (lockTaken) Monitor.Exit(serialPort);
            }
            // The 200 ms wait happens before the field is cleared, and since ConnectStop calls
            // this inside SafeLocker, other locked operations wait as well.
            Thread.Sleep(200); //give time for the device to go away
            _serialPort = null;
        }

        private void SerialDataReceived()
        {
            if (!IsOpen) return;

            int numBytes = _serialPort.BytesToRead;
            if (numBytes <= 0) return;

            // New bytes are appended after those already held, growing the buffer by the count
            // pending in the port.
            int position = _readBytes.Length;
            int count = _serialPort.BytesToRead;
            Array.Resize(ref _readBytes, position + count);
            int bytesRead = _serialPort.Read(_readBytes, position, count);

            LogSerial(true, "Serial read; " + bytesRead
                + " bytes read, " + _serialPort.BytesToRead + " bytes to read", _readBytes);
            // Any received data counts as activity, resetting the IsAlive and IsPingable timing.
            _connectTS.Restart();

            //got a packet?
            position = _readBytes.Length;
            // A packet ends with two zero bytes, e.g. holding [0x41, 0x00] and then reading [0x00]
            // gives three bytes ending in two zeros, which are delivered whole, terminators
            // included.
            if (position >= 2 && _readBytes[position - 1] == 0x00 && _readBytes[position - 2] == 0x00)
            {
                if (_receivedAction != null)
                    _receivedAction(_readBytes);
                // Array.Resize assigns a new empty array to the field, so the array handed to the
                // callback keeps its contents.
                Array.Resize(ref _readBytes, 0);
                return;
            }
            LogSerial(true, "Expected two null ending bytes, but got one.");
        }
        #endregion
    }
}
