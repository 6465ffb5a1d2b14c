/*
 * Wraps a System.IO.Ports serial port behind IVCom, with one background polling loop doing all
 * writes and reads. ConnectStart builds and opens the port and starts Loop on the thread pool.
 * WriteData only enqueues into txQueue; Loop takes one command per pass, writes it, waits for the
 * output buffer to drain, then reads any waiting bytes, hands them to ReceivedData and restarts
 * aliveTimer. ConnectStop empties the queue, closes the port and sets it to null, which ends the
 * loop. Status changes go through the Status setter, which fires StatusChanged only when the value
 * actually differs.
 */
using MITEVEX.Utility.Core;
using MITEVEX.VCom;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;

namespace MITEVEX.VComSerial
{
    /// <summary>
    /// Boilerplate for async/await loop returned task implementation.
    /// </summary>
    [Obsolete("Experimental")]
    public class VComSerialTask : IVCom
    {
        /// <summary>
        /// Null until ConnectStart and set back to null by ConnectStop; Loop keeps running while
        /// this is non-null, so nulling it is how the loop is stopped.
        /// </summary>
        SerialPort port = null;
        /// <summary>
        /// Line settings applied in ConnectStart: 115200 baud, no parity, 8 data bits, one stop
        /// bit.
        /// </summary>
        int baudRate = 115200;
        Parity parity = Parity.None;
        int dataBits = 8;
        StopBits stopBits = StopBits.One;

        /// <summary>
        /// Backing field for Status; assigning it directly, as the constructor does, raises no
        /// StatusChanged callback.
        /// </summary>
        e_VComStatus status = e_VComStatus.Disconnected;

        /// <summary>
        /// Written by WriteData on caller threads and drained by Loop and ConnectStop, hence a
        /// concurrent queue.
        /// </summary>
        ConcurrentQueue<byte[]> txQueue = null;

        /// <summary>
        /// Sleep between loop passes; ConnectStart also waits twice this (20 ms) when an earlier
        /// loop task is still referenced.
        /// </summary>
        readonly int pollMs = 10;
        /// <summary>
        /// Set by ConnectStart and cleared in Loop's finally block when the loop exits.
        /// </summary>
        Task task = null;

        /// <summary>
        /// Restarted on each received chunk; its elapsed time drives IsAlive and IsPingable.
        /// </summary>
        Stopwatch aliveTimer = null;

        Action<e_VComStatus> statusChanged;
        Action<byte[]> receivedData;
        Action<string> deviceFound;

        string currentDevice = null;

        public VComSerialTask()
        {
            status = e_VComStatus.Disconnected;
            CurrentDevice = "";
            txQueue = new ConcurrentQueue<byte[]>();
            // Timer starts at construction, so IsAlive is true for the first connect timeout even
            // before any data arrives.
            aliveTimer = Stopwatch.StartNew();
        }

        /// <summary>
        /// List of serial ports on system.
        /// </summary>
        /// <returns></returns>
        public static string[] GetSerialPorts()
        {
            // Example: port names COM1, COM1x, COM3 give COM1, COM3, in the order GetPortNames
            // returned them.
            List<string> deduplicate = new List<string>();
            string[] raw = SerialPort.GetPortNames();

            // Strip off trailing non-digit character aka 'COM1x' -> 'COM1'.
            foreach (string raws in raw)
            {
                string pname = "";
                // Only the last character is dropped, and only when it is not a digit.
                pname = char.IsNumber(raws[raws.Length - 1]) ? raws : raws.Remove(raws.Length - 1);
                if (deduplicate.Contains(pname))
                    continue;
                deduplicate.Add(pname);
            }

            return deduplicate.ToArray();
        }

        /// <summary>
        /// Called on connection completed, status changed to disconnected.
        /// </summary>
        public void DisposeDelegate()
        {
        }

        public string Version => $"2025.07.11.-channgename...";

        /// <summary>
        /// LayerUtility looks up the connect and ping timeouts for IsAlive and IsPingable by this
        /// value.
        /// </summary>
        public e_VComLayer Layer => e_VComLayer.UART_FTDI;

        /// <summary>
        /// Connection state. see Enum.
        /// Used by StateSignal to set 'Connected' property or resolve 'NotConnected'.
        /// Error state sets 'ConnectionState' to 'NotConnected'.
        /// </summary>
        public e_VComStatus Status { get => status; set { if (status == value) return; status = value; StatusChanged?.Invoke(status); } }

