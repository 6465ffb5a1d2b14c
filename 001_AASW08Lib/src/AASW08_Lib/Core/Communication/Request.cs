/*
 * Holds one command exchange with a device: the original frames, the encoded frames sent on the
 * wire, acknowledgement progress and the responses or failure that come back. Factory methods set
 * up the request, and only the async ones create a response list and a one-slot semaphore. A
 * sender uses SetFrames, GetNextFrame and Ack to step through the frames, then calls WaitAsync
 * until Done or Fail releases that semaphore. Success then compares a byte of the last response
 * with the same byte of the matching original frame.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AASW08_Lib.Core.Communication.PM;
using AASW08_Lib.Core.Data.Models;
using MITEVEX.Utility.Core;
using MITEVEX.VCom;

namespace AASW08_Lib.Core.Communication
{
    public partial class Request
    {
        /// <summary>
        /// Full timeout given to the last WaitAsync call; KeepAlive restores keepAliveCounter to
        /// this value.
        /// </summary>
        int alived = 0;
        private int keepAliveCounter = 0;

        #region Fields

        private List<byte[]> framesOriginal;
        private List<byte[]> frames;
        /// <summary>
        /// Index of the last acknowledged frame; null means none yet, so CurrFrame is 0.
        /// </summary>
        private ushort? _iSerial;
        bool protocolHasAckSupport = false;
        byte[] frameAck = null;
        byte[] frameAckRaw = null;
        private List<byte[]> responses = null;
        private string _addon = null;
        bool isAsync = false;

        private CommunicationEnums.e_AnalyzerSessionPath _path = CommunicationEnums.e_AnalyzerSessionPath.Xml;

        /// <summary>
        /// Callback invoked for each received response
        /// </summary>
        /// <param name="data">The response data</param>
        /// <param name="request">The original request object</param>
        public delegate void Callback(byte[] data, Request request);

        private Callback _action;
        private CallbackFail _actionFail;
        private int _timeoutMs;
        private int _retries;
        private object _userState;
        private object _broadcastMessage;

        private bool _crcErrors = false;
        /// <summary>
        /// Created only by NewAsync with initial count 0 and maximum 1; while null, WaitAsync
        /// returns false without waiting.
        /// </summary>
        SemaphoreSlim waitHandle = null;
        Exception _exceptions = null;
        /// <summary>
        /// First byte of the first original frame, or 0 when there is none; the Command setter does
        /// not change it.
        /// </summary>
        private readonly byte _cmdId;
        #endregion

        /// <summary>
        /// Builds an Analyzer request with an empty frame list and an empty CRC add-on.
        /// </summary>
        public Request()
            : this((List<byte[]>)null, "", CommunicationEnums.e_DeviceFamily.Analyzer)
        { }

        #region Constructor + Static Contructors

        /// <summary>
        /// Sets the original command for when the AASW08 needs to set a privilege.
        /// </summary>
        public byte[] Command
        {
            // Returns the first original frame, or null when the list is empty.
            get
            {
                if (FramesOriginal.Count > 0)
                {
                    return FramesOriginal[0];
                }
                return null;
            }
            // Replaces the whole frame list with the single given frame and writes to standard
            // error if frames were already there.
            set
            {
                //Any hope this is only 1 command?
                int cmdCount = FramesOriginal.Count;
                if (cmdCount > 0)
                {
                    Console.Error.WriteLine($"More that 1 command!");
                }

                FramesOriginal = new List<byte[]>();
                FramesOriginal.Add(value);
            }
        }

        /// <summary>
        /// Stores the frames or an empty list, and turns on acknowledgement support only for the PM
        /// family.
        /// </summary>
        public Request(List<byte[]> frames = null, string addon = "", CommunicationEnums.e_DeviceFamily family = CommunicationEnums.e_DeviceFamily.Analyzer)
        {
            this.FramesOriginal = frames ?? new List<byte[]>();
            this.Frames = null;
            _iSerial = null;
            ProtocolHasAckSupport = family == CommunicationEnums.e_DeviceFamily.PM;
            FrameAck = null;
            Responses = null;
            CRCAddon = addon;
            IsAsync = false;
            TimeoutMs = 0;
            Retries = 0;
            CRCErrors = false;
            waitHandle = null;
            _exceptions = null;
            _cmdId = 0;

            // The command id is read from the first byte of the first frame, so an empty frame
            // leaves it at 0.
            if (FramesOriginal?.Count > 0 && FramesOriginal[0].Length > 0)
            {
                _cmdId = FramesOriginal[0][0];
            }
        }

        /// <summary>
        /// Wraps a single command in a list, or passes null when cmd is null, which gives an empty
        /// request.
        /// </summary>
        public static Request New(byte[] cmd, string addon = "", CommunicationEnums.e_AnalyzerSessionPath sessionPath = CommunicationEnums.e_AnalyzerSessionPath.Xml)
        {
            List<byte[]> frames = null;
            if (cmd != null)
            {
                frames = new List<byte[]>();
                frames.Add(cmd);
            }
            return New(frames, addon, sessionPath);
        }

        /// <summary>
        /// Requests built here use the Analyzer family, so they have no acknowledgement support, no
        /// response list and no wait handle.
        /// </summary>
        public static Request New(List<byte[]> frames, string addon = "", CommunicationEnums.e_AnalyzerSessionPath sessionPath = CommunicationEnums.e_AnalyzerSessionPath.Xml)
        {
            return new Request(frames, addon) { SessionPath = sessionPath };
        }

        public static Request NewAsync(byte[] cmd, string addon = "", CommunicationEnums.e_DeviceFamily family = CommunicationEnums.e_DeviceFamily.Analyzer)
        {
            List<byte[]> frames = null;
            if (cmd != null)
            {
                frames = new List<byte[]>();
                frames.Add(cmd);
            }
            return NewAsync(frames, addon, family);
        }


        /// <summary>
        /// Only requests from this method collect responses in Done and can block in WaitAsync.
        /// </summary>
        public static Request NewAsync(List<byte[]> frames, string addon = "", CommunicationEnums.e_DeviceFamily family = CommunicationEnums.e_DeviceFamily.Analyzer)
        {
            return new Request(frames, addon, family)
            {
                IsAsync = true,
                Responses = new List<byte[]>(),
                waitHandle = new SemaphoreSlim(0, 1)
            };
        }
        /// <summary>
        /// A null privilege falls back to Basic with an empty add-on.
        /// </summary>
        public static Request PmNewAsync(List<byte[]> frames, (CommunicationEnums.e_CommandPrivilege privilege, string addon)? privilege)
        {
            (CommunicationEnums.e_CommandPrivilege privilege, string addon) privilgeOrDefault = privilege.HasValue ? privilege.GetValueOrDefault() : (CommunicationEnums.e_CommandPrivilege.Basic, "");
            // Frames are changed in place before the request is built, so the caller's arrays
            // carry the flag too.
            foreach (var frame in frames)
            {
                frame.PmSetFlag(1, privilgeOrDefault.privilege);
            }
            return NewAsync(frames, privilgeOrDefault.addon, CommunicationEnums.e_DeviceFamily.PM);
        }
        #endregion

        /// <summary>
        /// Pushes the remaining wait in WaitAsync back up to its full timeout, so traffic that is
        /// still arriving keeps the request from timing out.
        /// </summary>
        public void KeepAlive()
        {
            LogD($"keepAlive: {keepAliveCounter} - {alived}");
            keepAliveCounter = alived;
        }

        public int KeepAliveGet => keepAliveCounter;

        public System.Action<(int progress, string message)> ProgressCallback { get; internal set; }

        #region Logging
        /// <summary>
        /// Both log helpers add the request summary and the first original frame; Log and LogD
        /// differ only in logger call and category.
        /// </summary>
        private void Log(string s, [CallerMemberName] string method = "I")
        {
            Logger.IS($"{method}: {this}\n{s}\nURCS> {FramesOriginalForLog}", null, null, "Quality2");
        }
        private void LogD(string s, [CallerMemberName] string method = "I")
        {
            Logger.DS($"{method}: {this}\n{s}\nURCS> {FramesOriginalForLog}", null, null, "Quality4");
        }
        #endregion

        /// <summary>
        /// Waits in one-second slices so that KeepAlive can extend the deadline between slices. For
        /// example, a 2500 ms timeout with no keep-alive runs slices at 2500, 1500 and 500
        /// remaining, about three seconds in all.
        /// </summary>
        public async Task<bool> WaitAsync(int timeoutMs, CancellationToken cancelToken)
        {
            LogD($"All Frames fired to Serial Port; due to timeout, await response for {timeoutMs}ms...");
            alived = timeoutMs;
            keepAliveCounter = timeoutMs;
            Stopwatch watch = Stopwatch.StartNew();
            bool waitResult = false;
            // Stops on release, when the counter runs out, or on cancellation; a token cancelled
            // during a slice makes SemaphoreSlim.WaitAsync throw OperationCanceledException
            // instead of returning.
            while (keepAliveCounter > 0 && cancelToken.IsCancellationRequested == false && waitHandle != null)
            {
                waitResult = await waitHandle.WaitAsync(1000, cancelToken).ConfigureAwait(false);
                LogD($"Response T/O Rem: {keepAliveCounter}ms ({watch.ElapsedMilliseconds}ms elapsed), waitResult: {waitResult}");
                if (waitResult)
                    break;
                // Each empty slice subtracts 1000 ms no matter how long the slice really took.
                this.keepAliveCounter -= 1000;
            }
            LogD($"Done waiting for response: result {waitResult}, Token Cancelled: {cancelToken.IsCancellationRequested}");
            return waitResult;
        }

        /// <summary>
        /// Stores the response when a list exists, clears any earlier failure, and runs the
        /// callback before waking the waiter, so a caller resumed by WaitAsync sees the callback's
        /// work.
        /// </summary>
        public void Done(byte[] data, bool last)
        {
            if (Responses != null)
                Responses.Add(data);

            Exception exceptions = null;
            _exceptions = exceptions;
            Action?.Invoke(data, this);

            // Only the last response releases the waiter, so multi-part replies are collected in
            // full before WaitAsync returns true.
            if (waitHandle != null && last)
            {
                waitHandle.Release();
            }
        }

        /// <summary>
        /// Drops partial responses, records the reason so Error becomes non-empty, and releases the
        /// waiter, so WaitAsync also returns true on failure; callers must check Error or Success.
        /// </summary>
        public void Fail(string errorDescription)
        {
            Responses?.Clear();
            _exceptions = new Exception(errorDescription);

            ActionFail?.Invoke(errorDescription, this);

            waitHandle?.Release();
        }

        /// <summary>
        /// A null exception leaves any earlier error in place.
        /// </summary>
        internal void SetException(Exception ex)
        {
            //Request could fail because of internal exception
            if (ex != null)
                _exceptions = ex;
        }

        #region Public Functions

        /// <summary>
        /// Returns the original frame at the next unacknowledged index, or null past the end.
        /// </summary>
        public byte[] GetNextFrameOriginal()
        {
            int iNext = CurrFrame;
            if (FramesOriginal != null && iNext < FramesOriginal.Count)
                return FramesOriginal[iNext];
            return null;
        }

        /// <summary>
        /// AASW08 Set the frames
        /// </summary>
        /// <param name="cobsFrames"></param>
        /// <returns></returns>
        public bool SetFrames(List<byte[]> cobsFrames)
        {
            // Returns true only when there is one encoded frame for each original frame; a null
            // list becomes empty.
            this.Frames = cobsFrames ?? new List<byte[]>();
            return (this.FramesOriginal.Count == this.Frames.Count);
        }

        /// <summary>
        /// Same indexing as GetNextFrameOriginal, but over the encoded frames.
        /// </summary>
        public byte[] GetNextFrame()
        {
            int iNext = CurrFrame;
            if (Frames != null && iNext < Frames.Count)
                return Frames[iNext];
            return null;
        }

        /// <summary>
        /// With three encoded frames this is true while the last acknowledged index is null, 0 or
        /// 1, and false at 2; a null index counts as 0.
        /// </summary>
        public bool WaitingAck()
        {
            return (protocolHasAckSupport
                && (this._iSerial ?? 0) < this.Frames.Count - 1);
        }

        /// <summary>
        /// Keeps both the encoded and the raw form of the acknowledgement frame.
        /// </summary>
        public void SetFrameAck(byte[] cobsAck, byte[] rawAck)
        {
            FrameAck = cobsAck;
            FrameAckRaw = rawAck;
        }

        /// <summary>
        /// Sets an empty array rather than null.
        /// </summary>
        public void ResetFrameAck()
        {
            FrameAck = new byte[0];
        }

        /// <summary>
        /// Advances only when the current index plus the acknowledged count reaches the last frame.
        /// With three frames and none acknowledged, Ack(2) gives 0+2 == 2 and moves to index 0;
        /// Ack(1) then gives 1+1 == 2.
        /// </summary>
        public void Ack(ushort acked)
        {
            int i = CurrFrame;
            if (i + acked == this.Frames.Count - 1)
            {
                NextKeepAlive();
            }
            else
            {
                Logger.W($"Ack received, but unexpected: {i}+{acked}");
            }
        }

        /// <summary>
        /// For the Analyzer family, writes the byte into the first original frame only when index
        /// is inside it; other families change nothing.
        /// </summary>
        public Request Set(int index, byte value, CommunicationEnums.e_DeviceFamily family = CommunicationEnums.e_DeviceFamily.Analyzer)
        {
            switch (family)
            {
                case CommunicationEnums.e_DeviceFamily.Analyzer:
                    {
                        int cFrames = FramesOriginal.Count;
                        for (int i = 0; i < cFrames; i++)
                        {
                            if (FramesOriginal[0].Length > index)
                                FramesOriginal[0][index] = value;
                        }
                        break;
                    }
            }
            return this;
        }

        /// <summary>
        /// Writes the two low bytes of value in BitConverter order; on a little-endian machine,
        /// 0x1234 puts 0x34 at index and 0x12 at index+1.
        /// </summary>
        public Request SetInt(int index, int value, CommunicationEnums.e_DeviceFamily family = CommunicationEnums.e_DeviceFamily.Analyzer)
        {
            switch (family)
            {
                case CommunicationEnums.e_DeviceFamily.Analyzer:
                    {
                        int cFrames = FramesOriginal.Count;
                        for (int i = 0; i < cFrames; i++)
                        {
                            // Both target bytes must lie inside the first frame, otherwise nothing
                            // is written.
                            if (FramesOriginal[0].Length > index + 1)
                            {
                                var valAsBytes = BitConverter.GetBytes(value);
                                FramesOriginal[0][index] = valAsBytes[0];
                                FramesOriginal[0][index + 1] = valAsBytes[1];
                            }
                        }
                        break;
                    }
            }
            return this;
        }

        public Request SetPrivilege(CommunicationEnums.e_CommandPrivilege privilege, CommunicationEnums.e_DeviceFamily family = CommunicationEnums.e_DeviceFamily.Analyzer, e_VComLayer layer = e_VComLayer.VComLayerCobs)
        {
            // Applies the privilege to every original frame in place, using the given family and
            // layer.
            for (int i = 0; i < FramesOriginal.Count; i++)
            {
                FramesOriginal[i].SetPrivilege(privilege, family, layer);
            }
            return this;

        }

        public void SetCRCErrors()
        {
            CRCErrors = true;
        }

        public void ResetCRCErrors()
        {
            CRCErrors = false;
        }
        /// <summary>
        /// Reads the byte at the given index from the most recent response; returns 0 when there
        /// are no responses or the last one is a single byte.
        /// </summary>
        public byte ResponseFunctionCode(int commandIdIndex)
        {
            if (Responses != null && Responses.Count > 0)
            {
                return Responses[Responses.Count - 1].Length > 1 ? Responses[Responses.Count - 1][commandIdIndex] : (byte)0;
            }
            return 0;
        }
        /// <summary>
        /// Fails on a recorded error, on a frame index past the original list, or on a command id
        /// position beyond that frame; otherwise the response byte must equal the frame's byte at
        /// that position.
        /// </summary>
        public (bool ok, byte functionCode) Success(CommunicationEnums.e_DeviceFamily family, e_VComLayer layer)
        {
            bool ok;

            // Compares against the frame at the last acknowledged index, or frame 0 when none has
            // been acknowledged.
            int cmdId = this._iSerial ?? 0;
            int cmdCmdIdIndex = CommunicationUtils.ProtocolCommandIdIndex(family, layer);
            var responseFunctionCode = ResponseFunctionCode(cmdCmdIdIndex);
            if (string.IsNullOrEmpty(Error) == false)
                ok = false;
            else if (cmdId >= FramesOriginal.Count)
                ok = false;
            else if (cmdCmdIdIndex >= FramesOriginal[cmdId].Length)
                ok = false;
            else
                ok = responseFunctionCode == FramesOriginal[cmdId][cmdCmdIdIndex];
            return (ok, responseFunctionCode);
        }

        /// <summary>
        /// Moves the acknowledged index forward by one, from null to 0 on the first call.
        /// </summary>
        void NextKeepAlive()
        {
            // Always increment, overflow expected after ushort.Max
            this._iSerial = (ushort)((this._iSerial ?? -1) + 1);

            Logger.I($"Set ack #{(int?)this._iSerial + 1}/{this.Frames.Count}");

            // Logs a warning when the index passes the last frame, but the value is kept.
            if ((int?)_iSerial >= Frames.Count)
            {
                Logger.W($"Overflow: {_iSerial}");
            }
        }

        /// <summary>
        /// Next frame to send: 0 before any acknowledgement. The ushort cast turns 65535 + 1 into
        /// 0.
        /// </summary>
        ushort CurrFrame
        {
            get
            {
                return (ushort)((this._iSerial ?? -1) + 1);
            }
        }


        #endregion

        /// <summary>
        /// Only the first original frame is logged; empty string when there are none.
        /// </summary>
        public string FramesOriginalForLog
        {
            get
            {
                if (FramesOriginal?.Count > 0)
                {
                    return Utility.Stringify(FramesOriginal?[0]);
                }
                return "";
            }
        }

        public List<byte[]> FramesOriginal { get => framesOriginal; private set => framesOriginal = value; }
        public List<byte[]> Frames { get => frames; private set => frames = value; }
        public bool ProtocolHasAckSupport { get => protocolHasAckSupport; private set => protocolHasAckSupport = value; }
        public byte[] FrameAck { get => frameAck; private set => frameAck = value; }
        public byte[] FrameAckRaw { get => frameAckRaw; private set => frameAckRaw = value; }
        public List<byte[]> Responses { get => responses; private set => responses = value; }
        /// <summary>
        /// First stored response, or null for requests without a list or before any reply.
        /// </summary>
        public byte[] FirstResponse
        {
            get
            {
                if (Responses?.Count > 0)
                {
                    return Responses[0];
                }
                return null;
            }
        }
        public string CRCAddon { get => _addon; set => _addon = value; }
        public bool IsAsync { get => isAsync; private set => isAsync = value; }
        /// <summary>
        /// The getter is private, so the callbacks are run only by Done and Fail.
        /// </summary>
        public Callback Action { private get => _action; set => _action = value; }
        public CallbackFail ActionFail { private get => _actionFail; set => _actionFail = value; }
        public int TimeoutMs { get => _timeoutMs; set => _timeoutMs = value; }
        public int Retries { get => _retries; set => _retries = value; }
        public CommunicationEnums.e_AnalyzerSessionPath SessionPath { get => _path; private set => _path = value; }
        public object UserState { get => _userState; set => _userState = value; }
        public object BroadcastMessage { get => _broadcastMessage; set => _broadcastMessage = value; }
        public bool CRCErrors { get => _crcErrors; private set => _crcErrors = value; }
        /// <summary>
        /// Full text of the recorded exception, or null after construction or after a successful
        /// Done.
        /// </summary>
        public string Error
        {
            get { return _exceptions?.ToString(); }
        }

        public byte CmdId
        {
            get
            {
                return _cmdId;
            }
        }

        /// <summary>
        /// Fail passes only the reason and the request, so ex and h2Stats arrive as null from it.
        /// </summary>
        public delegate void CallbackFail(string reason, Request request, Exception ex = null, H2PeriodicStats h2Stats = null);

        /// <summary>
        /// Used in every log line, so it shows the live keep-alive counter while waiting.
        /// </summary>
        public override string ToString()
        {
            return $"CmdId: {CmdId}, IsAsync: {IsAsync}, Frames: {Frames?.Count}, TimeoutMs: {TimeoutMs}, Retries: {Retries}, KeepAlive: {keepAliveCounter}";
        }
    }
}
