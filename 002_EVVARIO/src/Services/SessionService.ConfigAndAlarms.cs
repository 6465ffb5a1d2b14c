/*
 * Sends configuration, measurement-list, alarm and sensor-correction writes to the analyzer, and
 * puts the session to sleep or wakes it. Each call goes through AnaSrv or its LibComm request
 * queue and uses the token of _analysisCts, so a cancelled session aborts pending writes.
 * Configuration, measurement and alarm changes are announced with a MessagePrefsChanged on
 * _messenger, which is how listeners learn the outcome. Sensor corrections are read and written as
 * one 129-byte block at offset 0 of the sensor's production area. GetSensorCorrections signals
 * failure by throwing, while the other methods log and return false.
 */
using System;
using System.Threading.Tasks;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data;
using AASW08_Lib.Core.Data.Analyzer;
using static AASW08_Lib.Core.Data.Analyzer.DataStructs;
using AASW08_Lib.Core.Data.Models;
using EVVARIO.Functions;
using EVVARIO.Repositories;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json;
using MITEVEX.Utility.Core;

namespace EVVARIO.Services
{
    // Service to handle session
    public sealed partial class SessionService : ISessionService
    {
        /// <summary>
        /// Sets Sleeping before branching, so the flag already shows the new state while Stop or
        /// Bootstrap runs. Going to sleep clears the cache and returns the result of Stop. Waking
        /// prepares the cache reload and then re-runs Bootstrap on the paired device, returning its
        /// first tuple item.
        /// </summary>
        public async Task<bool> Sleep(bool toSleep)
        {
            LogI(String.Format("{0} : True, User Interaction:{1} ", this.Sleeping, toSleep), nameof(Sleep));
            this.Sleeping = toSleep;
            if (toSleep)
            {
                LogI("User Interaction, Clearning Cache", nameof(Sleep));
                ClearCache();
                return this.Stop(nameof(Sleep), false);
            }
            else
            {
                LogI("Service Call, Starting Bootstrap to LOAD Cache", nameof(Sleep));
                PrepareCacheReload();
                // With no paired device there is nothing to bootstrap, so waking counts as
                // successful once the cache reload has been prepared.
                if (_pairedDevice == null)
                    return true;
                var R = await this.Bootstrap(_pairedDevice, false, false);
                return R.Item1;
            }
        }

        public async Task<bool> SetConfigurationParamterSets(AnalyzerConfiguration config)
        {
            try
            {
                LogD("Updating Analyzer Configuration", nameof(SetConfigurationParamterSets));
                var result = await this.AnaSrv.ConfigSet(config, _analysisCts.Token);
                // The message is published on both outcomes; only its status changes between
                // ConfigParameterCHanged and ConfigParameterCHangedFailed, so listeners must check
                // the status and not just the arrival.
                _messenger.Publish(new MessagePrefsChanged(this,result?MessagePrefsChanged.e_PrefStatus.ConfigParameterCHanged: MessagePrefsChanged.e_PrefStatus.ConfigParameterCHangedFailed,"Configuration Changed"));
                return result;

            }
            catch (Exception ex)
            {
                // Exceptions, including cancellation through _analysisCts, are logged and become
                // false, and no MessagePrefsChanged is published in that case.
                LogE("", ex, nameof(SetConfigurationParamterSets));
                return false;
            }
        }

        public async Task<bool> SetMeasurements(AnalyzerConfiguration config)
        {
            try
            {
                LogD("Updating Analyzer Configuration Measurements", nameof(SetMeasurements));
                // Same flow as SetConfigurationParamterSets, but only the measurement list is
                // written, through ConfigMeasListSet.
                var result = await this.AnaSrv.ConfigMeasListSet(config, _analysisCts.Token);
                _messenger.Publish(new MessagePrefsChanged(this,result? MessagePrefsChanged.e_PrefStatus.ConfigParameterCHanged: MessagePrefsChanged.e_PrefStatus.ConfigParameterCHangedFailed, "Measurement Changed"));
                return result;
            }
            catch (Exception ex)
            {
                LogE("", ex, nameof(SetMeasurements));
                return false;
            }
        }