        /// <summary>
        /// Callback for state.
        /// </summary>
        public Action<e_VComStatus> StatusChanged { get => statusChanged; set => statusChanged = value; }

        /// <summary>
        /// Called when at least one byte received.
        /// </summary>
        public Action<byte[]> ReceivedData { get => receivedData; set => receivedData = value; }

        /// <summary>
        /// Is port open.
        /// </summary>
        public bool IsOpen { get => port != null && port.IsOpen; }

        /// <summary>
        /// Is the device physically connected and is the loop still running?
        /// </summary>
        public bool IsAlive { get => aliveTimer != null && aliveTimer.ElapsedMilliseconds < LayerUtility.ConnectTimeoutMS(Layer); }

        /// <summary>
        /// Is the device not busy and ready for comm, only polling criteria.
        /// </summary>
        public bool IsPingable { get => IsAlive && aliveTimer.ElapsedMilliseconds > LayerUtility.PingTimeoutMS(Layer); }

        /// <summary>
        /// Port if known.
        /// </summary>
        public string PortName { get => port?.PortName ?? ""; }

        /// <summary>
        /// Used by DiscoveryTask to populate found list.
        /// </summary>
        public Action<string> DeviceFound { get => deviceFound; set => deviceFound = value; }

        /// <summary>
        /// Scan USB layer.
        /// </summary>
        /// <param name="timeoutMs"></param>
        /// <returns>0 for OK, negative for failure.</returns>
        public int ScanStart(int timeoutMs)
        {
            // Scanning and the later Disconnected are both raised within this synchronous call, so
            // listeners see two transitions before it returns.
            Status = e_VComStatus.Scanning;
            List<string> deduplicate = new List<string>();
            string[] raw = SerialPort.GetPortNames();

            // Strip off trailing non-digit character aka 'COM1x' -> 'COM1'.
            foreach (string raws in raw)
            {
                string pname = "";
                pname = char.IsNumber(raws[raws.Length - 1]) ? raws : raws.Remove(raws.Length - 1);
                if (deduplicate.Contains(pname))
                    continue;
                // Each stripped name is reported through DeviceFound as it is produced.
                DeviceFound?.Invoke(pname);
            }

            Status = e_VComStatus.Disconnected;
            return 0;
        }

        /// <summary>
        /// Force stop USB layer scan.
        /// </summary>
        public void ScanStop()
        {
            // Scanning finishes inside ScanStart, so stopping only resets the status.
            Status = e_VComStatus.Disconnected;
        }

        /// <summary>
        /// Port if known.
        /// </summary>
        public string CurrentDevice { get => currentDevice; private set => currentDevice=value; }

        public e_VComErrors Errors => e_VComErrors.ErrOK;

        public bool PrintBleSupported => true;

        /// <summary>
        /// Uses LayerUtility.COMM_TIMEOUT_WRITE_MS as the serial read and write timeout.
        /// </summary>
        public int ConnectStart(string portName, int scanTimeoutMs, int connectTimeoutMs) => ConnectStart(portName, scanTimeoutMs, connectTimeoutMs, LayerUtility.COMM_TIMEOUT_WRITE_MS);

        /// <summary>
        /// Begins async connect with timeout.
        /// </summary>
        /// <param name="portName">null for no change.</param>
        /// <param name="scanTimeoutMs">null for no change.</param>
        /// <param name="connectTimeoutMs">kill host comm stack timeout ms.  -1 for no change.</param>
        /// <param name="serialRWTimeoutMs">-1 for no change.</param>
        /// <returns>0 for ok.</returns>
        public int ConnectStart(string portName, int bogusScanTimeoutMs, int bogusConnectTimeoutMs, int serialRWTimeoutMs)
        {
            Status = e_VComStatus.Connecting;

            {
                // Recorded before opening, so it holds the requested name even if Open fails.
                CurrentDevice = portName;
                // Clearing the field first makes any earlier Loop see a null port and leave after
                // its current pass, and its finally then clears task.
                port = null;

                if (task != null)
                {
                    LogError(true, $"Previous task still running.");
                    Thread.Sleep(pollMs * 2);
                }

                port = new SerialPort(portName, baudRate, parity, dataBits, stopBits);
                // The value is assigned as given; for SerialPort, -1 means an infinite timeout.
                port.ReadTimeout = serialRWTimeoutMs;
                port.WriteTimeout = serialRWTimeoutMs;
                port.DtrEnable = true;
                port.RtsEnable = true;

                // The loop starts before Open, so reads stay gated by IsOpen until the port is
                // open.
                task = Task.Run(Loop);

                // Both handlers only log; they change no state.
                port.ErrorReceived += ErrorReceivedHandler;
                port.PinChanged += PinChangedHandler;

                // If Open throws, the exception leaves ConnectStart before Status reaches
                // Connected.
                port.Open();
            }

            Status = e_VComStatus.Connected;

            // 0 when the port reports open, otherwise 1.
            return IsOpen ? 0 : 1;
        }

