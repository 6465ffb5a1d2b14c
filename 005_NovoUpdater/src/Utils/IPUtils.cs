/*
 * Finds the analyzer's address through the host's RNDIS network adapters and talks to the analyzer
 * over gRPC to ping it, back up its configuration, read a backup back from disk and reboot it into
 * update mode. GetRNDISIPFirstOrDefault lists adapter addresses from WMI through
 * GetCurrentRNDISIPs and turns a host-side address into the analyzer's address with RNDISIPtoJ1IP.
 * RebootInUpdateMode, GrpcPingTest and BackupSettings each open their own insecure channel to the
 * fixed port and treat a channel that is not Ready after GRPC_TIMEOUT_S seconds as a failure. The
 * methods share no state. BackupSettings writes files under one timestamped base name, and
 * RestoreSettings reads that base name back by adding the .ext and .int extensions.
 */
using Google.Protobuf;
using Grpc.Core;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading;
using System.Threading.Tasks;

namespace NovoUpdater.Utils
{
    public class IPUtils
    {
        /// <summary>
        /// The number of seconds allowed for each channel connect and for the ping stream's
        /// deadline. The reboot stream uses its own 120 second deadline instead.
        /// </summary>
        const int GRPC_TIMEOUT_S = 3;

        /// <summary>
        /// Returns the first derived analyzer address, or null if no adapter gives one or if the
        /// WMI query throws. Candidates are tried in the order GetCurrentRNDISIPs returns them.
        /// </summary>
        public static string GetRNDISIPFirstOrDefault()
        {
            try
            {
                var ips = GetCurrentRNDISIPs();
                foreach (var ip in ips)
                {
                    // Addresses in the 169.254 link-local range come from automatic
                    // self-assignment and are skipped, as are empty entries.
                    if (string.IsNullOrEmpty(ip) || ip.Contains("169.254"))
                        continue;

                    string newip = RNDISIPtoJ1IP(ip);
                    if (!string.IsNullOrEmpty(newip))
                        return newip;
                }
                return null;
            }
            catch (Exception e)
            {
                MITEVEX.Utility.Core.Logger.E("GRPC scan for ips", e);
                return null;
            }
        }

