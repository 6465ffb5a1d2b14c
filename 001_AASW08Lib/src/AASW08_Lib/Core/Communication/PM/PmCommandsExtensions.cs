/*
 * Builds and parses command packets whose header carries a command id with a response flag in bit
 * 7 of byte 0, a version and privilege in byte 1, a payload length at offset 2 and a part number
 * at offset 4. Outgoing data goes through PmBuildHeader, then PmBuildFrame or PmBuildFrames, then
 * PmBuilRequestAsync, with payloads over 512 bytes split into frames whose part numbers count down
 * to zero. Replies come back through PmGetPayload, PmPacketResult and the NACK helpers. ACK and
 * NACK replies are built from the request's own header.
 */
using static AASW08_Lib.Core.Communication.CommunicationEnums;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;

namespace AASW08_Lib.Core.Communication.PM
{
    public static class PmCommandsExtensions
    {
        public static Request PmBuilRequestAsync(this List<byte[]> frames, (e_CommandPrivilege privilege, string sessionToken)? privilege = null) => Request.PmNewAsync(frames, privilege);
        /// <summary>
        /// Wraps a single frame in a one-element list so both overloads reach Request.PmNewAsync
        /// the same way.
        /// </summary>
        public static Request PmBuilRequestAsync(this byte[] frame, (e_CommandPrivilege privilege, string sessionToken)? privilege = null) => Request.PmNewAsync(new List<byte[]> { frame }, privilege);

        /// <summary>
        /// 构造协议头字段(from _id enumeration)
        /// 
        /// 1. header[0].b7 是 'ACK/NACK'标志位: 0:请求; 1:应答
        /// 2. None standard command packet need set 'PmSetFlag' manual
        /// </summary>
        public static byte[] PmBuildHeader(this PmCommands.e_PmCommandId id)
        {
            byte[] lv_Header = new byte[] { };
            try
            {
                lv_Header = PmCommands.HEADER.Clona();
                // Only byte 0 comes from the id; byte 1 keeps the HEADER template value until
                // PmSetFlag is called.
                lv_Header[0] = (byte)id;
                return lv_Header;
            }
            catch (Exception Ex)
            {
                Logger.ES($"{PmCommands.MODULE_TAG} >> id=" + id.ToString(), comm: lv_Header, Ex, caller: nameof(PmCommandsExtensions));
                return new byte[] { };
            }
            finally
            {
                // Array.Resize gives the local a new array, so the array already chosen for return
                // is left intact.
                Array.Resize(ref lv_Header, 0);
                lv_Header = null;
            }
        }

        /// <summary>
        /// 构造应答协议头字段
        /// request[0].b7 '1' 由上层打
        /// 
        /// 若request没有PmSetFlag,则response也没有PmSetFlag
        /// 
        /// None standard command packet need set 'PmSetFlag' manual
        /// </summary>
        public static byte[] PmBuildHeader(this byte[] request)
        {
            byte[] lv_Header = new byte[] { };
            try
            {
                lv_Header = PmCommands.HEADER.Clona();
                // Masking with 0x7F keeps the command id and clears bit 7, which PmPacketIsNACK
                // reads as the NACK flag.
                lv_Header[0] = (byte)(request[0] & 0x7F);
                // Byte 1 is copied as is, so a request built without PmSetFlag gives a reply
                // without version and privilege bits.
                lv_Header[1] = request[1];
                return lv_Header.Clona();
            }
            catch (Exception Ex)
            {
                Logger.ES($"{PmCommands.MODULE_TAG}", null, ex: Ex, caller: nameof(PmCommandsExtensions));
                return new byte[] { };
            }
            finally
            {
                Array.Resize(ref lv_Header, 0);
                lv_Header = null;
            }
        }

        /// <summary>
        /// 仅支持命令包总体数据不超过 512Bytes
        /// </summary>
        public static byte[] PmBuildFrame(this byte[] header, UInt16 args)
        {
            // BitConverter uses the machine's byte order, which is little-endian on common x86/x64
            // hosts, so 0x0102 is sent as 02 01.
            var lv_Args = BitConverter.GetBytes(args);
            return BuildFrame(header, 0, new byte[] { lv_Args[0], lv_Args[1] });
        }