        /// <summary>
        /// Writes the alarm block as two upload segments, and the order matters: the FIRST_SEGMENT
        /// with index 0x01 must be accepted before the LAST_SEGMENT with index 0x02 is sent. Only
        /// after both are accepted does it call AnaSrv.UpdateAlarms with the same raw bytes and
        /// publish AlarmsUpdated.
        /// </summary>
        async Task<bool> EnableSensorAlarms(Alarms alarm)
        {
            try
            {
                //Create command
                LogD("Preparing Command", nameof(EnableSensorAlarms));
                // Bytes 0–255 of the serialized alarms form the first segment, written with
                // OPERATOR privilege.
                var command0 = new UploadOperation(Upload.FIRST_SEGMENT,
                                                   CommunicationUtils.SubArray<byte>(alarm.ToRawByte(), 0, 256),
                                                   CommandConstants.WRITE_CONFIGURATION_FUNCTION,
                                                   0x01,
                                                   CommandConstants.WRITE_ALARMS_CODE,
                                                   CommunicationEnums.e_CommandPrivilege.OPERATOR).GetWriteCommand();
                var request = Request.NewAsync(command0);

                var ok = await AnaSrv.LibComm.AddRequestAsync(request, _analysisCts.Token);
                if (ok)
                {
                    LogD("Write_Cfg_Fun Part 0 ok", nameof(EnableSensorAlarms));
                    //Create command  
                    var command1 = new UploadOperation(Upload.LAST_SEGMENT,
                                                       CommunicationUtils.SubArray<byte>(alarm.ToRawByte(), 256, 256),
                                                       CommandConstants.WRITE_CONFIGURATION_FUNCTION,
                                                       0x02,
                                                       CommandConstants.WRITE_ALARMS_CODE,
                                                       CommunicationEnums.e_CommandPrivilege.OPERATOR).GetWriteCommand();
                    request = Request.NewAsync(command1);

                    // Bytes 256–511 form the last segment; if the first segment was refused, this
                    // request is never built.
                    ok = await AnaSrv.LibComm.AddRequestAsync(request, _analysisCts.Token);
                    if (ok)
                    {
                        LogD("Write_Cfg_Fun Part 1 ok", nameof(EnableSensorAlarms));
                        // The result of UpdateAlarms is only logged; once both segments were
                        // accepted the method returns true whatever it reports.
                        ok = await AnaSrv.UpdateAlarms(alarm.ToRawByte());

                        LogD($"Result:{ok.ToString()}", nameof(EnableSensorAlarms));

                        _messenger.Publish(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.AlarmsUpdated, "updsate"));
                        return true;
                    }
                }
                // Reached when either segment is refused; ok is false here, so the method returns
                // false and no AlarmsUpdated message is published.
                LogE("Failed to write wrmsts config command part 1 out of two ", null, nameof(EnableSensorAlarms));
                return ok;
            }
            catch (Exception ex)
            {
                LogE("Failed to write wrmsts config command", ex, nameof(EnableSensorAlarms));
                return false;
            }
        }

        /// <summary>
        /// Reads 129 bytes starting at offset 0 for the given sensor, with the add-on CRCs
        /// attached, and maps the first response to SENSOR_CORRECTION, skipping the HEADER_LENGTH
        /// bytes of the reply header. A refused request throws rather than returning a default
        /// struct.
        /// </summary>
        async Task<SENSOR_CORRECTION> GetSensorCorrections(byte sensnr)
        {
            LogD($"Preparing Command, sensor {sensnr}", nameof(GetSensorCorrections));
            var command = CommandConstants.PRODUCTION_K2_FLEX_READ(sensnr, 0, 129);
            var request = Request.NewAsync(command);
            request.CRCAddon = GetAddOnCrcs();
            var ok = await AnaSrv.LibComm.AddRequestAsync(request, _analysisCts.Token);
            if (ok)
            {
                var correctionsRAWDATA = request.Responses[0];
                return Utility.FromRawByte<SENSOR_CORRECTION>(correctionsRAWDATA, CommandConstants.HEADER_LENGTH);
            }
            else
            {
                LogE($"Failed to get sensor {sensnr} corrections ", null, nameof(GetSensorCorrections));
                throw new Exception("Wrmsts not applied correctly");
            }
        }

        async Task<bool> SetSensorCorrections(SENSOR_CORRECTION newWrmsts, byte sensnr)
        {
            try
            {
                //Create command
                var raw = Utility.ToRawByte(newWrmsts);
                LogD($"raw len:{raw.Length}, snr{sensnr} ", nameof(SetSensorCorrections));
                // The write must match the 129-byte block that GetSensorCorrections reads; any
                // other serialized size throws, which the catch below turns into false without
                // sending anything.
                if (raw.Length != 129)
                    throw new Exception();
                var command = CommandConstants.PRODUCTION_K2_FLEX_WRITE(sensnr, 0, raw);
                var request = Request.NewAsync(command);
                // Uses the same add-on CRCs as the read, so both directions of the correction
                // block are framed alike.
                request.CRCAddon = GetAddOnCrcs();
                var ok = await AnaSrv.LibComm.AddRequestAsync(request, _analysisCts.Token);
                if (!ok)
                    LogE($"Failed to set sensor {sensnr} corrections ", null, nameof(SetSensorCorrections));
                return ok;
            }
            catch (Exception ex)
            {
                LogE("Failed to set sensor corrections", ex, nameof(SetSensorCorrections));
                return false;
            }
        }
    }


}