        /// <summary>
        /// Waits for the analyzer's header-state stream to report that the diluter is off, then
        /// sends a reboot request with Update set. Returns true once the reboot is sent, and also
        /// for the RpcExceptions handled below. Returns false if the channel is not Ready or on any
        /// other error.
        /// </summary>
        public async static Task<bool> RebootInUpdateMode(string ip, CancellationToken cancel)
        {
            try
            {
                MITEVEX.Utility.Core.Logger.I($"GRPC run software update to {ip}:{mitevex.j1grpc.Core.Constants.J1_PORT}");
                var grpcChannel = new Channel(ip, mitevex.j1grpc.Core.Constants.J1_PORT, ChannelCredentials.Insecure);
                // Both deadlines count from this one instant: 3 s for the connect and 120 s for
                // the stream. The time spent connecting therefore comes out of the stream's 120 s.
                var timeout = DateTime.UtcNow;
                await grpcChannel.ConnectAsync(timeout.AddSeconds(GRPC_TIMEOUT_S));
                if (grpcChannel.State != ChannelState.Ready)
                {
                    MITEVEX.Utility.Core.Logger.E("GRPC can't reboot, channel state " + grpcChannel.State.ToString());
                    return false;
                }
                var analyzer = new mitevex.j1grpc.Analyzer.AnalyzerClient(grpcChannel);
                using (var retval = analyzer.HeaderStateGet(new Google.Protobuf.WellKnownTypes.Empty(), null, timeout.AddSeconds(120), cancel))
                {
                    // The loop stops at the first message whose Diluter is false. It also ends
                    // when the stream completes. In either case the code goes on to the reboot, so
                    // a stream that closes early does not stop the reboot.
                    while (await retval.ResponseStream.MoveNext())
                    {
                        if (!retval.ResponseStream.Current.Diluter)
                        {
                            MITEVEX.Utility.Core.Logger.I("End Autozero");
                            break;
                        }
                        else
                        {
                            MITEVEX.Utility.Core.Logger.I("Autozeroing...");
                        }
                    }
                }
                await Task.Delay(2000);
                MITEVEX.Utility.Core.Logger.I($"GRPC RebootSet {ip}:{mitevex.j1grpc.Core.Constants.J1_PORT} {grpcChannel.State}");
                // Update = true is the flag that asks for update mode. Timeout is passed to the
                // analyzer as given.
                var rebRequest = new mitevex.j1grpc.RebootRequest() { Update = true, Timeout = 2 };

                // This is a blocking unary call and its reply is not used. If the analyzer drops
                // the connection while rebooting, the RpcException is handled by the first catch
                // below.
                analyzer.RebootSet(rebRequest);
                MITEVEX.Utility.Core.Logger.I($"GRPC Reboot sent to {ip}:{mitevex.j1grpc.Core.Constants.J1_PORT} {grpcChannel.State}");
                await grpcChannel.ShutdownAsync();
                return true;
            }
            catch (RpcException rex)
            {
                // A "Stream removed" detail or an Unknown status is taken to mean the reboot
                // request got through, so the method returns true. Any other RpcException is
                // logged as an error and returns false.
                if (rex.Status.Detail == "Stream removed" || rex.StatusCode == StatusCode.Unknown)//opposite still can happend, not worth checking.
                {
                    MITEVEX.Utility.Core.Logger.I($"GRPC Reboot sent to {ip}:{mitevex.j1grpc.Core.Constants.J1_PORT}");
                    return true;
                }
                MITEVEX.Utility.Core.Logger.E("GRPC reboot rex " + ip, rex);
                return false;
            }
            catch (Exception e)
            {
                MITEVEX.Utility.Core.Logger.E("GRPC reboot ex " + ip, e);
                return false;
            }
        }

        /// <summary>
        /// Returns true only when the channel becomes Ready within 3 s and the header-state stream
        /// delivers at least one non-null message within its own 3 s deadline. Only the first
        /// message is read and logged. Any exception is logged and gives false.
        /// </summary>
        public async static Task<bool> GrpcPingTest(string ip, CancellationToken cancel)
        {
            bool testOk = false;
            try
            {
                var grpcChannel = new Channel(ip, mitevex.j1grpc.Core.Constants.J1_PORT, ChannelCredentials.Insecure);
                var timeout = DateTime.UtcNow;
                await grpcChannel.ConnectAsync(timeout.AddSeconds(GRPC_TIMEOUT_S));
                if (grpcChannel.State == ChannelState.Ready)
                {
                    var analyzer = new mitevex.j1grpc.Analyzer.AnalyzerClient(grpcChannel);
                    // The timestamp is reset after connecting, so the stream gets a full 3 s of
                    // its own, unlike RebootInUpdateMode.
                    timeout = DateTime.UtcNow;
                    using (var header = analyzer.HeaderStateGet(new Google.Protobuf.WellKnownTypes.Empty(), null, timeout.AddSeconds(GRPC_TIMEOUT_S), cancel))
                    {
                        // Both exits break after the first message. The loop body runs at most
                        // once, and a stream that ends with no message leaves testOk false.
                        while (await header.ResponseStream.MoveNext(cancel))
                        {
                            testOk = (header?.ResponseStream?.Current != null);
                            if (!testOk) break;

                            var st = header?.ResponseStream.Current;
                            MITEVEX.Utility.Core.Logger.I($"Ping ok, dilutor={st.Diluter}, Battery={st.Battery}");
                            break;
                        }
                    }
                }
                else
                    MITEVEX.Utility.Core.Logger.E("GRPC pinging test channel status  " + grpcChannel.State.ToString());
                // The channel is shut down on both the Ready and the not-Ready path. This step is
                // skipped when an exception jumps to the catch.
                await grpcChannel.ShutdownAsync();
                grpcChannel = null;
            }
            catch (Exception e)
            {
                MITEVEX.Utility.Core.Logger.E("GRPC pinging test to " + ip, e);
            }
            return testOk;
        }