        /// <summary>
        /// 仅支持命令包总体数据不超过 512Bytes
        /// </summary>
        public static byte[] PmBuildFrame(this byte[] header, UInt16 args0, UInt16 args1)
        {
            var lv_Args0 = BitConverter.GetBytes(args0);
            var lv_Args1 = BitConverter.GetBytes(args1);
            return BuildFrame(header, 0, new byte[] { lv_Args0[0], lv_Args0[1], lv_Args1[0], lv_Args1[1] });
        }

        /// <summary>
        /// 当payload长度大于512字节时，会自动构造为多帧数据包的列表
        /// </summary>
        public static List<byte[]> PmBuildFrames(this byte[] header, byte[] args = null, byte[] payload = null)
        {
            List<byte[]> lv_Frames = new List<byte[]>();

            // A null payload is handled the same way as an empty one and goes to the single-frame
            // branch.
            if ((payload?.Length ?? 0) != 0)
            {
                // This is ceiling division. For example, a 1100-byte payload gives 2 + 1 = 3
                // frames, and exactly 1024 bytes gives 2.
                var lv_Total = (payload.Length / 512) + ((payload.Length % 512) == 0 ? 0 : 1);
                for (int i = 0; i < lv_Total; i++)
                {
                    var lv_Frame = new byte[] { };
                    var lv_Index = i * 512;

                    // The last chunk takes the remainder. With 1100 bytes, frame 2 starts at 1024
                    // and copies 76 bytes.
                    var lv_Copy = Math.Min(512, payload.Length - lv_Index);

                    // The args are repeated at the front of every frame, so each frame's length
                    // field counts args plus chunk.
                    if ((args?.Length ?? 0) != 0)
                    {
                        Array.Resize(ref lv_Frame, args.Length + lv_Copy);
                        Array.Copy(args, 0, lv_Frame, 0, args.Length);
                        Array.Copy(payload, lv_Index, lv_Frame, args.Length, lv_Copy);
                    }
                    else
                    {
                        Array.Resize(ref lv_Frame, lv_Copy);
                        Array.Copy(payload, lv_Index, lv_Frame, 0, lv_Copy);
                    }

                    // The part number counts down, so for 3 frames the values are 2, 1, 0 and 0
                    // marks the last frame. The header is rebuilt for every frame, which clears
                    // bit 7 of byte 0.
                    var lv_Pck = BuildFrame(PmBuildHeader(header), (UInt16)(lv_Total - i - 1), lv_Frame);

                    // 自动分包数据要加入
                    lv_Frames.Add(lv_Pck.Clona());
                    Array.Resize(ref lv_Frame, 0);
                    Array.Resize(ref lv_Pck, 0);
                }
            }
            else
            {
                var lv_Header = PmBuildHeader(header);
                // With no args, the frame is the bare header and the length and part fields stay
                // as in the template.
                if (args != null && args.Length != 0)
                    lv_Header = BuildFrame(lv_Header, 0, args);

                lv_Frames.Add(lv_Header.Clona());
                Array.Resize(ref lv_Header, 0);
            }

            return lv_Frames;
        }

        /// <summary>
        /// 仅支持请求包通用格式，其它自定义格式请自行处理
        /// args是否指定长度，根据主机约束，当然应答包也约束这个长度
        /// </summary>
        public static byte[] PmGetArgs(this byte[] frame, byte length)
        {
            // A frame that is too short yields an empty array instead of throwing. A length of 0
            // also yields an empty array.
            if (frame.Length < (PmCommands.HEADER_LEN + length))
                return new byte[] { };

            var lv_Args = new byte[length];
            Array.Copy(frame, PmCommands.HEADER_LEN, lv_Args, 0, length);
            return lv_Args;
        }

