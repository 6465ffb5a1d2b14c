using System;
using System.Linq;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.K0.Data.Analyzer;
using AASW08_Lib.Core.K2.Data.Analyzer;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 001 (AASW08_Lib): analyzer frames and the device data model, through the library's own classes.
    /// </summary>
    public class AnalyzerLibTests
    {
        private static byte[] Encode(byte[] frame)
        {
            var withCrc = CommunicationUtils.AppendCRC(new System.Collections.Generic.List<byte[]> { frame }, "", CommunicationEnums.e_DeviceFamily.Analyzer, MITEVEX.VCom.e_VComLayer.Usb);
            return CommunicationUtils.EncodeCOBS(withCrc, true)[0];
        }

        /// <summary>
        /// A received line buffer, split into frames, COBS decoded and CRC checked as the read loop of LibCommunicationManager does.
        /// </summary>
        private static byte[] Decode(ref byte[] buffer, out bool crcOk)
        {
            byte[] cobs = CommunicationUtils.RemoveFirstFrame(ref buffer);
            byte[] received = CommunicationUtils.DecodeCOBS(cobs, 2);
            ushort crc = BitConverter.ToUInt16(received, received.Length - 2);
            byte[] data = received.Take(received.Length - 2).ToArray();
            crcOk = CommunicationUtils.CheckCRC(data, "", crc, CommunicationEnums.e_DeviceFamily.Analyzer, MITEVEX.VCom.e_VComLayer.Usb);
            return data;
        }

        [Fact]
        public void Request_FramedWithCrcAndCobs_ComesBackFromTheLineWhole()
        {
            // A fuel request and an answer frame with zero bytes and more than 254 bytes of payload.
            byte[] request = CommandConstants.FUEL_REQ(CommunicationEnums.e_CommandPrivilege.OPERATOR, true, 3);
            byte[] payload = Enumerable.Range(0, 600).Select(i => (byte)(i % 7 == 0 ? 0 : i)).ToArray();
            byte[] answer = CommandConstants.Frame(CommandConstants.FUEL_FUNCTION, payload: payload);

            byte[] line = Encode(request).Concat(Encode(answer)).ToArray();
            Assert.Equal(2, line.Count(b => b == 0));

            // The line arrives in two chunks cut inside the second frame.
            byte[] buffer = new byte[0];
            CommunicationUtils.GetLinearBuffer(ref buffer, new[] { line.Take(300).ToArray(), line.Skip(300).ToArray() });

            Assert.Equal(request, Decode(ref buffer, out bool ok1));
            Assert.True(ok1);
            byte[] data = Decode(ref buffer, out bool ok2);
            Assert.True(ok2);
            Assert.Empty(buffer);

            Assert.Equal(CommandConstants.FUEL_FUNCTION, data[CommandConstants.COMMAND_ID_INDEX]);
            Assert.Equal(600, BitConverter.ToUInt16(data, CommandConstants.PAYLOAD_LENGTH_INDEX));
            Assert.Equal(payload, data.Skip(CommandConstants.HEADER_LENGTH).ToArray());
            Assert.Equal(1, request[CommandConstants.WRITE_ARG1_INDEX]);
            Assert.Equal(3, request[CommandConstants.WRITE_ARG2_INDEX]);
        }

        [Fact]
        public void Frame_WithBadCrcOrBrokenCobs_IsRejected()
        {
            byte[] line = Encode(CommandConstants.VERSION);

            // A bit changed on the line in the last CRC byte: still a COBS frame, but the CRC does not match.
            byte[] damaged = (byte[])line.Clone();
            int i = damaged.Length - 2;
            damaged[i] ^= (byte)(damaged[i] == 0x10 ? 0x20 : 0x10);
            Decode(ref damaged, out bool ok);
            Assert.False(ok);

            // The CRC covers the addon (session token) too.
            byte[] data = CommandConstants.VERSION;
            ushort crc = CommunicationUtils.CalcCRC(data, "token");
            Assert.True(CommunicationUtils.CheckCRC(data, "token", crc, false));
            Assert.False(CommunicationUtils.CheckCRC(data, "other", crc, false));

            // A block length running past the frame end, a 0x00 inside, a frame too short.
            Assert.Throws<FormatException>(() => CommunicationUtils.DecodeCOBS(new byte[] { 0x05, 0x01, 0x02 }, 2));
            Assert.Throws<FormatException>(() => CommunicationUtils.DecodeCOBS(new byte[] { 0x03, 0x01, 0x00, 0x02 }, 2));
            Assert.Throws<FormatException>(() => CommunicationUtils.DecodeCOBS(new byte[] { 0x02, 0x01 }, 2));

            // No delimiter yet: the partial frame stays in the buffer.
            byte[] partial = line.Take(line.Length - 1).ToArray();
            Assert.Null(CommunicationUtils.RemoveFirstFrame(ref partial));
            Assert.Equal(line.Length - 1, partial.Length);
        }

        [Fact]
        public void ConfigurationPages_ParseFromBytes_AndWriteBackByteIdentical()
        {
            var random = new Random(7);
            byte[] Page() { var b = new byte[256]; random.NextBytes(b); return b; }

            foreach (Func<byte[], byte[]> roundTrip in new Func<byte[], byte[]>[]
            {
                b => new K2Configuration0(b).ToRawByte(),
                b => new K2Configuration2(b).ToRawByte(),
                b => new K2Configuration4(b).ToRawByte(),
                b => new K2Configuration5(b).ToRawByte(),
                b => new K0Configuration0(b).ToRawByte(),
                b => new K0Configuration4(b).ToRawByte(),
            })
            {
                byte[] page = Page();
                Assert.Equal(page, roundTrip(page));
            }

            // Dealer page: the text fields decode from their offsets, an edit changes only its own field.
            byte[] raw = Page();
            raw[1] = (byte)PRODUCT_FAMILY_ENUM.ANALYZER;
            "X4F2".Select((c, i) => raw[14 + i] = (byte)c).ToArray();
            raw[18] = 0x00;
            "K2 TEST".Select((c, i) => raw[23 + i] = (byte)c).ToArray();
            raw[30] = 0x00;
            raw[48] = 0x05;
            raw[49] = 0x01;

            var cfg2 = new K2Configuration2(raw);
            Assert.Equal(0x4F2u, cfg2.Sernum);
            Assert.Equal("K2 TEST", cfg2.Model);
            Assert.Equal((ushort)0x0105, cfg2.GasPosition);

            cfg2.Model = "K2 NEW MODEL";
            byte[] written = cfg2.ToRawByte();
            Assert.Equal("K2 NEW MODEL", new K2Configuration2(written).Model);
            Assert.Equal(raw.Take(23), written.Take(23));
            Assert.Equal(raw.Skip(48), written.Skip(48));
        }

        [Fact]
        public void Analysis_BuiltFromRawSampleBytes()
        {
            var data = new K2DataStructs.ANALYSIS
            {
                number = 12,
                date = DataStructs.DATE.FromDateTime(new DateTime(2024, 3, 5, 10, 20, 30)),
                mode = DATA_LOGGER_MODE_ENUM.DATA_LOGGER_UNI10389,
                gas = new DataStructs.M64RAW[12],
                smoke = new DataStructs.SMOKE { smoke1 = 1, smoke2 = 2, smoke3 = 3, smokeAVG = 2 },
                free = new byte[656],
            };
            // 1234.5 ppm of CO: value 12345, resolution -1, status OK, type TYPE_CO.
            data.gas[1] = new m64(12345, -1, false, MEAS_STATUS_ENUM.MEAS_OK, MEAS_TYPE_ENUM.TYPE_CO).ToM64RAW();
            byte[] raw = new VComBindable().ToRawByte(data);
            Assert.Equal(1020, raw.Length);

            var analysis = new K2Analysis(raw);

            Assert.Equal(12, analysis.Number);
            Assert.Equal(new DateTime(2024, 3, 5, 10, 20, 30), analysis.Date.ToDateTime());
            Assert.Equal(DATA_LOGGER_MODE_ENUM.DATA_LOGGER_UNI10389, analysis.Mode);
            m64 co = analysis.GetM64Gas(1);
            Assert.Equal(1234.5m, co.ToDecimal());
            Assert.Equal(MEAS_TYPE_ENUM.TYPE_CO, co.Type);
            Assert.Equal("1 2 3 (2)", analysis.SmokeToString);
            Assert.Equal(raw, analysis.Copy().ToRawByte());
        }

        [Fact]
        public void VersionData_AcceptsOnlyKnownProtocolAndConfigurations()
        {
            byte[] Version(byte major, DEALER_ENUM dealer)
            {
                var v = new DataStructs.VCOM_VERSION_DATA_T
                {
                    vcom_protocol_version_major = major,
                    vcom_protocol_version_minor = CommandConstants.PROTOCOL_MINOR,
                    cfg_manuf_pattern = K2Constants.PATTERN,
                    cfg_type_manuf = new DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.ANALYZER, (byte)TRADEMARK_ENUM.SWITZERLAND, (byte)DEALER_ENUM.DEALER_GALRELIA),
                    cfg_deal_pattern = K2Constants.PATTERN,
                    cfg_type_deal = new DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.ANALYZER, (byte)TRADEMARK_ENUM.SWITZERLAND, (byte)dealer),
                    cfg_manuf_sernum = new byte[9], cfg_manuf_model = new byte[49], cfg_deal_sernum = new byte[9], cfg_deal_model = new byte[49],
                    cfg_user_version = K2Constants.USER_CFG_VERSION, alarm_version = K2Constants.ALARM_VERSION,
                    maintenance_version = K2Constants.MAINTENANCE_VERSION, combustible_version = K2Constants.COMB_VERSION,
                    calibration_version = K2Constants.CALIB_VERSION, plant_version = K2Constants.PLANT_VERSION,
                    analysis_version = K2Constants.ANALYSIS_VERSION, calculation_version = K2Constants.CALCULATION_VERSION,
                    dataout_version = K2Constants.DATA_OUTPUT_VERSION, record_version = K2Constants.RECORD_VERSION,
                    sample_version = K2Constants.SAMPLE_VERSION,
                };
                return new VComBindable().ToRawByte(v);
            }

            Assert.Equal(140, Version(CommandConstants.PROTOCOL_MAJOR, DEALER_ENUM.DEALER_GALRELIA_GMBH).Length);
            var ok = new K2VComVersionDataT(Version(CommandConstants.PROTOCOL_MAJOR, DEALER_ENUM.DEALER_GALRELIA_GMBH));
            Assert.Equal(e_VersionDataValidation.OK, ok.Validation);
            Assert.Equal(DEALER_ENUM.DEALER_GALRELIA_GMBH, ok.Dealer);

            Assert.Equal(e_VersionDataValidation.PROTOCOL_VERSION, new K2VComVersionDataT(Version(1, DEALER_ENUM.DEALER_GALRELIA)).Validation);
            Assert.Equal(e_VersionDataValidation.DEALER, new K2VComVersionDataT(Version(CommandConstants.PROTOCOL_MAJOR, DEALER_ENUM.GENERIC_RETAILER)).Validation);
        }
    }
}