        /// <summary>
        /// Reads model details, the external config, the internal config and the country settings
        /// from the analyzer. It writes the last three as protobuf bytes to
        /// %AppData%\NovoUpdater\Backup, and only then checks them for missing data. Returns true
        /// with the .ext and .int paths, but not the .cs path. Throws DataLostException if a check
        /// fails. Returns (false, "", "") on any other error.
        /// </summary>
        public async static Task<(bool ok, string bkpExtPath, string bkpIntPath)> BackupSettings(string ip, CancellationToken cancel)
        {
            // This placeholder suffix stays in the error log text when a failure happens before
            // the serial number is read.
            string sfx = "xxx";
            try
            {
                MITEVEX.Utility.Core.Logger.I($"GRPC backupping settings from {ip}:{mitevex.j1grpc.Core.Constants.J1_PORT}");
                var grpcChannel = new Channel(ip, mitevex.j1grpc.Core.Constants.J1_PORT, ChannelCredentials.Insecure);
                var timeout = DateTime.UtcNow;
                await grpcChannel.ConnectAsync(timeout.AddSeconds(GRPC_TIMEOUT_S));
                if (grpcChannel.State != ChannelState.Ready)
                {
                    MITEVEX.Utility.Core.Logger.E("GRPC can't backup, channel state " + grpcChannel.State.ToString());
                    return (false, "", "");
                }
                var analyzer = new mitevex.j1grpc.Analyzer.AnalyzerClient(grpcChannel);
                var details = await analyzer.InfoServiceModelGetAsync(new Google.Protobuf.WellKnownTypes.Empty());
                // SdkInfoVersionGet logs each version field that the analyzer reports. The object
                // it returns is not used further in this method.
                var sdkInfo = SdkInfoVersionGet(details);

                var extConf = await analyzer.ExternalConfigGetAsync(new Google.Protobuf.WellKnownTypes.Empty());
                // The suffix builds up from the serial numbers. For example, serial 1234 gives
                // "_SN1234", and a board serial B9 then makes it "_SN1234_BOARDB9".
                sfx = "_SN" + extConf.Serialnumber;
                MITEVEX.Utility.Core.Logger.I($"GRPC backupping extCfg from {ip}:{mitevex.j1grpc.Core.Constants.J1_PORT} {grpcChannel.State} {sfx}");

                var intConf = await analyzer.InternalConfigGetAsync(new Google.Protobuf.WellKnownTypes.Empty());

                if (!string.IsNullOrWhiteSpace(intConf.Serialnumberboard))
                    sfx += "_BOARD" + intConf.Serialnumberboard;
                MITEVEX.Utility.Core.Logger.I($"GRPC backupping intCfg from {ip}:{mitevex.j1grpc.Core.Constants.J1_PORT} {grpcChannel.State} {sfx}");

                var countryCfg = await analyzer.CountriesSettingsGetAsync(new Google.Protobuf.WellKnownTypes.Empty());
                MITEVEX.Utility.Core.Logger.I($"GRPC backupping countries settings from {ip}:{mitevex.j1grpc.Core.Constants.J1_PORT} {grpcChannel.State} {sfx}");

                var path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "NovoUpdater", "Backup");
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                // "yyyyy" pads the year to five digits. All three files share this stamp and
                // suffix, so they differ only in their extension. Passing the path without its
                // extension to RestoreSettings finds the .ext and .int pair.
                string cur = DateTime.Now.ToString("yyyyyMMddHHmmss");
                string resExt = Path.Combine(path, $"{cur}{sfx}.ext");
                string resInt = Path.Combine(path, $"{cur}{sfx}.int");
                string csPath = Path.Combine(path, $"{cur}{sfx}.cs");
                // The files are written before the data checks below, so a backup is kept on disk
                // even when those checks go on to throw.
                File.WriteAllBytes(resExt, extConf.ToByteArray());
                MITEVEX.Utility.Core.Logger.I($"GRPC backupped extCfg to {resExt} {sfx}");
                File.WriteAllBytes(resInt, intConf.ToByteArray());
                MITEVEX.Utility.Core.Logger.I($"GRPC backupped intCfg to {resInt} {sfx}");
                File.WriteAllBytes(csPath, countryCfg.ToByteArray());
                MITEVEX.Utility.Core.Logger.I($"GRPC backupped cs to {csPath} {sfx}");
                //here check against empty
                bool lostExt = false, lostInt = false, lostCs = false;

                if (string.IsNullOrWhiteSpace(extConf?.Serialnumber))
                {
                    MITEVEX.Utility.Core.Logger.E("DATA.LOSS " + sfx + ": extcfg.SN");
                    lostExt = true;
                }
                if (string.IsNullOrWhiteSpace(extConf?.Model))
                {
                    MITEVEX.Utility.Core.Logger.E("DATA.LOSS " + sfx + ": extcfg.MODEL");
                    lostExt = true;
                }
                // Because of the ?. chain, a null Calib or SP1 compares as null == 0, which is
                // false. Only an SP1 list that exists and is empty is flagged. The same holds for
                // MacroFamily.
                if (intConf?.Calib?.SP1?.Count == 0)
                {
                    MITEVEX.Utility.Core.Logger.E("DATA.LOSS " + sfx + ": intcfg.SP1");
                    lostInt = true;
                }
                if (countryCfg?.MacroFamily?.Count == 0)
                {
                    MITEVEX.Utility.Core.Logger.E("DATA.LOSS " + sfx + ": countrysettings");
                    lostCs = true;
                }

                // The channel is shut down before the possible throw, so a DataLostException does
                // not leave it open.
                await grpcChannel.ShutdownAsync();
                grpcChannel = null;
                if (lostInt || lostExt || lostCs)
                {
                    throw new Exceptions.DataLostException( "DATA:",lostExt, lostInt, lostCs);
                }
                return (true, resExt, resInt);
            }
            catch(Exceptions.DataLostException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                MITEVEX.Utility.Core.Logger.E($"GRPC backup error {ip} {sfx}", e);
                return (false, "", "");
            }
        }

