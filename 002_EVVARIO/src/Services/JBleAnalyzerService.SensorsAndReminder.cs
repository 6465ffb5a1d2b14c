/*
 * Reads sensors, the SDK model information and a stored reminder date from the device, writes or
 * clears that date, and opens the connection. Each command is built with J1BuildHeader, plus
 * J1BuildPayload when it carries a protobuf body, sent through h_manager.AddRequestAsync, and
 * rejected when the send fails or CheckRequest returns true. ReadReminderDate and
 * WriteOrClearTaxTime share the cached _ReminderDate: a cached value is returned without device
 * traffic, and a successful write clears the cache so the next read goes back to the device. Most
 * methods log and return a default on failure, but ReadReminderDate lets its exceptions reach the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using AASW08_Lib.Core;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Communication.J1;
using AASW08_Lib.Core.Data.Analyzer;
using EVVARIO.Messages;
using EVVARIO.Models;
using EVVARIO.Resources;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using mitevex.j1grpc;
using JAE = MITEVEX.J1Comm.Data;
using LCE = AASW08_Lib.Core.Communication.CommunicationEnums.e_LIBCOM;
using LE = AASW08_Lib.Core.Communication.CommunicationEnums.e_LayerType;
using LU = MITEVEX.VCom.LayerUtility;

namespace EVVARIO.Services
{
    public sealed partial class JBleAnalyzerService : JAnalyzerService
    {
        #region Services Methods

        public override async Task<bool> ReadSensors(CancellationToken ct)
        {
            var res = false;

            try
            {
                // The first request asks for the sensor list, with DiaSensorMode.Mode set to true
                // in its body.
                var db = J1CommandsExtensions.J1BuildPayload(
                    J1CommandsExtensions.J1BuildHeader(ServiceValue.CT_READ_SENSORS),
                    new DiaSensorMode { Mode = true }.ToByteArray());

                var s_request = Request.NewAsync(db, string.Empty);

                var su = await h_manager.AddRequestAsync(s_request, ct).ConfigureAwait(false);
                if (!su || CheckRequest(s_request))
                    throw new Exception($"READ SENSORS ID Failed with Response: {s_request?.Error} / {s_request?.Responses?.Count}");

                var h_parser = DiaSensorElements.Parser.ParseFrom(s_request.Responses.J1GetPayload());

                // Sensors is cleared only when a list came back; otherwise its earlier entries
                // stay.
                if (h_parser?.List is not null)
                {
                    Sensors.Clear();

                    foreach (var s in h_parser.List)
                    {
                        // A 200 ms pause between detail requests, not tied to ct.
                        await Task.Delay(200);

                        db = J1CommandsExtensions.J1BuildPayload(
                            J1CommandsExtensions.J1BuildHeader(ServiceValue.CT_READ_SENSORS_DETAILS),
                            new UInt32Value { Value = s.Id }.ToByteArray());

                        s_request = Request.NewAsync(db, string.Empty);

                        su = await h_manager.AddRequestAsync(s_request, ct).ConfigureAwait(false);
                        // A failed detail request or an empty List in its reply just leaves that
                        // sensor out; it does not fail the method.
                        if (su && !CheckRequest(s_request))
                        {
                            var x = DiaSensorDetails.Parser.ParseFrom(s_request.Responses.J1GetPayload());
                            if (x is not null && x.List is not null)
                            {
                                // Each J1Sensor pairs the id from the list entry with its parsed
                                // details.
                                Sensors.Add(new JAE.J1Sensor(s.Id, x));
                            }
                        }
                    }
                }

                // su holds the outcome of the last request sent, which is the last detail request
                // when sensors exist, so the line reads e.g. True/5.
                AS_I($"IJ1BleCommunication / Read Sensors Complete with total {su}/{h_parser?.List?.Count}", GLogCategory);
                // The result depends only on the list reply, not on how many sensor details were
                // loaded.
                res = h_parser?.List is not null;
            }
            catch (Exception ex)
            {
                AS_E("READ SENSORS Failed", ex, GLogCategory);
            }

            return res;
        }

        public override async Task<SdkSysInfo> SDKInfo(CancellationToken ct)
        {
            SdkSysInfo res = null;

            try
            {
                AS_D("Reading Key Maps ", GLogCategory);

                var db = J1CommandsExtensions.J1BuildHeader(ServiceValue.CT_READ_SDK_MODEL_INFO);

                var s_request = Request.NewAsync(db, string.Empty);

                var su = await h_manager.AddRequestAsync(s_request, ct).ConfigureAwait(false);
                if (!su || CheckRequest(s_request))
                    throw new Exception($"SDKInfo ID Failed with Response: {s_request?.Error} / {s_request?.Responses?.Count}");

                var rp = s_request.Responses.J1GetPayload();
                // The raw payload is logged as text before parsing, so a reply that fails to parse
                // can still be read from the log.
                AS_D($"Reading Key Maps OK {MITEVEX.Utility.Core.Utility.Stringify(rp)}", GLogCategory);

                var sdk_model = ModelDetails.Parser.ParseFrom(rp);
                // SdkInfoVersionGet converts the parsed ModelDetails into the SdkSysInfo returned;
                // any throw on the way leaves the result null.
                res = SdkInfoVersionGet(sdk_model);
            }
            catch (Exception ex)
            {
                AS_E("SDKInfo Failed", ex, GLogCategory);
            }

            return res;
        }

        public override async Task<int> Connect(Device device, int timeout_waveform, CancellationToken ct)
        {
            int res;

            try
            {
                // The scan timeout comes from LU.ScanTimeoutMS for the manager's current layer,
                // and timeout_waveform is passed for two of the timeout parameters.
                res = await h_manager.Connect(device.ConnectionId, LU.ScanTimeoutMS(h_manager.Layer), timeout_waveform, timeout_waveform, 3, 3000, ct);
            }
            catch (Exception e)
            {
                AS_E("Connect Failed", e, Classes.Constants.DAppCenterMsg);
                // Any exception becomes the fixed result 514 instead of propagating.
                res = 514;
            }

            return res;
        }

        #endregion

        #region Others

        /// <summary>
        /// Reports success without sending any command.
        /// </summary>
        public override async Task<bool> GetReminderDate(CancellationToken ct)
        {
            return await Task.FromResult(true);
        }

        public async Task<(bool, byte, byte, byte, byte)> ReadReminderDate(CancellationToken ct)
        {
            Request s_request = null;

            try
            {
                // A date stored by SetReminderDateAsync is served from _ReminderDate; a null
                // cache, as after WriteOrClearTaxTime succeeds, triggers a device read.
                if (_ReminderDate is null)
                {
                    var db = J1CommandsExtensions.J1BuildHeader(ServiceValue.CT_READ_REMAINDER_DATE);

                    s_request = Request.NewAsync(db, string.Empty);

                    var su = await h_manager.AddRequestAsync(s_request, ct).ConfigureAwait(false);
                    // This method has no catch, so this exception and any parse failure reach the
                    // caller.
                    if (!su || CheckRequest(s_request))
                        throw new Exception($"ReadReminderDate ID Failed with Response: {s_request?.Error} / {s_request?.Responses?.Count}");

                    var rp = s_request.Responses.J1GetPayload();

                    var d = Data.Parser.ParseFrom(rp);

                    // Each field is cast to byte and keeps only its low 8 bits, e.g. a Year of 300
                    // becomes 44; the fifth element is always 0.
                    return (true, (byte)d.Year, (byte)d.Month, (byte)d.Day, 0);
                }
                else
                {
                    AS_I("Remainder Data was alreay exist", GLogCategory);

                    return (true, (byte)_ReminderDate.Year, (byte)_ReminderDate.Month, (byte)_ReminderDate.Day, 0);
                }
            }
            finally
            {
                s_request = null;
            }
        }

        public async Task<bool> WriteOrClearTaxTime(byte y, byte m, byte d, CancellationToken ct)
        {
            Request s_request = null;

            try
            {
                ConfigDateState v;

                // Any zero component means clear: all three fields are replaced by 65535, 255 and
                // 255, so (24, 0, 5) sends the clear values rather than day 5.
                if (y is 0 || m is 0 || d is 0)
                {
                    v = new ConfigDateState { Year = 65535, Month = 255, Day = 255 };
                }
                else
                {
                    v = new ConfigDateState { Year = y, Month = m, Day = d };
                }

                var db = J1CommandsExtensions.J1BuildPayload(
                    J1CommandsExtensions.J1BuildHeader(ServiceValue.WRITE_TIME_SALES_TAX),
                    v.ToByteArray());

                s_request = Request.NewAsync(db, string.Empty);

                var su = await h_manager.AddRequestAsync(s_request, ct).ConfigureAwait(false);
                if (!su || CheckRequest(s_request))
                    throw new Exception($"Get ID Failed with Response: {s_request?.Error} / {s_request?.Responses?.Count}");

                // Dropping the cache makes the next ReadReminderDate fetch the date from the
                // device instead of returning the old one.
                _ReminderDate = null;
            }
            catch (Exception e)
            {
                // Any failure is logged under LSE.Up and reported as false.
                AS_E(LSE.Up, e, GLogCategory);
                return false;
            }
            finally
            {
                s_request = null;
            }

            return true;
        }

        #endregion
    }
}
