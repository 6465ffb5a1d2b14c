/*
 * Connects to a K analyzer and reads and writes its maintenance reminder, and uploads a single
 * user fuel. Reading the maintenance data uses the copy cached on
 * AnalyzerDataProvider.AnalyzerData when one exists. Only without that copy is a MAINTENANCE_REQ
 * request sent with Manufacturer privilege, its payload parsed and the result cached. Writing
 * changes that cached Maintenance object and sends its raw bytes back, so a read is needed first
 * to set up the cache. Read failures are thrown as exceptions, while write and fuel failures are
 * logged and returned as false or null.
 */
using AASW08_Lib.Core.Communication;
using static AASW08_Lib.Core.Communication.CommunicationEnums;
using AASW08_Lib.Core.Data.Analyzer;
using EVVARIO.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MITEVEX.Utility.Core;
using MITEVEX.VCom;

namespace EVVARIO.Services
{
    /// <summary>
    /// Schnittstelle KAnalyzer
    /// </summary>
    public sealed partial class KAnalyzerService : AnalyzerService
    {
        /// <summary>
        /// Verbindet sich mit dem Gerät
        /// </summary>
        /// <param name="device">Einzelnes Gerät</param>
        /// <param name="timeoutMs"></param>
        /// <param name="token"></param>
        /// <returns>Gibt den Fehlercode der Verbindung zurück</returns>
        public override async Task<int> Connect(Device device, int timeoutMs, CancellationToken token)
        {
            try
            {
                // The layer-specific scan timeout and the caller's timeout are passed on, and
                // LibComm's connection code is returned unchanged.
                return await LibComm.Connect(device.ConnectionId, LayerUtility.ScanTimeoutMS(LibComm.Layer), timeoutMs, 1000, 3, 3000, token);
            }
            catch (Exception e)
            {
                AS_E("Connect failed", e);
                // Any exception during connecting is reported as code 513 instead of propagating.
                return 513;
            }
        }


        /// <summary>
        /// SET/READ/REMOVE the Maintenance Record of the Analyzer
        /// </summary>
        /// <param name="ct"></param>
        /// <returns>Returns the reminder state and the date and notice of the maintenance</returns>
        public override async Task<(bool, byte, byte, byte, byte)> MaintenanceReminderRead(CancellationToken ct)
        {
            var maintenance = AnalyzerDataProvider.AnalyzerData?.Maintenance;

            // With a cached record no request is sent, so the values may differ from the device if
            // it was changed elsewhere.
            if (maintenance != null)
            {
                AS_I("Trying to read the maintenance.");
                return (maintenance.Reminder > 0, maintenance.Year, maintenance.Month, maintenance.Day, maintenance.Notice);
            }

            var req = AASW08_Lib.Core.Communication.Request.NewAsync(CommandConstants.MAINTENANCE_REQ, string.Empty, e_DeviceFamily.Analyzer).SetPrivilege(e_CommandPrivilege.Manufacturer, e_DeviceFamily.Analyzer, LibComm.Layer);
            // Unlike the write method, a failed or erroneous read throws instead of returning a
            // result.
            if (!await LibComm.AddRequestAsync(req, ct).ConfigureAwait(false))
            {
                AS_E($"Cannot read the maintenace: {Utility.Stringify(req?.FirstResponse)}");
                throw new Exception("Error: Cannot read the maintenance!");
            }
            else if (!string.IsNullOrEmpty(req.Error))
            {
                AS_E($"Cannot read the maintenace: {req.Error}");
                throw new Exception("Error: Cannot write the maintenance!");
            }
            AS_I("Maintenance read done." + Utility.Stringify(req.FirstResponse));
            if (req.FirstResponse == null || AnalyzerDataProvider.AnalyzerData == null)
            {
                throw new Exception("Error: Cannot read the maintenance!");
            }

            var bytes = new byte[256];
            // When the response is shorter than 256 bytes, nothing is copied and the Maintenance
            // record is built from the zero-filled buffer.
            if (req.FirstResponse.Length >= bytes.Length)
            {
                Array.Copy(req.FirstResponse, CommandConstants.HEADER_LENGTH, bytes, 0, bytes.Length);
            }
            // The parsed record replaces the cache, so later reads take the early return above.
            AnalyzerDataProvider.AnalyzerData.Maintenance = new Maintenance(bytes);
            maintenance = AnalyzerDataProvider.AnalyzerData.Maintenance;
            AS_I("Maintenance Reminder State:" + maintenance.Reminder.ToString());

            return (maintenance.Reminder > 0, maintenance.Year, maintenance.Month, maintenance.Day, maintenance.Notice);
        }