        /// <summary>
        /// Parses pathNoExt + ".ext" and pathNoExt + ".int" back into config objects. A missing
        /// file leaves that value null while ok stays true. A read or parse error on either file
        /// returns (false, null, null). The tuple order is internal config first, then external.
        /// </summary>
        public async static Task<(bool ok, mitevex.j1grpc.InternalConfig? internalCfg, mitevex.j1grpc.ExternalConfig? extConf)> RestoreSettings(string pathNoExt, CancellationToken cancelToken)
        {
            mitevex.j1grpc.ExternalConfig? extConf = null;
            mitevex.j1grpc.InternalConfig? intCfg = null;
            try
            {
                string path = pathNoExt + ".ext";
                if (File.Exists(path))
                {
                    byte[] extData = File.ReadAllBytes(path);
                    extConf = mitevex.j1grpc.ExternalConfig.Parser.ParseFrom(extData);
                }
            }
            catch
            {
                return (false, null, null);
            }
            try
            {
                string path = pathNoExt + ".int";
                if (File.Exists(path))
                {
                    byte[] intData = File.ReadAllBytes(path);
                    intCfg = mitevex.j1grpc.InternalConfig.Parser.ParseFrom(intData);
                }
            }
            catch
            {
                return (false, null, null);
            }
            return (true, intCfg, extConf);
        }