        /// <summary>
        /// 如果本函数的解析数据用于数据显示等操作的话需要按照序号重新排序一下
        /// </summary>
        public static byte[] PmGetPayload(this List<byte[]> responses, bool hasData = false)
        {
            byte[] lv_Payload = new byte[] { };
            try
            {
                for (int i = 0; i < responses.Count; i++)
                {
                    int lv_Last = lv_Payload.Length;
                    // A part number of UInt16.MaxValue excludes that response from the payload.
                    var lv_Index = responses[i].GetPartNumber(4);
                    if (lv_Index != UInt16.MaxValue)
                    {
                        var lv_Data = responses[i].GetPayload(PmCommands.HEADER_LEN, 2);
                        Logger.IS($"Index=" + lv_Index + $", payload.Length=" + lv_Data.Length, null);
                        // 很多需要加载数据的命令响应，比如抓取图像，读取fpga等需要跨过前2字节的参数
                        if (hasData)
                        {
                            // Responses with fewer than 2 data bytes add nothing when hasData is
                            // set.
                            if (lv_Data.Length >= 2)
                            {
                                Array.Resize(ref lv_Payload, lv_Last + lv_Data.Length - 2);  // 跨过前面两个bytes(2个bytes为响应的状态-0x00:正确)
                                Array.Copy(lv_Data, 2, lv_Payload, lv_Last, lv_Data.Length - 2);
                            }
                        }
                        else
                        {
                            Array.Resize(ref lv_Payload, lv_Last + lv_Data.Length);
                            Array.Copy(lv_Data, 0, lv_Payload, lv_Last, lv_Data.Length);
                        }
                    }
                }
                // The chunks are joined in list order, not by part number. A null list throws and
                // is caught, so the caller gets an empty array.
                return lv_Payload.Clona();
            }
            catch (Exception Ex)
            {
                Logger.ES($"{PmCommands.MODULE_TAG} >> 响应列表数目=" + responses?.Count, null, ex: Ex);
                return new byte[] { };
            }
            finally
            {
                Array.Resize(ref lv_Payload, 0);
            }
        }

        public static e_CommandPrivilege PmGetPrivilege(this byte[] header)
        {
            // The privilege is the top two bits of byte 1. For example, 0xC1 gives privilege 3 and
            // version 1.
            return (e_CommandPrivilege)((byte)(header[1] >> 6) & 0x03);
        }

        /// <summary>
        /// 命令包协议版本（4bits）
        /// 
        /// 命令包协议版本（当前为0x01), 上位机从固件获取版本号是
        /// 为了支持最简化的同一款机器在发生协议变化且保持后向兼容的情况下跨版本的运行
        /// </summary>
        public static byte PmGetVersion(this byte[] header)
        {
            return (byte)(header[1] & 0x0F);
        }

        /// <summary>
        /// 仅非标准命令协议支持
        /// 
        /// 设置命令包协议版本（4bite) 与通信权限（2bits)
        /// </summary>
        public static void PmSetFlag(this byte[] header, byte version = 1, e_CommandPrivilege privilege = e_CommandPrivilege.OPERATOR)
        {
            // This overwrites all of byte 1, so bits 5–4 become zero. With the defaults, the byte
            // is (OPERATOR << 6) | 1.
            header[1] = (byte)((byte)(version & 0x0F) | (byte)(((byte)privilege & 0x03) << 6));
        }

        /// <summary>
        /// ACK-应答包（ACK包不用分帧-GETAPID_D）
        /// </summary>
        public static byte[] PmBuildACK(this byte[] pck)
        {
            var lv_Resp = new byte[] { };
            try
            {
                // The reply's byte 0 keeps the request id with bit 7 clear, so PmPacketIsNACK
                // reports it as not a NACK.
                lv_Resp = pck.PmBuildHeader();
                // Copying the part number ties the ACK to the specific frame it answers.
                lv_Resp.SetPartNumber(4, pck.GetPartNumber(4));
                return lv_Resp.Clona();
            }
            catch (Exception Ex)
            {
                Logger.ES($"{ PmCommands.MODULE_TAG} >> ", null, ex: Ex, caller: nameof(PmCommandsExtensions));
                return new byte[] { };
            }
            finally
            {
                Array.Resize(ref lv_Resp, 0);
                lv_Resp = null;
            }
        }
      
        /// <summary>
        /// NACK-应答包（NACK包不用分帧-GETAPID_D）
        /// </summary>
        public static byte[] PmBuildNACK(this byte[] pck, e_CommandResult error)
        {
            var lv_Resp = new byte[] { };
            try
            {
                // The error is narrowed to a byte before widening, so the 2-byte argument has a
                // zero high byte. PmNACKErrorCode reverses this by reading a UInt16 and keeping
                // the low byte.
                lv_Resp = pck.PmBuildHeader().PmBuildFrame((UInt16)(byte)error);
                // Setting bit 7 after framing marks the packet as a NACK while keeping the
                // request's command id in the low 7 bits.
                lv_Resp[0] = (byte)(0x80 | (byte)(pck[0] & 0x7F));
                return lv_Resp.Clona();
            }
            catch (Exception Ex)
            {
                Logger.ES($"{ PmCommands.MODULE_TAG} >> error=" + error.ToString(), null, ex: Ex, caller: nameof(PmCommandsExtensions));
                return new byte[] { };
            }
            finally
            {
                Array.Resize(ref lv_Resp, 0);
                lv_Resp = null;
            }
        }