        /// <summary>
        /// Loop.  Private, sync.  Called by Connect() via task.Run().
        /// </summary>
        private void Loop()
        {
            // The inner catch logs and continues after per-pass failures, so this outer catch sets
            // Errored only for exceptions that escape that handler.
            try
            {
                while (port != null)
                {
                    try
                    {
                        // At most one command per pass, so three queued commands take at least
                        // three passes of about 11 + 10 ms each, plus drain time.
                        if (!txQueue.IsEmpty)
                        {
                            if (txQueue.TryDequeue(out byte[] txCommand))
                            {
                                LogDebug(false, $"a) To write: {port?.BytesToWrite}.");
                                Write(txCommand);
                                // Polls every 2 ms until the driver's output buffer is empty, then
                                // waits 11 ms more before reading; the null-conditional guards
                                // against ConnectStop clearing the port meanwhile.
                                while (port?.BytesToWrite > 0)
                                {
                                    Thread.Sleep(2);
                                    LogDebug(false, $"b) To write: {port?.BytesToWrite}, write timeout: {port?.WriteTimeout}, read timeout: {port?.ReadTimeout}");
                                }
                                Thread.Sleep(11);
                                LogDebug(false, $"c) To write: {port?.BytesToWrite}, write timeout: {port?.WriteTimeout}, read timeout: {port?.ReadTimeout}");
                            }
                            else
                            {
                                LogError(false, $"Dequeue failed.");
                            }
                        }

                        // Sampled once per pass; null when the port is not open, and a null
                        // compares false with 0 below.
                        int? toRead = IsOpen ? port?.BytesToRead : null;
                        if (IsOpen && toRead > 0)
                        {
                            LogDebug(true, $"To read: {toRead}.");
                            // Sized from the snapshot, so one Read takes everything that was
                            // available at that moment.
                            byte[] readData = new byte[toRead.Value];
                            int? count = port?.Read(readData, 0, readData.Length);
                            LogDebug(true, $"Count: {count}, to read: {port?.BytesToRead}.", readData);
                            // Any received data counts as a sign of life for IsAlive and
                            // IsPingable.
                            aliveTimer.Restart();
                            // The callback runs on the loop's thread-pool thread, and polling does
                            // not resume until it returns.
                            ReceivedData?.Invoke(readData);
                            LogDebug(true, $"Received.");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Write failures rethrown by Write, read errors or a port closed mid-pass
                        // are logged here, and the loop continues.
                        LogError(true, $"Loop", ex: ex);
                    }

                    // No sleep once the port is null, so the loop exits at once.
                    if (port != null)
                        Thread.Sleep(pollMs);
                }
            }
            catch (Exception ex)
            {
                LogError(true, $"Error in loop task, polling aborted Status {Status}", ex: ex);
                Status = e_VComStatus.Errored;
            }
            finally
            {
                // Port may be null.
                task = null;
                // With task cleared above, the next ConnectStart sees no earlier loop.
                LogDebug(true, $"Task stopped.");
            }
        }

        /// <summary>
        /// Wrapper enque until tasks are fully established in embedded ver.
        /// </summary>
        /// <param name="cmd"></param>
        public Task<int> WriteData(byte[] cmd)
        {
            txQueue.Enqueue(cmd);
            // Completes at once with the command length, before anything has been sent.
            return Task.FromResult(cmd.Length);
        }

        /// <summary>
        /// Stop task.
        /// </summary>
        public void ConnectStop()
        {
            try
            {
                // The queue is emptied first so the loop finds no pending commands to write while
                // the port closes.
                LogDebug(true, $"Begin");

                while (true)
                {
                    if (txQueue.IsEmpty)
                        break;
                    if (txQueue.TryDequeue(out byte[] txCommand))
                    {
                        LogDebug(true, $"Discarded queued command.", txCommand);
                    }
                    else
                    {
                        LogError(true, $"Dequeue failed.");
                        // A failed TryDequeue on a non-empty queue means Loop took the item first;
                        // retry after 10 ms.
                        Thread.Sleep(10);
                    }
                }

                if (port != null)
                {
                    LogDebug(true, $"IsOpen: {IsOpen}");
                    // Close and Dispose run only when the port is open; a closed port is just
                    // released.
                    if (port.IsOpen)
                    {
                        LogDebug(true, $"Begin close {PortName}");
                        port.Close();
                        LogDebug(true, $"End close {PortName}");
                        port.Dispose();
                        LogDebug(true, $"Closed {PortName}");
                    }
                    // For these 200 ms the port stays non-null but closed, so Loop keeps passing
                    // without reading; nulling it then ends the loop.
                    Thread.Sleep(200);
                    port = null;
                }
            }
            catch (IOException ex)
            {
                // Exceptions are logged and swallowed; the finally block still sets Disconnected,
                // and the port field stays set if Close threw.
                LogError(true, $"", ex: ex);
                return;
            }
            catch (Exception ex)
            {
                LogError(true, $"SerialPortTask.Stop()", ex: ex);
                return;
            }
            finally
            {
                // Runs on every exit path, including both catch blocks.
                Status = e_VComStatus.Disconnected;
            }
        }

        public void ClearBuffer()
        {
            // Does nothing when no port exists or no bytes are waiting; otherwise it discards the
            // driver's input buffer.
            int? count = port?.BytesToRead;
            if (count > 0)
            {
                LogError(true, $"Clear count {count}");
                port?.DiscardInBuffer();
            }
        }

        /// <summary>
        /// Error events are only logged; status and the loop are unaffected.
        /// </summary>
        private void ErrorReceivedHandler(object sender, SerialErrorReceivedEventArgs args)
        {
            LogError(true, $"Com received error {args.EventType}");
        }

        private void PinChangedHandler(object sender, SerialPinChangedEventArgs args)
        {
            LogError(true, $"Com received pin {args.EventType}");
        }

        private void Write(byte[] cmd)
        {
            // Measures how long the write blocked, for the log messages below.
            Stopwatch writeTimer = Stopwatch.StartNew();

            try
            {
                // Blocks for up to WriteTimeout; both catch blocks log the elapsed time and
                // rethrow, so Loop's inner catch sees the failure.
                port.Write(cmd, 0, cmd.Length);
            }
            catch (System.IO.IOException ex)
            {
                LogError(false, $"Write timeout, port {port?.WriteTimeout}ms, {(int)writeTimer.ElapsedMilliseconds}ms: {ex.Message}", cmd);
                throw;
            }
            catch (Exception ex)
            {
                LogError(false, $"Unexpected error Write, {(int)writeTimer.ElapsedMilliseconds}ms", cmd, ex);
                throw;
            }
        }

        private void LogVerbose(bool showCaller, string fmt, byte[] ba = null)
        {
            // Each line starts with the port name padded to 7 characters and a level tag, plus ">
            // " when showCaller is set; the byte array is passed to Logger.DS as is.
            Logger.DS($"{PortName.PadRight(7)}| Verbose| {(showCaller ? "> " : "  ")}{fmt}", ba);
        }

        private void LogDebug(bool showCaller, string fmt, byte[] ba = null)
        {
            Logger.DS($"{PortName.PadRight(7)}| Debug  | {(showCaller ? "> " : "  ")}{fmt}", ba);
        }

        private void LogError(bool showCaller, string fmt, byte[] ba = null, Exception ex = null)
        {
            // Same layout as the other log helpers, sent to Logger.ES with the optional exception.
            Logger.ES($"{PortName.PadRight(7)}| Error  | {(showCaller ? "> " : "  ")}{fmt}", ba, ex);
        }
    }
}