        /// <summary>
        /// Makes up to two passes over the WMI Win32_NetworkAdapterConfiguration instances, looking
        /// only at IP-enabled adapters and taking the first entry of each one's IPAddress list. The
        /// second pass runs only if the first finds nothing. It uses a looser Description match and
        /// logs every property of each matching adapter.
        /// </summary>
        private static List<string> GetCurrentRNDISIPs()
        {
            List<string> addresses = new List<string>();

            ManagementClass managementClass = new ManagementClass("Win32_NetworkAdapterConfiguration");
            var objects = managementClass.GetInstances();

            foreach (ManagementObject adapter in objects)
            {
                if ((bool)adapter["IPEnabled"])
                {
                    string? Caption = adapter["Caption"]?.ToString();
                    string? Description = adapter["Description"]?.ToString();
                    string? ServiceName = adapter["ServiceName"]?.ToString();
                    // The == false test does not skip an adapter whose ServiceName is null,
                    // because the null-conditional chain then gives null and not false. Such
                    // adapters pass this filter. Matching is case-insensitive through
                    // ToUpperInvariant.
                    if (ServiceName?.ToUpperInvariant()?.Contains("RNDIS") == false)
                        continue;

                    var ips = adapter["IPAddress"] as string[];
                    var ipAddress = ips?.FirstOrDefault();
                    if (!string.IsNullOrWhiteSpace(ipAddress))
                    {
                        MITEVEX.Utility.Core.Logger.I($"GRPC fine found Ip-ed srv:{ServiceName} {Caption}:{Description} to {ipAddress}");
                        addresses.Add(ipAddress);
                    }
                }
            }
            if (addresses.Count > 0)
                return addresses;

            int idx = 0;
            MITEVEX.Utility.Core.Logger.W("GRPC fine not found, going old...");
            // The same instance collection from the first pass is walked again.
            foreach (ManagementObject adapter in objects)
            {
                if ((bool)adapter["IPEnabled"])
                {
                    string? Caption = adapter["Caption"]?.ToString();
                    string? Description = adapter["Description"]?.ToString();
                    string? ServiceName = adapter["ServiceName"]?.ToString();
                    // This test is case-sensitive. "NDIS" also matches descriptions containing
                    // "RNDIS", and a null Description passes, as with ServiceName above.
                    if (Description?.Contains("NDIS") == false)
                        continue;

                    // The counter numbers the matching adapters in the property log so that lines
                    // from different adapters can be told apart.
                    idx++;
                    foreach (PropertyData l in adapter.Properties)
                    {
                        MITEVEX.Utility.Core.Logger.I($"Obj[{idx}]prop {l.Name}:{l.Type} --> {l.Value}");
                    }

                    var ips = adapter["IPAddress"] as string[];
                    var ipAddress = ips?.FirstOrDefault();
                    if (!string.IsNullOrWhiteSpace(ipAddress))
                    {
                        MITEVEX.Utility.Core.Logger.I($"GRPC found Ip-ed {Caption}:{Description} to {ipAddress}");
                        addresses.Add(ipAddress);
                    }
                }
            }
            return addresses;
        }

        private static string RNDISIPtoJ1IP(string rndisip)
        {
            try
            {
                MITEVEX.Utility.Core.Logger.I("GRPC rndis to j1 ip " + rndisip);
                var splited = rndisip.Split('.');
                if (int.TryParse(splited[3], out var num))
                {
                    if (num > 1)
                    {
                        splited[3] = "1";
                    }
                }
                return string.Join(".", splited);
            }
            catch (Exception e)
            {
                MITEVEX.Utility.Core.Logger.E("GRPC rndis to j1 ip error", e);
                return null;
            }
        }