        /// <summary>
        /// (1) pck.Length 应该大于＝ PmCommands.HEADER_LEN (7字节包头)
        /// (2) ack 位应有效 
        /// </summary>
        public static bool PmPacketIsNACK(this byte[] pck) => pck.Length >= PmCommands.HEADER_LEN && ((byte)(pck[0] & 0x80) == 0x80);

        /// <summary>
        /// 外部需要解错才特意调用,一般依赖 PmPacketResult()
        /// </summary>
        public static e_CommandResult PmNACKErrorCode(this byte[] pck)
        {
            try
            {
                // A NACK without the 2-byte code, or any exception while reading, falls through to
                // UNKNOWN.
                if (pck.Length >= (PmCommands.HEADER_LEN + 2))
                {
                    return (e_CommandResult)(byte)BitConverter.ToUInt16(pck, (int)PmCommands.HEADER_LEN);
                }
            }
            catch { }
            return e_CommandResult.UNKNOWN;
        }

        /// <summary>
        /// 外部需要解错才特意调用
        /// </summary>
        public static e_CommandResult PmPacketResult(this byte[] pck) => pck.PmPacketIsNACK() ? pck.PmNACKErrorCode() : e_CommandResult.OK;
        /// <summary>
        /// Returns the first non-OK result in list order. An empty list gives OK.
        /// </summary>
        public static e_CommandResult PmPacketResult(this List<byte[]> pcks)
        {
            foreach (var pck in pcks)
            {
                var lv_Ret = pck.PmPacketResult();
                if (lv_Ret != e_CommandResult.OK) return lv_Ret;
            }
            return e_CommandResult.OK;
        }

        public static Request PmAddProgressCallback(this Request request, Action<(int percent, string progressMsg)> progressCallback)
        {
            // The same Request instance is changed and returned, so this call can be chained after
            // PmBuilRequestAsync.
            request.ProgressCallback = progressCallback;
            return request;
        }

        #region Private helper functions

        private static byte[] BuildFrame(this byte[] header, UInt16 partN, byte[] payload)
        {
            var lv_Header = new byte[] { };
            try
            {
                // With an empty payload, the header is returned without touching its length or
                // part fields. A null payload throws and is caught, which returns an empty array.
                if (payload.Length != 0)
                {
                    Array.Resize(ref lv_Header, header.Length + payload.Length);
                    Array.Copy(header, 0, lv_Header, 0, header.Length);
                    Array.Copy(payload, 0, lv_Header, header.Length, payload.Length);

                    // The length field counts only the payload bytes after the header, not the
                    // header itself.
                    lv_Header.SetPartLength(2, (UInt16)payload.Length);
                    lv_Header.SetPartNumber(4, partN);
                    return lv_Header.Clona();
                }
                else
                {
                    return header.Clona();
                }
            }
            catch (Exception Ex)
            {
                Logger.ES($"{PmCommands.MODULE_TAG} >> header.len=" + header.Length + $", payload.length=" + payload?.Length, comm: header, Ex, caller: nameof(PmCommandsExtensions));
                return new byte[] { };
            }
            finally
            {
                Array.Resize(ref lv_Header, 0);
                lv_Header = null;
            }
        }

        static void LogInfo(string msg, [System.Runtime.CompilerServices.CallerMemberName] string tag = "PMEXT_I")
        {
            Logger.IS(msg, null, null, tag);
        }

        static void LogWarning(string msg, byte[] data = null, [System.Runtime.CompilerServices.CallerMemberName] string tag = "PMEXT_W")
        {
            Logger.WS(msg, data, null, tag);
        }

        static void LogError(string msg, byte[] data = null, Exception ex = null, [System.Runtime.CompilerServices.CallerMemberName] string tag = "PMEXT_E")
        {
            Logger.ES(msg, data, ex, tag);
        }
        #endregion
    }
}
