/*
 * Runs the analyzer library's framing, data model, session, report and export code against
 * in-memory bytes and a simulated device; no real serial line is used. Encode and Decode frame
 * bytes the way the line does (CRC appended, then COBS), and DeviceVCom uses both to play the
 * analyzer: it decodes each written request and sends answer frames back through ReceivedData.
 * K2MemoryNodes builds one memory as 1024-byte device nodes, and that memory feeds the download,
 * report, CSV, XML and export tests. The asynchronous tests wait on a TaskCompletionSource raced
 * against a 5 second delay, so a lost answer fails the test instead of hanging it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Xml;
using AASW08_Lib.Core;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.K0.Data.Analyzer;
using AASW08_Lib.Core.K1;
using AASW08_Lib.Core.K1.Data.Analyzer;
using AASW08_Lib.Core.K1.Report;
using AASW08_Lib.Core.K2.Data.Analyzer;
using AASW08_Lib.Core.K6.Data.Analyzer;
using MITEVEX.Lang.Core;
using ANALYSIS_LIST_ENUM = AASW08_Lib.Core.Data.Analyzer.ANALYSIS_LIST_ENUM;
using AASW08_Lib.Core.Report;
using AASW08_Lib.Core.Data.Utils;
using MITEVEX.VCom;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 001 (AASW08_Lib): analyzer frames and the device data model, through the library's own classes.
    /// </summary>
    [Collection("AnalyzerDataProvider")]
    public class AnalyzerLibTests
    {
        /// <summary>
        /// Frames bytes for the line: the CRC is appended with an empty addon for the Analyzer
        /// family over USB, then the result is COBS encoded. Each call passes a one-element list,
        /// so element 0 of the encoded list is the whole line frame.
        /// </summary>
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
            // RemoveFirstFrame cuts the bytes up to the first delimiter off the front of the
            // buffer, which is passed by ref. A caller can therefore call Decode again on the same
            // buffer to read the next frame.
            byte[] cobs = CommunicationUtils.RemoveFirstFrame(ref buffer);
            byte[] received = CommunicationUtils.DecodeCOBS(cobs, 2);
            // The last two decoded bytes are the CRC, read with BitConverter in the machine's byte
            // order; the bytes before them are the frame data checked against it.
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
            // The payload has a zero at every seventh byte (0, 7, 14, ...) and is 600 bytes long.
            // This makes COBS replace many zeros and split the data across several blocks, because
            // one COBS block holds at most 254 bytes.
            byte[] payload = Enumerable.Range(0, 600).Select(i => (byte)(i % 7 == 0 ? 0 : i)).ToArray();
            byte[] answer = CommandConstants.Frame(CommandConstants.FUEL_FUNCTION, payload: payload);

            // After encoding, each frame may contain a zero only as its closing delimiter. The
            // count of 2 on the next line proves that every zero in the payload was encoded away.
            byte[] line = Encode(request).Concat(Encode(answer)).ToArray();
            Assert.Equal(2, line.Count(b => b == 0));

            // The line arrives in two chunks cut inside the second frame.
            byte[] buffer = new byte[0];
            // The request frame is much shorter than 300 bytes, so the cut at 300 falls inside the
            // answer frame. GetLinearBuffer must join the two chunks before the second frame can
            // be removed whole.
            CommunicationUtils.GetLinearBuffer(ref buffer, new[] { line.Take(300).ToArray(), line.Skip(300).ToArray() });

            Assert.Equal(request, Decode(ref buffer, out bool ok1));
            Assert.True(ok1);
            byte[] data = Decode(ref buffer, out bool ok2);
            Assert.True(ok2);
            // Both frames have been removed, so nothing may stay behind in the line buffer.
            Assert.Empty(buffer);

            Assert.Equal(CommandConstants.FUEL_FUNCTION, data[CommandConstants.COMMAND_ID_INDEX]);
            // The payload length field is read as a ushort at PAYLOAD_LENGTH_INDEX. It must give
            // 600 back, a value larger than one byte can hold.
            Assert.Equal(600, BitConverter.ToUInt16(data, CommandConstants.PAYLOAD_LENGTH_INDEX));
            Assert.Equal(payload, data.Skip(CommandConstants.HEADER_LENGTH).ToArray());
            // FUEL_REQ was called with true and 3, and the test expects them as 1 and 3 in the two
            // write argument bytes.
            Assert.Equal(1, request[CommandConstants.WRITE_ARG1_INDEX]);
            Assert.Equal(3, request[CommandConstants.WRITE_ARG2_INDEX]);
        }

        [Fact]
        public void Frame_WithBadCrcOrBrokenCobs_IsRejected()
        {
            byte[] line = Encode(CommandConstants.VERSION);

            // A bit changed on the line in the last CRC byte: still a COBS frame, but the CRC does not match.
            byte[] damaged = (byte[])line.Clone();
            // The last byte of the line is the delimiter, so Length - 2 is the last encoded byte,
            // which carries part of the CRC.
            int i = damaged.Length - 2;
            // Flipping bit 0x10 of a byte that equals 0x10 would give 0x00, which is a delimiter
            // and would split the frame. In that case bit 0x20 is flipped instead (0x10 becomes
            // 0x30), so the frame stays one valid COBS frame whose CRC no longer matches.
            damaged[i] ^= (byte)(damaged[i] == 0x10 ? 0x20 : 0x10);
            Decode(ref damaged, out bool ok);
            Assert.False(ok);

            // The CRC covers the addon (session token) too.
            byte[] data = CommandConstants.VERSION;
            // The CRC is computed over the data together with the addon text. The same CRC must
            // pass with the same addon and fail with a different one.
            ushort crc = CommunicationUtils.CalcCRC(data, "token");
            Assert.True(CommunicationUtils.CheckCRC(data, "token", crc, false));
            Assert.False(CommunicationUtils.CheckCRC(data, "other", crc, false));

            // A block length running past the frame end, a 0x00 inside, a frame too short.
            Assert.Throws<FormatException>(() => CommunicationUtils.DecodeCOBS(new byte[] { 0x05, 0x01, 0x02 }, 2));
            // The block code 0x03 promises two non-zero bytes, and one of the two is 0x00. A raw
            // zero is never valid inside a COBS frame.
            Assert.Throws<FormatException>(() => CommunicationUtils.DecodeCOBS(new byte[] { 0x03, 0x01, 0x00, 0x02 }, 2));
            // This one-block frame decodes to a single byte, which is fewer than the 2 passed as
            // the second argument. Both this case and the ones above must raise FormatException
            // instead of returning partial data.
            Assert.Throws<FormatException>(() => CommunicationUtils.DecodeCOBS(new byte[] { 0x02, 0x01 }, 2));

            // No delimiter yet: the partial frame stays in the buffer.
            byte[] partial = line.Take(line.Length - 1).ToArray();
            // Without its closing delimiter the frame is incomplete. RemoveFirstFrame must return
            // null and leave every byte in the buffer, so the rest can be appended when it
            // arrives.
            Assert.Null(CommunicationUtils.RemoveFirstFrame(ref partial));
            Assert.Equal(line.Length - 1, partial.Length);
        }

        [Fact]
        public void ConfigurationPages_ParseFromBytes_AndWriteBackByteIdentical()
        {
            // The fixed seed makes the random pages the same on every run, so a failing round trip
            // can be reproduced.
            var random = new Random(7);
            byte[] Page() { var b = new byte[256]; random.NextBytes(b); return b; }

            // Every page class must write back each of the 256 bytes it was given, reserved and
            // unused bytes included, or a write to the device would change fields the user never
            // touched.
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
            // Byte 1 is set to the analyzer product family before the dealer page is parsed.
            raw[1] = (byte)PRODUCT_FAMILY_ENUM.ANALYZER;
            "X4F2".Select((c, i) => raw[14 + i] = (byte)c).ToArray();
            // The zero ends the serial number text that starts at offset 14.
            raw[18] = 0x00;
            "K2 TEST".Select((c, i) => raw[23 + i] = (byte)c).ToArray();
            // The model text fills offsets 23 to 29, and the zero at 30 ends it.
            raw[30] = 0x00;
            // Bytes 48 and 49 hold the gas position low byte first: 0x05 is the low byte and 0x01
            // the high byte, which gives 0x0105.
            raw[48] = 0x05;
            raw[49] = 0x01;

            var cfg2 = new K2Configuration2(raw);
            Assert.Equal(0x4F2u, cfg2.Sernum);
            Assert.Equal("K2 TEST", cfg2.Model);
            Assert.Equal((ushort)0x0105, cfg2.GasPosition);

            // The new model text is 12 characters long (offsets 23 to 34). Its write may change
            // only the model field: the bytes before 23 and those from 48 on must stay as they
            // were.
            cfg2.Model = "K2 NEW MODEL";
            byte[] written = cfg2.ToRawByte();
            Assert.Equal("K2 NEW MODEL", new K2Configuration2(written).Model);
            Assert.Equal(raw.Take(23), written.Take(23));
            Assert.Equal(raw.Skip(48), written.Skip(48));
        }

        [Fact]
        public void Analysis_BuiltFromRawSampleBytes()
        {
            // The struct is filled field by field. Arrays are given the exact lengths the
            // marshalled layout expects (12 gas values, 624 free bytes), so ToRawByte can lay out
            // the record.
            var data = new K2DataStructs.ANALYSIS
            {
                number = 12,
                date = DataStructs.DATE.FromDateTime(new DateTime(2024, 3, 5, 10, 20, 30)),
                mode = DATA_LOGGER_MODE_ENUM.DATA_LOGGER_UNI10389,
                gas = new DataStructs.M64RAW[12],
                smoke = new DataStructs.SMOKE { smoke1 = 1, smoke2 = 2, smoke3 = 3, smokeAVG = 2 },
                free = new byte[624],
            };
            // 1234.5 ppm of CO: value 12345, resolution -1, status OK, type TYPE_CO.
            data.gas[1] = new m64(12345, -1, false, MEAS_STATUS_ENUM.MEAS_OK, MEAS_TYPE_ENUM.TYPE_CO).ToM64RAW();
            // The marshalled analysis must be exactly 1020 bytes long for K2Analysis to parse it.
            byte[] raw = new VComBindable().ToRawByte(data);
            Assert.Equal(1020, raw.Length);

            var analysis = new K2Analysis(raw);

            Assert.Equal(12, analysis.Number);
            Assert.Equal(new DateTime(2024, 3, 5, 10, 20, 30), analysis.Date.ToDateTime());
            Assert.Equal(DATA_LOGGER_MODE_ENUM.DATA_LOGGER_UNI10389, analysis.Mode);
            // A value of 12345 with resolution -1 means 12345 × 10^-1, which is 1234.5.
            m64 co = analysis.GetM64Gas(1);
            Assert.Equal(1234.5m, co.ToDecimal());
            Assert.Equal(MEAS_TYPE_ENUM.TYPE_CO, co.Type);
            // The three smoke readings are written with spaces between them, followed by their
            // average in brackets.
            Assert.Equal("1 2 3 (2)", analysis.SmokeToString);
            // Copy must keep every byte, so the copy serializes back to the original raw bytes.
            Assert.Equal(raw, analysis.Copy().ToRawByte());
        }

        [Fact]
        public void Copies_AndUpdates_KeepTheirData()
        {
            // A user fuel updated while the list holds only the current fuel.
            var k2 = new K2AnalyzerData();
            // The fuel number is 40. FuelUpdateUser with another fuel of the same number must
            // replace the held entry and not add a second one, and FuelsAll must then hold the new
            // instance itself.
            k2.FuelsAddCurrent(k2.FuelFromEmpty(40));
            FuelLib updated = k2.FuelFromEmpty(40);
            k2.FuelUpdateUser(updated);
            Assert.Same(updated, Assert.Single(k2.FuelsAll));

            // An operator renamed through the indexer, then copied.
            var operators = new Operators(new byte[Marshal.SizeOf<DataStructs.OPERATOR>()]);
            // A name set through the indexer must survive Copy at the same index.
            operators[2] = "Anna";
            Assert.Equal("Anna", operators.Copy()[2]);

            // A K1 memory copied with its samples and its average.
            var analysis = new byte[Marshal.SizeOf<K1DataStructs.ANALYSIS>()];
            // 1080 bytes are passed with 1 for the K1 memory. Copy must bring along both the
            // sample set at index 0 and the average sample.
            var memory = new K1Memory(new byte[1080], 1);
            memory.SetAnalysis(0, analysis);
            memory.SetAnalysisAvg(analysis);
            var copy = (K1Memory)memory.Copy();
            Assert.Single(copy.Samples);
            Assert.NotNull(copy.SampleAvg);
        }

        [Fact]
        public void AnalyzerData_SerializedAndReadBack_KeepsItsUserFuels()
        {
#pragma warning disable SYSLIB0050 // the constructors that ISerializable asks for
            // This follows what a formatter does: GetObjectData fills a SerializationInfo, then
            // the (info, context) constructor is called through reflection on the same runtime
            // type.
            var context = new System.Runtime.Serialization.StreamingContext();
            foreach (AnalyzerData data in new AnalyzerData[] { new K0AnalyzerData(), new K2AnalyzerData(), new K6AnalyzerData() })
            {
                data.FuelsAddCurrent(data.FuelFromEmpty(40));
                var info = new System.Runtime.Serialization.SerializationInfo(data.GetType(), new System.Runtime.Serialization.FormatterConverter());
                ((System.Runtime.Serialization.ISerializable)data).GetObjectData(info, context);
                // Activator calls the serialization constructor of the concrete family type, so
                // each subclass must provide one.
                var back = (AnalyzerData)Activator.CreateInstance(data.GetType(), info, context);
                Assert.Equal(40u, Assert.Single(back.FuelsAll).Number);
            }
            // A report header given as text (J1) keeps its text.
            var headerInfo = new System.Runtime.Serialization.SerializationInfo(typeof(Headers), new System.Runtime.Serialization.FormatterConverter());
            // A header built from a single text must return that text as FullHeader after the
            // serialization round trip.
            new Headers("Rossi srl").GetObjectData(headerInfo, context);
            Assert.Equal("Rossi srl", new Headers(headerInfo, context).FullHeader);
#pragma warning restore SYSLIB0050

            // Before any configuration is read.
            foreach (AnalyzerData data in new AnalyzerData[] { new K0AnalyzerData(), new K1AnalyzerData(), new K2AnalyzerData(), new K6AnalyzerData() })
                data.GetSerializationHash();
        }

        [Fact]
        public void K1Labels_WithoutAnalyzerData_NeedNoConfiguration()
        {
            // The strings manager gets null for its analyzer data. Labels and units must still
            // resolve without a configuration.
            var strings = new K1ReportStringsManager(null);
            Assert.Equal(LanguageManager.Instance[1105], strings.GetLabel((byte)AnalysisIndex.T_FLUE, null, null));
            // Lambda is expected to have no unit, so an empty string comes back.
            Assert.Equal("", strings.GetMU((byte)AnalysisIndex.LAMBDA, null));
        }

        [Fact]
        public void VersionData_AcceptsOnlyKnownProtocolAndConfigurations()
        {
            // Builds the 140-byte version answer of a K2. The protocol major and the dealer byte
            // of the dealer configuration type can vary; every other field matches the K2
            // constants.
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

            // The marshalled version struct must be 140 bytes, which is the length the K2 version
            // parser reads.
            Assert.Equal(140, Version(CommandConstants.PROTOCOL_MAJOR, DEALER_ENUM.DEALER_GALRELIA_GMBH).Length);
            var ok = new K2VComVersionDataT(Version(CommandConstants.PROTOCOL_MAJOR, DEALER_ENUM.DEALER_GALRELIA_GMBH));
            // With the current protocol and the dealer value chosen here, validation is expected
            // to be OK and the dealer to be read from the dealer configuration type.
            Assert.Equal(e_VersionDataValidation.OK, ok.Validation);
            Assert.Equal(DEALER_ENUM.DEALER_GALRELIA_GMBH, ok.Dealer);

            // Only the major protocol number changes here, so validation names the protocol
            // version as the cause.
            Assert.Equal(e_VersionDataValidation.PROTOCOL_VERSION, new K2VComVersionDataT(Version(1, DEALER_ENUM.DEALER_GALRELIA)).Validation);
            // Only the dealer changes here: a generic retailer dealer with the current protocol is
            // refused with the dealer result.
            Assert.Equal(e_VersionDataValidation.DEALER, new K2VComVersionDataT(Version(CommandConstants.PROTOCOL_MAJOR, DEALER_ENUM.GENERIC_RETAILER)).Validation);
        }
            /// <summary>
        /// Plays the analyzer on the other side of the link: each written frame is COBS decoded and CRC checked,
        /// and the frames the answer function returns for it go back framed (CRC + COBS) through ReceivedData.
        /// </summary>
        private sealed class DeviceVCom : IVCom
        {
            /// <summary>
            /// Maps each decoded request to the answer frames to send back. An empty list models a
            /// device that never answers.
            /// </summary>
            private readonly Func<byte[], List<byte[]>> answer;
            /// <summary>
            /// Counts write calls. It is incremented with Interlocked because the communication
            /// manager may write from another thread than the one that reads the count.
            /// </summary>
            public int FramesWritten;

            public DeviceVCom(Func<byte[], List<byte[]>> answer) { this.answer = answer; }

            public string Version => "test";
            public e_VComLayer Layer => e_VComLayer.Usb;
            public e_VComStatus Status { get; private set; } = e_VComStatus.Idle;
            public e_VComErrors Errors => e_VComErrors.None;
            public Action<e_VComStatus> StatusChanged { get; set; }
            public Action<string> DeviceFound { get; set; }
            public Action<byte[]> ReceivedData { get; set; }
            public string CurrentDevice { get; private set; } = "";
            public bool IsOpen => Status == e_VComStatus.Open;
            public bool IsAlive => IsOpen;
            public bool IsPingable => IsOpen;
            public void DisposeDelegate() { }
            public int ScanStart(int scanTimeoutMs) => 0;
            public void ScanStop() { }
            public void ClearBuffer() { }
            /// <summary>
            /// Going back to Idle makes IsOpen, IsAlive and IsPingable false again.
            /// </summary>
            public void ConnectStop() { Status = e_VComStatus.Idle; }

            /// <summary>
            /// The connection opens at once and StatusChanged is raised with Open. There is no
            /// scan, and the device name is only stored.
            /// </summary>
            public int ConnectStart(string deviceName, int scanTimeoutMs, int connectTimeoutMs)
            {
                CurrentDevice = deviceName;
                Status = e_VComStatus.Open;
                StatusChanged?.Invoke(Status);
                return 0;
            }

            /// <summary>
            /// A request whose CRC fails gets no answer, like a device that drops a damaged frame.
            /// The write itself still reports every byte as written.
            /// </summary>
            public Task<int> WriteData(byte[] command)
            {
                Interlocked.Increment(ref FramesWritten);
                byte[] buffer = command;
                byte[] request = Decode(ref buffer, out bool crcOk);
                if (crcOk)
                {
                    // The answer frames come in order, after the write returned, as a serial line delivers them.
                    List<byte[]> lines = answer(request).Select(Encode).ToList();
                    // The replies are delivered on a worker thread, one after another, so the
                    // manager sees them only after WriteData has returned. ForEach keeps them in
                    // list order.
                    Task.Run(() => lines.ForEach(line => ReceivedData?.Invoke(line)));
                }
                return Task.FromResult(command.Length);
            }
        }

        private static async Task<LibCommunicationManager> Connected(DeviceVCom device)
        {
            var comm = new LibCommunicationManager(device, CommunicationEnums.e_DeviceFamily.Analyzer);
            // A result of 0 from Connect is what these tests expect for a successful connection to
            // the simulated device.
            Assert.Equal(0, await comm.Connect("/dev/test", 0, 500, 500, 3, 1000));
            return comm;
        }

        /// <summary>
        /// Answer frame of <paramref name="function"/> with <paramref name="remaining"/> frames still to come.
        /// </summary>
        private static byte[] Answer(byte function, ushort remaining, byte[] payload)
        {
            // The remaining count is written low byte first after the frame is built. For example,
            // remaining 300 (0x012C) is stored as 0x2C followed by 0x01.
            byte[] frame = CommandConstants.Frame(function, payload: payload);
            frame[CommandConstants.PART_NUMBER_INDEX] = (byte)(remaining & 0xFF);
            frame[CommandConstants.PART_NUMBER_INDEX + 1] = (byte)(remaining >> 8);
            return frame;
        }

        /// <summary>
        /// Measures are written in the culture of the language manager (another test may switch it): compare with a dot.
        /// </summary>
        private static string Dot(string s) => s?.Replace(',', '.');

        private static readonly DateTime RecordDate = new DateTime(2024, 5, 6, 7, 8, 9);

        /// <summary>
        /// A K2 memory as the device stores it: the record node, then per sample its sample and calculation nodes (1024 bytes each).
        /// </summary>
        private static List<byte[]> K2MemoryNodes()
        {
            // The record node holds the memory number 3, the client and burner texts, and
            // RecordDate. RecordDate is also used to derive the sample dates and is compared in
            // the assertions.
            var record = new K2Record(new byte[1024]) { Number = 3, Client = "ACME", Burner = "Boiler 1", RecordingDate = DataStructs.DATE.FromDateTime(RecordDate) };
            var nodes = new List<byte[]> { record.ToRawByte() };
            // Two samples are built, each dated n minutes after the record. Their flue
            // temperatures are 150.1 and 150.2 (1501 and 1502 at resolution -1).
            for (ushort n = 1; n <= 2; n++)
            {
                var analysis = new K2DataStructs.ANALYSIS
                {
                    number = n,
                    date = DataStructs.DATE.FromDateTime(RecordDate.AddMinutes(n)),
                    gas = new DataStructs.M64RAW[12],
                    free = new byte[624],
                    Tflue = new m64(1500 + n, -1, false, MEAS_STATUS_ENUM.MEAS_OK, MEAS_TYPE_ENUM.TYPE_DUMMY).ToM64RAW(),
                };
                // O2 is 30 + n at resolution -1, which is 3.1 for the first sample and 3.2 for the
                // second. CO2 is 9.5 for both, with the flag argument true only on the first
                // sample; the report test later expects this to set the CO2 alarm.
                var calculation = new K2DataStructs.CALCULATION
                {
                    tag_id = 2,
                    gasO2 = new m64(30 + n, -1, false, MEAS_STATUS_ENUM.MEAS_OK, MEAS_TYPE_ENUM.TYPE_O2).ToM64RAW(),
                    gasCO2 = new m64(95, -1, n == 1, MEAS_STATUS_ENUM.MEAS_OK, MEAS_TYPE_ENUM.TYPE_DUMMY).ToM64RAW(),
                    gas_ref0 = new DataStructs.M64RAW[12],
                    gas_refO2 = new DataStructs.M64RAW[12],
                    free = new byte[574],
                };
                // A sample node carries tag 1 and a calculation node tag 2, and the two alternate
                // after the record node. This gives 5 nodes in total.
                nodes.Add(new VComBindable().ToRawByte(new K2DataStructs.SAMPLE { tag_id = 1, analysis = analysis, free = new byte[2] }));
                nodes.Add(new VComBindable().ToRawByte(calculation));
            }
            Assert.All(nodes, node => Assert.Equal(1024, node.Length));
            return nodes;
        }

        private static K2Record K2Memory()
        {
            // Node 0 is the record. After it, node i is a sample and node i + 1 is that sample's
            // calculation, so the loop steps by 2.
            List<byte[]> nodes = K2MemoryNodes();
            var record = new K2Record(nodes[0]);
            for (int i = 1; i < nodes.Count; i += 2)
                record.Samples.Add(new K2Sample(nodes[i]) { Calculation = new K2Calculation(nodes[i + 1]) });
            return record;
        }

        private static ReportData K2Report()
        {
            // Only O2, CO2 and flue temperature are asked for. The fuel, sensor list and
            // configuration page are zeroed or empty.
            byte[] analysesList = { (byte)ANALYSIS_LIST_ENUM.ANALYSIS_LIST_GasO2, (byte)ANALYSIS_LIST_ENUM.ANALYSIS_LIST_GasCO2, (byte)ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tflue };
            var fuel = new Fuel(new byte[Marshal.SizeOf<DataStructs.COMBUSTIBLE>()]);
            // The manager is disposed once the report data has been produced. The returned
            // ReportData does not depend on it.
            using (ReportManager manager = ReportManager.Factory(e_AnalyzerType.K2, DEALER_ENUM.DEALER_GALRELIA))
                return manager.GetReportData(K2Memory(), analysesList, "K2 TEST", "1234", new List<SensorLib>(),
                    new K2Configuration5(new byte[256]), fuel, 0, default(ANALYSIS_AVAIL_ENUM));
        }

        /// <summary>
        /// Each test uses the same report settings. Only the file creation type can be chosen, and
        /// it defaults to multiple files.
        /// </summary>
        private static ReportSettings Settings(AnalyzerReportFileCreationType split = AnalyzerReportFileCreationType.MultipleFiles)
            => new ReportSettings("", 500, 1, ";", null, null, false, "", "", "", "", "", split, false,
                true, true, true, true, true, CSV_REPORT_TYPE_FORMAT.MODELS_AS_ROWS, false);

        [Fact]
        public async Task RecordDownload_ThroughCommunicationManager_ParsedIntoRecordWithSamples()
        {
            List<byte[]> nodes = K2MemoryNodes();
            byte[] asked = null;
            var device = new DeviceVCom(request =>
            {
                asked = request;
                // Each node goes in two 512 byte halves, the remaining frames counting down to 0.
                var halves = nodes.SelectMany(n => new[] { n.Take(512).ToArray(), n.Skip(512).ToArray() }).ToList();
                return halves.Select((h, i) => Answer(request[CommandConstants.COMMAND_ID_INDEX], (ushort)(halves.Count - 1 - i), h)).ToList();
            });
            LibCommunicationManager comm = await Connected(device);
            try
            {
                var done = new TaskCompletionSource<(LibSessionManager.ExitCode, Request)>();
                // The completion callback receives the exit code and the request. The request's
                // UserState carries the parsed record.
                new K2LibSessionManager(comm).StartDownloadRecordSingle(3, (code, req) => done.TrySetResult((code, req)), null);
                // If the callback has not fired within 5 seconds, the delay wins the race and the
                // test fails instead of hanging.
                Assert.True(await Task.WhenAny(done.Task, Task.Delay(5000)) == done.Task);

                var (code, req) = done.Task.Result;
                Assert.Equal(LibSessionManager.ExitCode.Success, code);
                Assert.Equal(CommandConstants.DOWNLOAD_RECORDS_FUNCTION, asked[CommandConstants.COMMAND_ID_INDEX]);
                Assert.Equal(3, asked[CommandConstants.WRITE_ARG1_INDEX]);

                var record = Assert.IsType<K2Record>(req.UserState);
                Assert.Equal(3u, record.Number);
                Assert.Equal("ACME", record.Client);
                Assert.Equal(RecordDate, record.Datetime);
                Assert.Equal(new uint[] { 1, 2 }, record.Samples.Select(s => s.Number));
                // The second sample's O2 is 32 at resolution -1, which is 3.2. Dot keeps the
                // comparison independent of the culture's decimal separator.
                Assert.Equal("3.2", Dot(((Sample)record.Samples[1]).Calculation.GasO2));
            }
            finally { comm.Stop(); }
        }

        [Fact]
        public async Task RequestToSilentDevice_IsRetriedThenFails()
        {
            // The answer function returns no frames, so every request times out.
            var device = new DeviceVCom(request => new List<byte[]>());
            LibCommunicationManager comm = await Connected(device);
            try
            {
                var failed = new TaskCompletionSource<string>();
                Request request = Request.New(CommandConstants.VERSION);
                request.TimeoutMs = 150;
                // With Retries set to 3 and each attempt waiting 150 ms, the device must see
                // exactly three writes. Retries therefore counts every attempt, the first one
                // included, and the failure reason must begin with "End of retries".
                request.Retries = 3;
                request.Action = (data, req) => failed.TrySetResult("answered");
                request.ActionFail = (reason, req, ex, stats) => failed.TrySetResult(reason);
                comm.AddRequest(request);

                Assert.True(await Task.WhenAny(failed.Task, Task.Delay(5000)) == failed.Task);
                Assert.StartsWith("End of retries", failed.Task.Result);
                Assert.Equal(3, device.FramesWritten);
            }
            finally { comm.Stop(); }
        }

        [Fact]
        public void K2Report_FromMemory_HasHeaderAndOneColumnPerSample()
        {
            ReportData report = K2Report();

            // Both samples of the memory must count, and each must fill one data column.
            Assert.Equal(2, report.GetSamplesCount(true));
            string[,] data = report.DataMatrix;
            // Sample columns start right after the unit column, so the first sample sits at
            // MU_COLUMN_INDEX + 1.
            int col = ReportData.MU_COLUMN_INDEX + 1;
            Assert.Equal("1", data[ReportData.DATA_NUMBER_ROW_INDEX, col]);
            Assert.Equal("2", data[ReportData.DATA_NUMBER_ROW_INDEX, col + 1]);

            // The O2 row is found by its tag and not by a fixed index, so the test does not depend
            // on the row order. Single also proves the tag appears exactly once.
            int o2 = Enumerable.Range(0, data.GetLength(0)).Single(r => data[r, ReportData.TAG_COLUMN_INDEX] == ReportStringsManager.TAG_02_PERC);
            Assert.Equal("3.1", Dot(data[o2, col]));
            Assert.Equal("3.2", Dot(data[o2, col + 1]));
            // Only the first sample had its CO2 flag set in K2MemoryNodes, and the report is
            // expected to mark the CO2 tag in AlarmsVolatile.
            Assert.True(report.AlarmsVolatile[ReportStringsManager.TAG_C02_PERC]);

            Assert.Equal("K2 TEST", report.HeaderMatrix[ReportData.HEADER_MODEL_ROW_INDEX, col]);
            Assert.Equal("1234", report.HeaderMatrix[ReportData.HEADER_SERIAL_NUMBER_ROW_INDEX, col]);
            // Header row 3 is expected to hold the client text of the record.
            Assert.Equal("ACME", report.HeaderMatrix[3, col]);
        }

        [Fact]
        public void K2Report_ExportedAsCsvAndXml_ReadsBack()
        {
            ReportData report = K2Report();
            string dir = Directory.CreateTempSubdirectory("aasw08").FullName;
            try
            {
                // ExportData returns the paths it wrote. Single proves that one report gives
                // exactly one CSV file.
                string csv = Assert.Single(((IReportCreator)CSVReportCreator.Instance).ExportData(new List<ReportData> { report }, Path.Combine(dir, "report.csv"), Settings()));
                string[] lines = File.ReadAllLines(csv).Select(Dot).ToArray();
                Assert.Contains(lines, l => l.EndsWith(";;K2 TEST;"));
                // The O2 row must end with both sample values, separated by semicolons, and no
                // other line may end that way.
                Assert.Single(lines, l => l.EndsWith(";3.1;3.2;"));

                string xml = Assert.Single(((IReportCreator)XMLReportCreator.Instance).ExportData(new List<ReportData> { report }, Path.Combine(dir, "report.xml"), Settings()));
                var doc = new XmlDocument();
                doc.Load(xml);
                // The XML export holds one Sample element per sample, with each measure as a child
                // element named by its tag.
                XmlNodeList samples = doc.SelectNodes("//AnalyzerData/Sample");
                Assert.Equal(2, samples.Count);
                Assert.Equal("3.2", Dot(samples[1].SelectSingleNode(ReportStringsManager.TAG_02_PERC).InnerText));
                Assert.Equal("ACME", doc.SelectSingleNode("//" + ReportStringsManager.TAG_CLIENT).InnerText);
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void RealTimeReport_WritesTheSnapshotLinesToCsv()
        {
            string dir = Directory.CreateTempSubdirectory("aasw08rt").FullName;
            // The last two factory arguments are passed as 10 and false.
            RealTimeReportManager rt = RealTimeReportManager.Factory(e_AnalyzerType.K2, DEALER_ENUM.DEALER_GALRELIA, Settings(), 10, false);
            try
            {
                Assert.True(rt.StartCSVWriting(Path.Combine(dir, "live.csv"), "run 1"));
                // One realtime response carries the whole report of the two-sample memory.
                rt.EnqueueRealtimeResponse(new K2DataOutput() { PrintReportData = K2Report() });

                // The writer adds the suffix _1 to the file name it was given, so the test waits
                // for live_1.csv and not live.csv.
                string file = Path.Combine(dir, "live_1.csv");
                // Writing happens in the background: the test polls for up to 40 × 100 ms, which
                // is 4 seconds, for the file to appear.
                for (int i = 0; i < 40 && !File.Exists(file); i++)
                    Thread.Sleep(100);
                rt.StopCsv();
                // The pause after StopCsv gives the writer time to flush and close the file before
                // it is read.
                Thread.Sleep(200);

                string[] lines = File.ReadAllLines(file).Select(Dot).ToArray();
                // One line per matrix column: the sample number (set by the writer), date and time, then the measures.
                Assert.Contains(lines, l => l.Contains(";3.1;") && l.StartsWith("1;"));
                Assert.Contains(lines, l => l.Contains(";3.2;"));
            }
            finally
            {
                // Dispose comes before the directory is deleted, so that the writer no longer
                // holds the file.
                rt.Dispose();
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void QrReport_FromTheMemoryQrText_ExportedAsXml()
        {
            // The QR text of a memory (MemorySlotSample.QrRaw): description, value, unit triplets; an empty description
            // is no row, an incomplete last triplet is dropped.
            const string qr = "O2,3.1,%,CO,12,ppm,,7,x,Tflue,150";
            ReportData report;
            // The QR text has four triplets. Description O2 with 3.1 and % gives a row, and so
            // does CO with 12 and ppm. The triplet with an empty description is skipped, and Tflue
            // with 150 is missing its unit and is dropped. That leaves the 2 data rows asserted
            // below.
            using (var manager = (QrReportManager)ReportManager.QrFactory(DEALER_ENUM.DEALER_GALRELIA))
                report = manager.GetReportData("Site A", "Ann", "Lee", "Main St 1", null, null, "Boiler 1", null, null, "Bob", null, null, null, qr);

            Assert.True(report.Qr);
            Assert.Equal(2, report.DataMatrix.GetLength(0));
            // This client header field was given no value (null), and it is expected to show "-".
            Assert.Equal("-", report.HeaderMatrix[ReportData.QR_HEADER_CLIENT_START_INDEX + 4, ReportData.VALUE_COLUMN_INDEX]);

            string dir = Directory.CreateTempSubdirectory("aasw08qr").FullName;
            try
            {
                // QR reports use ExportDataQr, which writes each measure as value and unit joined
                // by "/".
                string xml = Assert.Single(((IReportCreator)XMLReportCreator.Instance).ExportDataQr(new List<ReportData> { report }, Path.Combine(dir, "qr.xml"), Settings()));
                var doc = new XmlDocument();
                doc.Load(xml);
                Assert.Equal("3.1/%", doc.SelectSingleNode("//AnalyzerData/O2").InnerText);
                Assert.Equal("12/ppm", doc.SelectSingleNode("//AnalyzerData/CO").InnerText);
                // Header entries are expected to end in "/" followed by the value given to the
                // manager. Only the end of the text is checked.
                Assert.EndsWith("/Ann", doc.SelectSingleNode("//entryHeaderClient/" + ReportStringsManager.TAG_NAME).InnerText);
                Assert.EndsWith("/Bob", doc.SelectSingleNode("//entryHeaderOperator/" + ReportStringsManager.TAG_OPERATOR).InnerText);
            }
            finally { Directory.Delete(dir, true); }
        }

        /// <summary>
        /// Version data of a K2 of this protocol (VERSION answer, 140 bytes).
        /// </summary>
        private static byte[] K2VersionData()
        {
            // Same layout as the local Version builder in the version test. Here the protocol is
            // the current one and both configuration types carry the same dealer, so the version
            // data should pass validation during the export session.
            var v = new DataStructs.VCOM_VERSION_DATA_T
            {
                vcom_protocol_version_major = CommandConstants.PROTOCOL_MAJOR,
                vcom_protocol_version_minor = CommandConstants.PROTOCOL_MINOR,
                cfg_manuf_pattern = K2Constants.PATTERN,
                cfg_type_manuf = new DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.ANALYZER, (byte)TRADEMARK_ENUM.SWITZERLAND, (byte)DEALER_ENUM.DEALER_GALRELIA),
                cfg_deal_pattern = K2Constants.PATTERN,
                cfg_type_deal = new DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.ANALYZER, (byte)TRADEMARK_ENUM.SWITZERLAND, (byte)DEALER_ENUM.DEALER_GALRELIA),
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

        [Fact]
        public async Task ExportFile_OfAK2_WritesTheXmlOfItsMemory()
        {
            // The K2 on the line: system and version data, configuration pages (4 frames of two 256 byte pages),
            // the current fuel, then memory 3 with one sample.
            List<byte[]> memory = K2MemoryNodes().Take(3).ToList();
            var system = new VComVersionSystemT();
            // The system answer carries the K2 product code, so the session treats the device as a
            // K2.
            K2VComVersionDataT.PRODUCT_CODE.SetString4Class(system.ProductCode);
            var page2 = new K2Configuration2(new byte[256]) { Model = "K2 TEST" };
            // Serial number 4321 is stored in the dealer page that is sent back as part of the
            // configuration answer.
            page2.SerNumSet(4321);
            var device = new DeviceVCom(request =>
            {
                byte function = request[CommandConstants.COMMAND_ID_INDEX];
                switch (function)
                {
                    case CommandConstants.SYS_INFO_FUNCTION:
                        return new List<byte[]> { Answer(function, 0, system.ToRawByte()) };
                    case CommandConstants.VERSION_FUNCTION:
                        return new List<byte[]> { Answer(function, 0, K2VersionData()) };
                    case CommandConstants.READ_CONFIGURATION_FUNCTION:
                        // The configuration answer is 4 frames of 512 bytes, with the remaining
                        // count running 3, 2, 1, 0. The dealer page fills the first 256 bytes of
                        // frame 1, and every other page is zero.
                        return Enumerable.Range(0, 4).Select(i => Answer(function, (ushort)(3 - i), i == 1 ? page2.ToRawByte().Concat(new byte[256]).ToArray() : new byte[512])).ToList();
                    case CommandConstants.FUEL_FUNCTION:
                        return new List<byte[]> { Answer(function, 0, new byte[256]) };
                    case CommandConstants.DOWNLOAD_RECORDS_FUNCTION:
                        var halves = memory.SelectMany(n => new[] { n.Take(512).ToArray(), n.Skip(512).ToArray() }).ToList();
                        return halves.Select((h, i) => Answer(function, (ushort)(halves.Count - 1 - i), h)).ToList();
                    // Any other function gets one empty answer frame, which is enough to
                    // acknowledge it.
                    default: // stop, remote lock, pump off
                        return new List<byte[]> { Answer(function, 0, new byte[0]) };
                }
            });
            string dir = Directory.CreateTempSubdirectory("aasw08export").FullName;
            try
            {
                string xml = Path.Combine(dir, "memory.xml");
                // ExportFile runs the whole session against the simulated device: it connects,
                // reads the device data, downloads memory 3 and writes the XML. It returns the
                // exit code as an int.
                Assert.Equal((int)LibSessionManager.ExitCode.Success, await new LibSessionManager(device).ExportFile("/dev/test", "3", xml));

                var doc = new XmlDocument();
                doc.Load(xml);
                XmlNode capture = doc.SelectSingleNode("/ControlDataSlots/CaptureMeasure");
                Assert.Equal("3", capture.SelectSingleNode(ReportStringsManager.TAG_NUMBER).InnerText);
                Assert.Equal("K2 TEST", capture.SelectSingleNode("model").InnerText);
                Assert.Equal("4321", capture.SelectSingleNode("serialnumber").InnerText);
                // The mnemonic element is expected to carry the client text of the record.
                Assert.Equal("ACME", capture.SelectSingleNode("mnemonic").InnerText);
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void Report_ForFamilyWithoutStringsManager_IsRefused()
        {
            // The J1 and unknown families have no strings manager, so Factory returns null for
            // them instead of a manager.
            Assert.Null(ReportManager.Factory(e_AnalyzerType.J1, null));
            Assert.Null(ReportManager.Factory(e_AnalyzerType.UNKNOWN, null));
            // The realtime factory refuses J1 by throwing, and the message must name the family.
            var ex = Assert.Throws<NotImplementedException>(() => RealTimeReportManager.Factory(e_AnalyzerType.J1, null, Settings(), 10, false));
            Assert.Contains("J1", ex.Message);
        }
    }
}