        /// <summary>
        /// Builds an SdkSysInfo from the analyzer's list of typed key/value entries and logs each
        /// field it sets. Entry kinds without a case are ignored, and a later entry of the same
        /// kind overwrites an earlier one.
        /// </summary>
        private static mitevex.j1grpc.SdkSysInfo SdkInfoVersionGet(mitevex.j1grpc.ModelDetails details)
        {
            mitevex.j1grpc.SdkSysInfo sdkInfoVersions = new mitevex.j1grpc.SdkSysInfo();
            foreach (var item in details.List)
            {
                switch ((mitevex.j1grpc.TipoSystemInfo)item.TipoSystemInfo)
                {
                    case mitevex.j1grpc.TipoSystemInfo.Model:
                        sdkInfoVersions.Model = item.Value ?? "";
                        MITEVEX.Utility.Core.Logger.I("SdkInfo Model=" + sdkInfoVersions.Model);
                        break;
                    case mitevex.j1grpc.TipoSystemInfo.Serial:
                        sdkInfoVersions.SerialNumber = item.Value ?? "";
                        MITEVEX.Utility.Core.Logger.I("SdkInfo S/N=" + sdkInfoVersions.SerialNumber);
                        break;
                    case mitevex.j1grpc.TipoSystemInfo.FwVersion:
                        // A leading 'v' is stripped and "rc" becomes ".", for example "v1.2rc3"
                        // gives "1.2.3". A null value gives "".
                        sdkInfoVersions.VersionFw = item.Value?.TrimStart('v').Replace("rc", ".") ?? "";
                        MITEVEX.Utility.Core.Logger.I("SdkInfo FW=" + sdkInfoVersions.VersionFw);
                        break;
                    case mitevex.j1grpc.TipoSystemInfo.DbVersion:
                        // This and the numeric cases below set their field only when the value
                        // parses as an unsigned integer. Otherwise the field keeps its default
                        // from the new SdkSysInfo.
                        if (uint.TryParse(item.Value ?? "", out var db))
                        {
                            sdkInfoVersions.VersionDb = db;
                            MITEVEX.Utility.Core.Logger.I($"SdkInfo version db={sdkInfoVersions.VersionDb}");
                        }
                        break;

                    case mitevex.j1grpc.TipoSystemInfo.ScreenHwRevision:
                        if (uint.TryParse(item.Value ?? "", out var lcd))
                        {
                            sdkInfoVersions.HwRevisionLcd = lcd;
                            MITEVEX.Utility.Core.Logger.I($"SdkInfo version LCD={sdkInfoVersions.HwRevisionLcd}");
                        }
                        break;
                    case mitevex.j1grpc.TipoSystemInfo.BatteryHwRevision:
                        if (uint.TryParse(item.Value ?? "", out var batt))
                        {
                            sdkInfoVersions.HwRevisionBattery = batt;
                            MITEVEX.Utility.Core.Logger.I($"SdkInfo version batt={sdkInfoVersions.HwRevisionBattery}");
                        }
                        break;
                    case mitevex.j1grpc.TipoSystemInfo.InternalConfigVersion:
                        if (uint.TryParse(item.Value ?? "", out var cfgInternal))
                        {
                            sdkInfoVersions.VersionInternalCfg = cfgInternal;
                            MITEVEX.Utility.Core.Logger.I($"SdkInfo version intCfg={sdkInfoVersions.VersionInternalCfg}");
                        }
                        break;
                    case mitevex.j1grpc.TipoSystemInfo.CountryVersion:
                        if (uint.TryParse(item.Value ?? "", out var countryVer))
                        {
                            sdkInfoVersions.VersionCountry = countryVer;
                            MITEVEX.Utility.Core.Logger.I($"SdkInfo version country={sdkInfoVersions.VersionCountry}");
                        }
                        break;
                    case mitevex.j1grpc.TipoSystemInfo.ExternalConfigVersion:
                        if (uint.TryParse(item.Value ?? "", out var cfgExternal))
                        {
                            sdkInfoVersions.VersionExternalCfg = cfgExternal;
                            MITEVEX.Utility.Core.Logger.I($"SdkInfo version extCfg={sdkInfoVersions.VersionExternalCfg}");
                        }
                        break;
                    case mitevex.j1grpc.TipoSystemInfo.SdkVersion:
                        if (uint.TryParse(item.Value ?? "", out var sdk))
                        {
                            sdkInfoVersions.VersionSdk = sdk;
                            MITEVEX.Utility.Core.Logger.I($"SdkInfo version sdk={sdkInfoVersions.VersionSdk}");
                        }
                        break;
                }
            }
            return sdkInfoVersions;
        }

    }
}