        /// <summary>
        /// SET/READ/REMOVE the Maintenance Record of the Analyzer
        /// </summary>
        /// <param name="ct"></param>
        /// <returns>Returns a bool if the writing was successful</returns>
        public override async Task<bool> MaintenanceReminderWrite(bool reminder, byte year, byte month, byte day, byte notice, CancellationToken ct)
        {
            try
            {
                // The fields are set on the cached object itself, so the cache holds the new
                // values even when the device write below fails. A missing AnalyzerData or
                // Maintenance throws here, and the catch turns that into false.
                var maintenance = AnalyzerDataProvider.AnalyzerData.Maintenance;
                maintenance.Reminder = (byte)(reminder ? 1 : 0);
                maintenance.Year = year;
                maintenance.Month = month;
                maintenance.Day = day;
                maintenance.Notice = notice;
                var req = AASW08_Lib.Core.Communication.Request.NewAsync(CommandConstants.MAINTENANCE_WRITE(maintenance.ToRawByte()), string.Empty, e_DeviceFamily.Analyzer).SetPrivilege(e_CommandPrivilege.Manufacturer, e_DeviceFamily.Analyzer, LibComm.Layer);
                if (!await LibComm.AddRequestAsync(req, ct).ConfigureAwait(false))
                {
                    AS_E($"Cannot write the maintenace: {Utility.Stringify(req?.FirstResponse)}");
                    return false;
                }
                else if (!string.IsNullOrEmpty(req.Error))
                {
                    AS_E($"Cannot write the maintenace: {req.Error}");
                    return false;
                }
                AS_I("Maintenance write done." + Utility.Stringify(req.FirstResponse));
                // This assigns the same object that was already cached and changed above.
                AnalyzerDataProvider.AnalyzerData.Maintenance = maintenance;
                return true;
            }
            catch (Exception e)
            {
                AS_E("Error: Cannot write the maintenance!", e);
            }
            return false;
        }

        /// <summary>
        /// sets the Fuellevel of the analyzer to full or empty
        /// </summary>
        /// <param name="fuel"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public override async Task<FuelLib> FuelSet(FuelLib fuel, CancellationToken token)
        {
            try
            {
                // The upload slot is the fuel number minus 31, truncated to a byte: fuel 32 goes
                // to slot 1 and fuel 35 to slot 4. On success the same FuelLib instance is
                // returned; on failure or exception the result is null.
                if (await LibComm.AddRequestAsync(AASW08_Lib.Core.Communication.Request.NewAsync(new UploadOperation(Upload.FUELS, fuel.ToRawByte(), CommandConstants.WRITE_FUELS_FUNCTION, (byte)(fuel.Number - 32 + 1), CommandConstants.USER_FUEL, e_CommandPrivilege.Manufacturer).GetWriteCommand(), String.Empty, e_DeviceFamily.Analyzer), token).ConfigureAwait(false))
                {
                    return fuel;
                }
                AS_E($"Fuel {fuel.Number} {fuel.Name} konnte nicht wiederhergestellt werden. Method returns NULL.");
                return null;
            }
            catch (Exception e)
            {
                AS_E($"Fuel werden konnte nicht wiederhergestellt.", e);
                return null;
            }
        }
    }
}
