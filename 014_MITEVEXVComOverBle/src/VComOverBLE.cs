/*
 * Adapts an IBleManager to the IVCom interface. It registers its own handlers as the manager's
 * status and data callbacks. Incoming BLE notifications are reassembled into frames ending in two
 * consecutive 0x00 bytes, and outgoing commands are split into MTU-sized chunks with pauses and
 * retries between writes. Received bytes collect in _RxFrame under a lock until a frame is
 * complete, while two stopwatches track link health: one restarts on any received bytes, the other
 * only when a whole frame is delivered. Derived classes such as VComGrpcOverBLE override Layer,
 * which changes the timeouts used by IsAlive and IsPingable.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using MITEVEX.BLE.Core;
using MITEVEX.Utility.Core;
using MITEVEX.VCom;

namespace MITEVEX.VComOverBle
{
    /// <summary>
    /// VCom over BLE 传输基础层
    /// 
    /// 数据封包格式： 0x00 数据0x00
    /// </summary>
    public class VComOverBLE : IVCom
    {
        /// <summary>
        /// Static, so every instance of this class and its subclasses serializes receiving and
        /// ClearBuffer on the same lock.
        /// </summary>
        protected static object _RxFrameLocker = new object();
        protected IBleManager _BleManager;
        /// <summary>
        /// Bytes of the frame being assembled, which can span several notifications until the 0x00
        /// 0x00 terminator arrives.
        /// </summary>
        protected byte[] _RxFrame;
        protected Stopwatch _KeepAliveTimer;
        protected Stopwatch _PingableTimer;
        /// <summary>
        /// Counts write attempts for the current chunk; it is reset to 1 at the start of each
        /// WriteData call and after each successful chunk.
        /// </summary>
        byte _MtuDownCount;
        /// <summary>
        /// Multiplier on the pause between chunks, kept from 1 to 3; it is only raised on write
        /// failures and keeps its value across WriteData calls.
        /// </summary>
        byte _WriteSleepScale = 1;

        public VComOverBLE(IBleManager bleManager)
        {
            _BleManager = bleManager;
            // Plain assignment, so any handlers previously set on the manager are replaced by this
            // instance's.
            _BleManager.StatusChanged = new Action<e_BLEStatus>(BleStatusChanged);
            _BleManager.ReceivedData = new Action<byte[]>(BleDataReceived);

            _RxFrame = new byte[] { };
            _KeepAliveTimer = Stopwatch.StartNew();
            _PingableTimer = Stopwatch.StartNew();
        }

        protected bool _Disposed = false;
        public void Dispose()
        {
            VCOM_D("!!!!!!!!!!!!!! >>>  DISPOSING  <<<", "0C2A63D8-2013-41E0-8B46-29B6AAAE5DDD");
            Dispose(true);

            // Suppress finalization.
            GC.SuppressFinalize(this);
        }

        // Protected implementation of Dispose pattern.
        protected virtual void Dispose(bool disposing)
        {
            if (_Disposed)
                return;

            if (disposing)
            {
                try
                {
                    VCOM_D("Disposing", "8E8A5E09-6B7A-40B9-9FE4-BFD8A5C459EA");
                    if (_BleManager != null)
                    {
                        _BleManager.StatusChanged -= BleStatusChanged;
                        _BleManager.ReceivedData -= BleDataReceived;
                        _BleManager?.DisposeDelegate();
                        _BleManager = null;
                    }

                    Array.Resize<byte>(ref _RxFrame, 0);
                    _RxFrame = null;
                    _KeepAliveTimer?.Stop();
                    _KeepAliveTimer = null;
                    _PingableTimer?.Stop();
                    _PingableTimer = null;
                }
                catch (Exception eX)
                {
                    VCOM_E("Dispose", eX, "233DDE9C-7052-4EA0-9E3C-47FE59E6B142");
                }
            }

            // Set even when disposing is false or cleanup threw, so later calls return at the
            // guard above.
            _Disposed = true;
        }

        ~VComOverBLE()
        {
            // With disposing false nothing is released here; only the disposed flag is set.
            Dispose(false);
        }

        public void DisposeDelegate()
        {
            Dispose();
        }
        #region IVCom 成员（暴露接口）

        public string Version { get { return _BleManager?.Version ?? ""; } }

        public virtual e_VComLayer Layer { get { return e_VComLayer.edgeBt; } }

        /// <summary>
        /// The byte casts rely on e_BLEStatus and e_VComStatus sharing numeric values; with no
        /// manager the status reads as value 0.
        /// </summary>
        public e_VComStatus Status { get { return (e_VComStatus)(byte)(_BleManager?.Status ?? 0); } }

        public e_VComErrors Errors { get { return (e_VComErrors)(byte)(_BleManager?.Errors ?? 0); } }

        public Action<e_VComStatus> StatusChanged { get; set; }
        public bool IsOpen { get { return Status == e_VComStatus.eConnected; } }

        /// <summary>
        /// The keep-alive timer restarts only when a complete frame is delivered, so the link
        /// counts as alive while the last frame is newer than the layer's connect timeout; after
        /// disposal the null timer makes this false.
        /// </summary>
        public bool IsAlive { get => _KeepAliveTimer != null && _KeepAliveTimer.ElapsedMilliseconds < LayerUtility.ConnectTimeoutMS(Layer); }

        /// <summary>
        /// True when the link is alive but no bytes at all have arrived for longer than the layer's
        /// ping timeout; IsAlive is checked first, which also keeps the null timer from being read
        /// after disposal.
        /// </summary>
        public bool IsPingable { get => IsAlive && _PingableTimer.ElapsedMilliseconds > LayerUtility.PingTimeoutMS(Layer); }

        public Action<string> DeviceFound { get { return _BleManager?.DeviceFound; } set { if (_BleManager != null) _BleManager.DeviceFound = value; } }

        public string CurrentDevice { get { return _BleManager?.CurrentDevice ?? ""; } }

        public int ScanStart(int timeoutMs)
        {
            return _BleManager.ScanStart(timeoutMs);
        }

        public void ScanStop()
        {
            _BleManager.ScanStop();
        }

        public virtual int ConnectStart(string deviceName, int scanTimeoutMs, int connectTimeoutMs)
        {
            return _BleManager.ConnectStart(deviceName, scanTimeoutMs, connectTimeoutMs);
        }

        public virtual void ConnectStop()
        {
            _BleManager.ConnectStop();
        }

        public virtual async Task<int> WriteData(byte[] command)
        {
            _MtuDownCount = 1;
            var mtu = _BleManager.MTU;

            // Ceiling division: a 50-byte command with MTU 20 gives 2 + 1 = 3 chunks, at offsets
            // 0, 20 and 40 with lengths 20, 20 and 10. An empty command gives 0 chunks and returns
            // 0.
            var totalChunks = command.Length / mtu + (command.Length % mtu > 0 ? 1 : 0);
            var logMsg = $"mtu={mtu}, total={totalChunks}";
            // Base pause in milliseconds between chunks; it is raised to 200 when the version
            // string contains "-HL", then multiplied by _WriteSleepScale.
            var writeSleepScale = 50;
            if (Version.Contains("-HL"))
                writeSleepScale = 200;

            for (int chunkCounter = 0; chunkCounter < totalChunks; chunkCounter++)
            {
                var chunkStart = chunkCounter * mtu;
                var chunkLength = Math.Min(mtu, command.Length - chunkStart);
                var chunkBuffer = new byte[chunkLength];
                Array.Copy(command, chunkStart, chunkBuffer, 0, chunkLength);

                var bytesSent = await _BleManager.WriteData(chunkBuffer, 500);

                logMsg += $"\r\n    {chunkCounter}: at={chunkStart}, chunkLen={chunkLength}, ret={bytesSent}";
                Array.Resize<byte>(ref chunkBuffer, 0);
                chunkBuffer = null;

                #region 发送失败处理
                // A return of 0 counts as a failed write. Each chunk gets three attempts: the
                // counter goes from 1 to 2 to 3 on retries, and the third failure returns 0 for
                // the whole command, with earlier chunks already sent.
                if (bytesSent == 0)
                {
                    if (_MtuDownCount < 3)
                    {
                        _MtuDownCount += 1;
                        if (_WriteSleepScale < 3)
                            _WriteSleepScale += 1;
                        VCOM_W($"WRITE FAIL, reset chunkCounter={chunkCounter}, _MtuDownCount={_MtuDownCount}, _WriteSleepScale={_WriteSleepScale}");
                        // Decrementing lets the loop's increment land on the same chunk again.
                        chunkCounter--;
                    }
                    else
                    {
                        VCOM_W($"WRITE FAIL, BREAK; chunkCounter={chunkCounter}, `{logMsg}");
                        return 0;
                    }
                }
                else
                    _MtuDownCount = 1;
                #endregion

                // BLE is such a shitty service, so we need to wait a bit...
                if (chunkCounter < totalChunks - 1)
                {
                    // The check above runs after any retry decrement, so a retried chunk, even the
                    // last one, is also preceded by this pause; for example, base 50 with scale 2
                    // sleeps 100 ms. Thread.Sleep blocks the calling thread rather than yielding.
                    var writeSleep = writeSleepScale * _WriteSleepScale;
                    logMsg += $"\r\n    > sleep={writeSleep}";
                    System.Threading.Thread.Sleep(writeSleep);
                }
                chunkBuffer = null;
            }
            // Chunk details are logged only for multi-chunk commands; the third argument fills the
            // caller slot of VCOM_DS.
            if (totalChunks > 1)
                VCOM_DS(logMsg, null, "0FBC3822-5E8D-48A7-B080-CF11B6B24483");
            // Success reports the full command length, not the sum of the per-chunk results.
            return command.Length;
        }

        public Action<byte[]> ReceivedData { get; set; }

        /// <summary>
        /// True only when every bit of the Print flag is set in the manager's features.
        /// </summary>
        public bool PrintBleSupported { get { return (_BleManager.Features & e_BleFeatureSupport.Print) == e_BleFeatureSupport.Print; } }

        public void ClearBuffer()
        {
            // The buffer is emptied only if the lock is obtained within 100 ms; otherwise a
            // warning is logged.
            if (!SafeLock(_RxFrameLocker, 100, () => Array.Resize<byte>(ref _RxFrame, 0)))
                VCOM_W("ClearBuffer");
        }
        #endregion

        #region IVCom 成员（处理底层通信状态 & 数据）

        protected void BleStatusChanged(e_BLEStatus bleStatus)
        {
            StatusChanged?.Invoke((e_VComStatus)(byte)bleStatus);
        }

        /// <summary>
        /// 继承C#的方式多次重写方法会相互冲突：先实现的会被覆盖
        /// 1. 基础BLE层 baseBLE:      按0x00 分包，按0x00结束
        /// 2. 指令1 VCom:             按0xFF 分包，按0xFF分隔，按0xFEFF结束；必需是：0xAA...0xAA/0xA5A5/0xEEA5 
        /// 3. 指令2 graph protobuf VCom：      ...0xLL 0xLL 0xCC cmd data...
        /// 平层设计拦截：避免出现多重继承的失控，每层的设计职责要明确；
        /// 为分层实现，从上到下依次拦截重写（拦截实现，传递方式不明确）
        /// case 1 BLE拦截了所有的数据，Vcom只能重写收到整包的方法
        /// </summary>
        protected virtual void BleDataReceived(byte[] data)
        {
            // The whole reassembly runs under the shared lock with a 100 ms wait; when SafeLock
            // returns false, a warning is logged.
            if (!SafeLock(_RxFrameLocker, 100,
                () =>
                {
                    if (data?.Length > 0)
                    {                        
                        int length = data.Length;
                        // Any non-empty notification counts as traffic for IsPingable, even if no
                        // frame completes.
                        _PingableTimer.Restart();
                        VCOM_D($"Layer.BLE addLen={length}, _RxFrame.Len={_RxFrame.Length}", "017D2C7C-124F-43DA-970A-5B555FF8440D");

                        // Notation 方案
                        if (length == 1)
                        {
                            // The byte is appended and the tail of the whole buffer is checked, so
                            // a terminator whose second 0x00 arrives alone still completes the
                            // frame.
                            var index = _RxFrame.Length;
                            Array.Resize<byte>(ref _RxFrame, index + 1);
                            Array.Copy(data, 0, _RxFrame, index, 1);
                            index = _RxFrame.Length;
                            if (index >= 2 && _RxFrame[index - 2] == 0x00 && _RxFrame[index - 1] == 0x00)
                            {
                                // Subscribers get the buffer array itself, including the trailing
                                // 0x00 0x00; Array.Resize then assigns a new empty array to
                                // _RxFrame, so the delivered array is not cleared under them.
                                ReceivedData?.Invoke(_RxFrame);

                                Array.Resize<byte>(ref _RxFrame, 0);
                                _KeepAliveTimer.Restart();
                            }
                            return;
                        }

                        // Index of the last byte of data already consumed; -1 means copying starts
                        // at data[0].
                        var start = -1;
                        for (int i = 0; i < length - 1; i++)
                        {
                            // Example: for data 00 41 00 00 42, the pair is found at i=2, so bytes
                            // 0 to 3 (00 41 00 00) are appended and delivered, and start becomes
                            // 3. At i=3 there is no pair and i+2 equals 5, so the byte 42 stays in
                            // _RxFrame for the next notification.
                            if (data[i] == 0x00 && data[i + 1] == 0x00)
                            {
                                var index = _RxFrame.Length;
                                // Counts from start+1 through i+1, so both terminator bytes go
                                // into the frame.
                                var bytesToCopy = i + 2 - (start + 1);
                                Array.Resize<byte>(ref _RxFrame, index + bytesToCopy);
                                Array.Copy(data, start + 1, _RxFrame, index, bytesToCopy);

                                start = i + 1;
                                ReceivedData?.Invoke(_RxFrame);

                                Array.Resize<byte>(ref _RxFrame, 0);
                                _KeepAliveTimer.Restart();
                            }
                            else if (i + 2 == length)
                            {
                                // Reached only at the last pair position when it is not a
                                // terminator; it saves every unconsumed byte. When data ends with
                                // 0x00 0x00, that frame was just delivered and nothing is carried.
                                var index = _RxFrame.Length;
                                var bytesToCopy = length - (start + 1);
                                Array.Resize<byte>(ref _RxFrame, index + bytesToCopy);
                                Array.Copy(data, start + 1, _RxFrame, index, bytesToCopy);
                            }
                        }
                    }
                    else
                    {
                        // Null or empty input also discards any partly assembled frame.
                        VCOM_W($"BLE layer FAIL, data[0] m/s {data?.Length}/{_RxFrame.Length}");
                        Array.Resize(ref _RxFrame, 0);
                    }
                }))
            {
                VCOM_W("RecvData");
            }
        }
        #endregion
        #region 工具方法

        protected bool SafeLock(object locker, int timeoutMs, Action action)
        {
            // Callers in this class log a warning when this returns false.
            return MITEVEX.Utility.Core.Utility.SafeLocker(locker, timeoutMs, action);
        }

        /// <summary>
        /// CallerMemberName fills caller with the calling method's name unless an argument is
        /// passed; the identifier strings passed elsewhere in this class take its place.
        /// </summary>
        protected virtual void VCOM_DS(string message, byte[] pack = null, [CallerMemberName] string caller = "VCOM_OBLE_DS")
        {
            Logger.DS($"{caller}:\t{message}", pack, caller: "BV");
        }

        protected virtual void VCOM_D(string message, [CallerMemberName] string caller = "VCOM_OBLE_D")
        {
            Logger.D($"{caller}-\t{message}", caller: "BD");
        }

        protected virtual void VCOM_E(string message, Exception ex = null, [CallerMemberName] string caller = "VCOM_OBLE_E")
        {
            Logger.E($"{caller}E\t{message}", ex, caller: "BE");
        }

        protected virtual void VCOM_W(string message, [CallerMemberName] string caller = "VCOM_OBLE_W")
        {
            Logger.W($"{caller}:\t{message}", caller: "BW");
        }
        #endregion
    }
}
