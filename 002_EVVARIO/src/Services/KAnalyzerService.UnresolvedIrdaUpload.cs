/*
 * Uploads memory slots over IrDA. After connecting, it reads the memory-slot header to find where
 * reading starts. Each pass then reads slots from that address until a slot has no measurements,
 * the next sector reaches the stop address, or the next sector is 0xFFFFFFFF. The pass saves a
 * backup file of what it read and writes that data back at the next address, framed by
 * MEMORY_END_MARKER and a checksum byte. After the passes it closes the transfer, writes the end
 * entry outside test mode, deletes the customers' record files and ends fuel data access. Errors
 * show up as UnspecificError in the returned UploadReturn, and the IRUpload flag is removed from
 * the layer on every exit.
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
    /// UploadAsync of KAnalyzerService.MaintenanceReminder.cs: another product's IrDA upload (OAnalyzerData, MemorySlotSummaryLib, TabRecord, RemovedRecord, its frames) that nothing calls and nothing else writes; kept apart, out of the build. MemoriesUpload (KAnalyzerService.MemoriesUpload.cs) is the upload the program calls.
    /// </summary>
    public sealed partial class KAnalyzerService
    {
        /// <summary>
        /// Beschreibt einen Upload
        /// </summary>
        /// <param name="customer">Kundenliste</param>
        /// <param name="selected">Wenn nichts ausgewählt sein soll, dann null senden.</param>
        /// <param name="device">Einzelnes Gerät</param>
        /// <param name="testmode">TestMode true ja</param>
        /// <param name="isweek">is week mode</param>
        /// <param name="token">Stop the upload via the device</param>
        /// <returns>Gibt True/False zurück ob der Upload erfolgreich ist</returns>
        public async Task<UploadReturn> UploadAsync(bool isweek, uint? selected, Device device, IEnumerable<TabCustomer> customer, bool testmode, CancellationToken token, bool sendTOD)
        {
            // Starts as ExecuteOk. Only the connect result and caught exceptions change it, so a
            // run in which every pass succeeds returns ExecuteOk.
            var upload = new UploadReturn
            {
                ErrorCode = VCom.ErrorCode.ExecuteOk
            };
            try
            {
                // Connects with a 1000 ms connect timeout, three scan attempts, a 3000 ms scan
                // offset and the layer's scan timeout. Any result other than ExecuteOk returns at
                // once, still passing through finally.
                upload.ErrorCode = (VCom.ErrorCode)await LibComm.Connect(device.ConnectionId, LayerUtility.ScanTimeoutMS(LibComm.Layer), connecttimeout: 1000, scanattempts: 3, scanoffset: 3000, ct: token);
                if (upload.ErrorCode != VCom.ErrorCode.ExecuteOk)
                {
                    return upload;
                }

                // HeaderLength is the size of the zero-filled buffer parsed when the header
                // request returns no response.
                short HeaderLength = 320;
                short FuelDatalength = 16;
                // Lastaddress starts at 0, so the check after the last-slot reads always sets it
                // to the address reading starts from.
                short lastMsDlen = 0;
                uint Lastaddress = 0;

                // If SetUploadAmount gives 0, the upload loop body never runs and the method goes
                // straight to the closing requests.
                int stopcount = SetUploadAmount(customer);
                int currentcustomer = 0, CurrentReadCustomer = 0;
                IEnumerator<TabCustomer> customer_enumarator = customer.GetEnumerator();
                MemorySlotLib mslot = null;
                Record record;
                var uploadList = new OAnalyzerData()
                {
                    Header = new MemorySlotSummaryLib(),
                    Uploads = new List<OUploadData>()
                };

                // Is there a customer selected to search for
                while (selected.HasValue)
                {
                    // Walks the customers until it finds the selected UnitID with at least one
                    // record, adding the record counts of skipped customers to currentcustomer;
                    // skipping customers with 3 and 4 records gives 7. At the end of the list the
                    // enumerator is reset to the first customer and selected becomes null. That
                    // ends the loop, and the rest of the method then treats the upload as having
                    // no selection.
                    if (customer_enumarator.MoveNext())
                    {
                        if (customer_enumarator.Current.UnitID == selected.Value && customer_enumarator.Current.NumberOfRecords > 0)
                        {
                            break;
                        }

                        currentcustomer += customer_enumarator.Current.NumberOfRecords;
                    }
                    else if (!customer_enumarator.MoveNext())
                    {
                        customer_enumarator.Reset();
                        customer_enumarator.MoveNext();
                        selected = null;
                    }
                }

                // Get the header from the session
                var headerRequest = AASW08_Lib.Core.Communication.Request.NewAsync(CommandConstants.READ_MEMORYSLOT_HEADER_REQ, string.Empty).SetPrivilege(e_CommandPrivilege.Manufacturer, e_DeviceFamily.EVVARIO, e_VComLayer.IrDA);
                if (!await LibComm.AddRequestAsync(headerRequest, token))
                {
                    AS_W("Do not read the HEADER:");
                }

                if (uploadList != null)
                {
                    // When the header request returns no first response, a zero-filled buffer of
                    // HeaderLength bytes is parsed instead.
                    mslot = new MemorySlotLib(headerRequest.FirstResponse ?? new byte[HeaderLength]);
                    if (mslot != null)
                    {
                        uploadList.Header = new MemorySlotSummaryLib(mslot.ParsedData);
                        // The parsed summary is also stored in the static
                        // OAnalyzerData._AnalyzerData.Sum, where it outlives this call.
                        OAnalyzerData._AnalyzerData.Sum = uploadList.Header;
                    }
                }

                // Schauen ob die Apotheke die letzte übertragung schon durchgeführt hat
                uint currentAdress = uploadList.Header.GetLastMemorySector() + MemorySlotLib.MemorySlotLength;
                // Reading starts one slot length past the last sector named in the header. With
                // last sector S, slot length L and field length F, reading starts at S+L and
                // endMeaddress is S+2L-F. lastMeD, the checksum of MEMORY_END_MARKER, is appended
                // after every written block.
                byte lastMeD = Crc8Calc.GetSumCheck(CommandConstants.MEMORY_END_MARKER);
                uint endMeaddress = currentAdress + MemorySlotLib.MemorySlotLength - CommandConstants.FIELD_LENGTH;
                byte[] memsload = new byte[CommandConstants.FIELD_LENGTH];

                // The last-slot request is sent once here with only a warning on failure. It is
                // then sent again below, and that second reply is the one kept.
                if (!await LibComm.AddRequestAsync(AASW08_Lib.Core.Communication.Request.NewAsync(CommandConstants.READ_LAST_MEMSLOT_REQ, string.Empty).SetPrivilege(e_CommandPrivilege.Manufacturer, e_DeviceFamily.EVVARIO, e_VComLayer.IrDA), token))
                {
                    AS_W("Do not read the last Memory Slot:");
                }

                var req = AASW08_Lib.Core.Communication.Request.NewAsync(CommandConstants.READ_LAST_MEMSLOT_REQ, string.Empty).SetPrivilege(e_CommandPrivilege.Manufacturer, e_DeviceFamily.EVVARIO, e_VComLayer.IrDA);
                // Throws only when the exchange succeeded yet reported an Error; a failed exchange
                // falls through to the log and copy.
                if (await LibComm.AddRequestAsync(req, token) && !string.IsNullOrEmpty(req.Error))
                {
                    AS_E(req.Error, null, "KAnalyzerService");
                    throw new Exception("Upload Error:" + req.Error);
                }

                AS_I("First message send:" + Utility.Stringify(req.FirstResponse));

                // Check if Arrays Length are longer then 20, this would mean that this was added by the i2c buffer.
                // Cut everything away that ist above 15.
                var bytes = new byte[16];
                // A null first response makes the Length read throw, which ends the whole upload
                // in the outer catch.
                if (req.FirstResponse.Length >= bytes.Length)
                {
                    Array.Copy(req.FirstResponse, CommandConstants.HEADER_LENGTH, bytes, 0, bytes.Length);
                }

                // Lastaddress is still 0 here, so it becomes currentAdress, and the inner loop
                // later stops at a slot whose next sector is at or past that start address.
                if (Lastaddress == 0 || Lastaddress == 0xFFFFFFFF)
                {
                    Lastaddress = currentAdress;
                }

                // Set once any slot with measurements has been read and never cleared, so it stays
                // true for every later pass.
                var backUpDate = false;


                // Do the upload while we are not at the max or the customer we read the data from is the last one
                while (stopcount > 0 && CurrentReadCustomer <= stopcount)
                {
                    // The loop runs while CurrentReadCustomer, counted from 0, is at most
                    // stopcount, so stopcount 2 allows passes 0, 1 and 2. Test mode stops after
                    // the first pass. A pass that throws is logged, sets UnspecificError and still
                    // counts, and the loop carries on.
                    try
                    {
                        // 512 Bytes Head
                        uint NextAddress = 0, FirstAddress = 0;
                        // Holds the slots with measurements read in this pass; they feed the
                        // backup file, the written block and the waste counts.
                        var vSession_MemorySlotDatas = new List<MemorySlotSampleLib>();
                        // Each read is preceded by READ_MEMSLOT_CLOSE_REQ to close the previous
                        // slot access. A failed close only warns, but a failed read throws and
                        // ends the pass.
                        while (endMeaddress > currentAdress)
                        {


                            #region "MEMSLOT_READ_NEXT"
                            // vorherige Internetverbindung löschen
                            if (!await LibComm.AddRequestAsync(AASW08_Lib.Core.Communication.Request.NewAsync(CommandConstants.READ_MEMSLOT_CLOSE_REQ, string.Empty).SetPrivilege(e_CommandPrivilege.Manufacturer, e_DeviceFamily.EVVARIO, e_VComLayer.IrDA), token))
                            {
                                AS_W("Read Memory Slot (IrDA) Error: Could not clear the previous internet drive.");
                            }
                            var request = AASW08_Lib.Core.Communication.Request.NewAsync(CommandConstants.LAST_MEMORYSLOTS_READ(currentAdress, e_UploadType._FullMemorySlotOnlyNotDeleted), string.Empty).SetPrivilege(e_CommandPrivilege.Manufacturer, e_DeviceFamily.EVVARIO, e_VComLayer.IrDA);
                            //"MEMSLOT_READ_NEXT"
                            // 2-times reading failed
                            if (!await LibComm.AddRequestAsync(request, token))
                            {
                                AS_E($"Failed to read the last memory slots", null, "KAnalyzerService");
                                throw new Exception("Failed to read last memory slots.");
                            }
                            AS_V($"Last memory slots send, response length({request.FirstResponse.Length}): {Utility.Stringify(request.FirstResponse)}");
                            #endregion

                            // Speichert alle Slots mit Messwerten
                            var memslot = new MemorySlotLib(request.FirstResponse);
                            // The first slot without measurements ends the loop before its
                            // next-sector address is used, so that slot is neither kept nor
                            // followed.
                            if (memslot != null)
                            {
                                if (memslot.MeasurementQty > 0)
                                {
                                    vSession_MemorySlotDatas.Add(memslot);
                                    backUpDate = true;
                                }
                                else
                                {
                                    break;
                                }
                            }

                            // Set the next address
                            currentAdress = NextAddress = memslot.NextMemorySector;
                            // FirstAddress keeps the next-sector address of the first slot read,
                            // not the address it was read from. Both FirstAddress and NextAddress
                            // go into the backup file information.
                            if (FirstAddress == 0)
                            {
                                // Rembemer the firstAddress so that we can write it into the backuplist.
                                FirstAddress = NextAddress;
                            }

                            //stopping if the last message was read
                            if (memslot.NextMemorySector >= Lastaddress)
                            {
                                #region "MEMSLOT_READ_NEXT"
                                // vorherige Internetverbindung löschen
                                if (!await LibComm.AddRequestAsync(AASW08_Lib.Core.Communication.Request.NewAsync(CommandConstants.READ_MEMSLOT_CLOSE_REQ, String.Empty).SetPrivilege(e_CommandPrivilege.Manufacturer, e_DeviceFamily.EVVARIO, e_VComLayer.IrDA), token))
                                {
                                    AS_W("Read Memory Slot (IrDA) Error: Could not clear the previous internet drive.");
                                }

                                // When a slot points at or past Lastaddress, the slot at that
                                // address is read once more, and its next sector becomes
                                // currentAdress and NextAddress before the loop ends. This extra
                                // slot is not added to the pass's list, and writing then starts at
                                // its next sector.
                                request = AASW08_Lib.Core.Communication.Request.NewAsync(CommandConstants.LAST_MEMORYSLOTS_READ(currentAdress, e_UploadType._FullMemorySlotOnlyNotDeleted), String.Empty).SetPrivilege(e_CommandPrivilege.Manufacturer, e_DeviceFamily.EVVARIO, e_VComLayer.IrDA);
                                //"MEMSLOT_READ_NEXT"
                                // 2-times reading failed
                                if (!await LibComm.AddRequestAsync(request, token))
                                {
                                    AS_E($"Failed to read the last memory slot to make sure its the last memaddress.", null, "KAnalyzerService");
                                    throw new Exception("Failed to read last memory slot.");
                                }

                                // Speichert alle Slots mit Messwerten
                                memslot = new MemorySlotLib(request.FirstResponse);
                                // Set the next address
                                currentAdress = NextAddress = memslot.NextMemorySector;

                                AS_V($"Last memory slots send, response length({request.FirstResponse.Length}): {Utility.Stringify(request.FirstResponse)}");
                                #endregion
                                break;
                            }
                            else if (memslot.NextMemorySector == 0xFFFFFFFF)
                            {
                                // A next sector of 0xFFFFFFFF also ends the loop, with that value
                                // kept as NextAddress and used as the write address.
                                break;
                            }
                        }

                        AS_I($"Erstellt ein Backupfile der ausgelesenen Daten:");
                        // Stays empty when no slot with measurements has been read, and the empty
                        // array still receives the end marker below.
                        byte[] rawdata = new byte[0];
                        // Backup erstellen
                        if (backUpDate)
                        {
                            try
                            {
                                // A backup failure is only logged, so the data is still written
                                // back and the samples still marked.
                                rawdata = AnalyzerHelper.MemSlotsToRaw(vSession_MemorySlotDatas);
                                var value = AddMemorySlotFileInformationsInfo(device, rawdata, true, NextAddress, FirstAddress);
                                // Kunde receives currentcustomer, the record count summed while
                                // searching for the selected customer, or 0 without a selection.
                                value.Kunde = currentcustomer;
                                await value.SaveFileAsync(true);
                                uploadList.Uploads.Add(value);
                                AS_I($"Backup file: {value.FullName(true)}");
                            }
                            catch (Exception e)
                            {
                                AS_E("Creating the uploaded data as a XML failed", e);
                            }
                        }
                        else
                        {
                            AS_E($"Kein Backup file erstellt, da nichts auf der Analyzerinternal vorhanden ist.",
                                null, "KAnalyzerService");
                        }

                        // In test mode the transfer is closed at once and lastMsDlen becomes
                        // LastErrorMSD_RAW_LENGTH. A close that succeeds but carries an Error
                        // throws and ends the pass.
                        if (testmode)
                        {
                            AS_I($"Stopping upload Fi because TestMode is active.");
                            {
                                var req_Internal = AASW08_Lib.Core.Communication.Request.NewAsync(CommandConstants.READ_MEMSLOT_CLOSE_REQ, String.Empty).SetPrivilege(e_CommandPrivilege.Manufacturer, e_DeviceFamily.EVVARIO, e_VComLayer.IrDA);
                                if (await LibComm.AddRequestAsync(req_Internal, token) && !String.IsNullOrEmpty(req_Internal.Error))
                                {
                                    AS_E(req_Internal.Error, null, "KAnalyzerService");
                                    throw new Exception("Upload Error:" + req_Internal.Error);
                                }
                                AS_I("Stopping upload was sent:" + Utility.Stringify(req_Internal.FirstResponse));
                            }

                            lastMsDlen = MemorySlotLib.LastErrorMSD_RAW_LENGTH;
                        }
                        else
                        {
                            // Outside test mode the added length depends on the waste and
                            // measurement counts. Measurements without waste keep _FullMemorySlot,
                            // both together give 0x03, and waste alone gives _EmptyWaste. An empty
                            // list keeps _FullMemorySlot, and lastMsDlen becomes MemorySlotLength
                            // plus the chosen value.
                            byte addLen = (byte)UploadReadStatus._FullMemorySlot;
                            if (backUpDate)
                            {
                                AS_I($"Aktuell(read): {vSession_MemorySlotDatas.Count} --> Waste count: {vSession_MemorySlotDatas?.Count(ms => ms.MeasurementType == (uint)UploadReadStatus._WASTE)} + Measurement count: {vSession_MemorySlotDatas?.Count(ms => ms.MeasurementType != (uint)UploadReadStatus._WASTE)}");
                                int wasteCount = vSession_MemorySlotDatas?.Count(ms => ms.MeasurementType == (uint)UploadReadStatus._WASTE) ?? 0;
                                int measurementCount = vSession_MemorySlotDatas?.Count(ms => ms.MeasurementType != (uint)UploadReadStatus._WASTE) ?? 0;

                                if (wasteCount == 0 && measurementCount >= 1)
                                {
                                    AS_I("Es sind keine Abfallproben enthalten. Setze auf FullMemorySlot");
                                }
                                else if (wasteCount > 0 && measurementCount >= 1)
                                {
                                    AS_I("Es sind Abfallproben enthalten. Setze auf NewMeasurement");
                                    addLen = 0x03;
                                }
                                else if (wasteCount > 0 && measurementCount == 0)
                                {
                                    AS_I("Es sind nur Abfallproben enthalten. Setze auf EmptyWaste");
                                    addLen = ((byte)UploadReadStatus._EmptyWaste);
                                }
                            }
                            else
                            {
                                AS_I("Es konnte nicht die Anzahl der Datensätze abgerufen werden (Empty). Setze auf FullMemorySlot");
                            }

                            lastMsDlen = (short)(MemorySlotLib.MemorySlotLength + addLen);
                        }

                        var resp = new byte[MemorySlotLib.MemorySlotLength];
                        int MemSlotCount = vSession_MemorySlotDatas?.Count ?? 0;
                        // Set the current adress to the new next address
                        currentAdress = NextAddress;

                        // CheckSum and End
                        endMeaddress = currentAdress + MemorySlotLib.MemorySlotLength - CommandConstants.FIELD_LENGTH;
                        // Writing continues at NextAddress, from which endMeaddress is recomputed
                        // for the next pass. Data shorter than one slot is preceded by the end
                        // marker and one zero byte, and lastMsDlen becomes its length plus 1, so
                        // 100 bytes give 101. Longer data gets the marker alone.
                        if (rawdata.Length < MemorySlotLib.MemorySlotLength)
                        {
                            lastMsDlen = (short)(rawdata.Length + 1);
                            rawdata = CommandConstants.MEMORY_END_MARKER.Concat(new byte[1]).Concat(rawdata).ToArray();
                        }
                        else
                        {
                            rawdata = CommandConstants.MEMORY_END_MARKER.Concat(rawdata).ToArray();
                        }

                        // Send the last measurement to the internet
                        #region "MEMSLOT_READ_NEXT"
                        // vorherige Internetverbindung löschen
                        if (!await LibComm.AddRequestAsync(AASW08_Lib.Core.Communication.Request.NewAsync(CommandConstants.READ_MEMSLOT_CLOSE_REQ, String.Empty).SetPrivilege(e_CommandPrivilege.Manufacturer, e_DeviceFamily.EVVARIO, e_VComLayer.IrDA), token))
                        {
                            AS_W("Read Memory Slot (IrDA) Error: Could not clear the previous internet drive.");
                        }

                        // The checksum byte lastMeD closes the block that is written.
                        byte[] lastdata = rawdata.Concat(new byte[] { lastMeD }).ToArray();

                        // Blocks over 4096 bytes are written in 4096-byte pieces, with the address
                        // advanced after each piece. For example, 9000 bytes go out as 4096, 4096
                        // and 808 at currentAdress, +4096 and +8192. Any failed write throws and
                        // ends the pass.
                        if (lastdata?.Length > 4096)
                        {
                            AS_I($"Es müssen {(double)lastdata?.Length / 4096d} Sektoren beschrieben werden. ");
                            var writeData = new List<byte>();
                            var sectorCount = 16;
                            for (int i = 0; i < lastdata?.Length; i++)
                            {
                                AS_I($"Sector {sectorCount}");
                                writeData.Add(lastdata[i]);
                                if (writeData.Count == 4096 || i == lastdata.Length - 1)
                                {
                                    AS_I($"sectorCount: {sectorCount}\r\n With Data: \r\nMemoryAddress: 0x{currentAdress.ToString("X2")}\r\nData: {(Utility.Stringify(writeData.ToArray(), null, false))}");
                                    var writeRequest = AASW08_Lib.Core.Communication.Request.NewAsync(CommandConstants.LAST_MEMORYSLOTS_WRITE(currentAdress, (uint)writeData?.Count, writeData.ToArray()), string.Empty).SetPrivilege(e_CommandPrivilege.Manufacturer, e_DeviceFamily.EVVARIO, e_VComLayer.IrDA);
                                    if (!await LibComm.AddRequestAsync(writeRequest, token))
                                    {
                                        AS_E($"Cannot write data to MemSlot: {Utility.Stringify(writeData.ToArray())}", null, "KAnalyzerService");
                                        throw new Exception("Cannot write data to MemSlot.");
                                    }

                                    AS_V($"Last memory slots send, response length({writeRequest.FirstResponse.Length}): {Utility.Stringify(writeRequest.FirstResponse)}");
                                    currentAdress += (uint)writeData.Count;
                                    writeData.Clear();
                                    sectorCount++;
                                }
                            }
                        }
                        else
                        {
                            // A block of 4096 bytes or fewer is written in one request at
                            // currentAdress, which then stays unchanged for the next pass.
                            var writeRequest = AASW08_Lib.Core.Communication.Request.NewAsync(CommandConstants.LAST_MEMORYSLOTS_WRITE(currentAdress, (uint)lastdata.Length, lastdata), String.Empty).SetPrivilege(e_CommandPrivilege.Manufacturer, e_DeviceFamily.EVVARIO, e_VComLayer.IrDA);
                            if (!await LibComm.AddRequestAsync(writeRequest, token))
                            {
                                AS_E($"Cannot write data to MemSlot: {Utility.Stringify(lastdata)}", null, "KAnalyzerService");
                                throw new Exception("Cannot write data to MemSlot.");
                            }
                        }

                        #endregion

                        // Outside test mode, samples are marked through REMOVE_SAMPLES_REQ when
                        // there is no selection or no records were skipped. A failed request only
                        // warns, and its response length is logged afterwards.
                        if (!testmode)
                        {
                            mslot = new MemorySlotLib(new byte[MemorySlotLib.MemorySlotLength]);
                            // Patientenproben im Analyzer entsprechend markieren
                            if (mslot != null && (selected == null || currentcustomer == 0))
                            {
                                #region "REMOVE_SAMPLES_REQ"
                                var removeRequest = AASW08_Lib.Core.Communication.Request.NewAsync(CommandConstants.REMOVE_SAMPLES_REQ, string.Empty).SetPrivilege(e_CommandPrivilege.Manufacturer, e_DeviceFamily.EVVARIO, e_VComLayer.IrDA);
                                if (!await LibComm.AddRequestAsync(removeRequest, token))
                                {
                                    AS_W("REMOVE_SAMPLES_REQ Error: ");
                                }

                                AS_V($"Last memory slots send, response length({removeRequest.FirstResponse.Length}): {Utility.Stringify(removeRequest.FirstResponse)}");
                                #endregion
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        AS_E("Memory slot", e, "KAnalyzerService");
                        upload.ErrorCode = VCom.ErrorCode.UnspecificError;
                    }

                    // The pass counter advances even after an error, and test mode leaves after
                    // one pass.
                    CurrentReadCustomer++;
                    if (testmode)
                    {
                        break;
                    }
                }

                #region "REMOVE_SAMPLES_REQ"
                // vorherige Internetverbindung löschen
                if (!await LibComm.AddRequestAsync(AASW08_Lib.Core.Communication.Request.NewAsync(CommandConstants.READ_MEMSLOT_CLOSE_REQ, String.Empty).SetPrivilege(e_CommandPrivilege.Manufacturer, e_DeviceFamily.EVVARIO, e_VComLayer.IrDA), token))
                {
                    AS_W("Stopping the REMOVE_SAMPLES_REQ transfer ");
                }
                #endregion

                #region "REMOVE_SAMPLES_REQ"
                // After the passes the transfer is closed and REMOVE_SAMPLES_REQ is sent once
                // more, outside test mode only. A failure throws only when it carries an Error,
                // which then reaches the outer catch.
                var removeSamples = AASW08_Lib.Core.Communication.Request.NewAsync(CommandConstants.REMOVE_SAMPLES_REQ, string.Empty).SetPrivilege(e_CommandPrivilege.Manufacturer, e_DeviceFamily.EVVARIO, e_VComLayer.IrDA);
                // Patientenproben im Analyzer entsprechend markieren
                if (mslot != null && !testmode)
                    if (await LibComm.AddRequestAsync(removeSamples, token))
                    {
                        // Erneuter verbingsversuch
                        AS_I($"Starting REMOVE_SAMPLES_REQ transfer");
                    }
                    else if (!String.IsNullOrEmpty(removeSamples.Error))
                    {
                        AS_E(removeSamples.Error, null, "KAnalyzerService");
                        throw new Exception("Upload Error:" + removeSamples.Error);
                    }
                AS_V($"Last REMOVE_SAMPLES_REQ send, response length({removeSamples.FirstResponse?.Length}): {Utility.Stringify(removeSamples.FirstResponse)}");
                #endregion

                // Outside test mode the end entry from recordUloadTimeFile is written and
                // protected memory access is ended; in test mode both steps are left out.
                if (!testmode)
                { // Endtime schreiben
                    var req_Internal = AASW08_Lib.Core.Communication.Request.NewAsync(CommandConstants.MEMORYSLOT_LAST_ENTRY_WRITE(recordUloadTimeFile.RawBytes), String.Empty).SetPrivilege(e_CommandPrivilege.Manufacturer, e_DeviceFamily.EVVARIO, e_VComLayer.IrDA);
                    if (await LibComm.AddRequestAsync(req_Internal, token) && !String.IsNullOrEmpty(req_Internal.Error))
                    {
                        AS_E(req_Internal.Error, null, "KAnalyzerService");
                        throw new Exception("Upload Error:" + req_Internal.Error);
                    }
                    AS_I("Stopping upload was sent:" + Utility.Stringify(req_Internal.FirstResponse));

                    #region "AA_END_MEMORY_ACCESS_PROTECTED"
                    // Stop the Read
                    var endRequest = AASW08_Lib.Core.Communication.Request.NewAsync(CommandConstants.AA_END_MEMORY_ACCESS_PROTECTED, String.Empty).SetPrivilege(e_CommandPrivilege.Manufacturer, e_DeviceFamily.EVVARIO, e_VComLayer.IrDA);
                    if (!await LibComm.AddRequestAsync(endRequest, token))
                    {
                        AS_W("AA_END_MEMORY_ACCESS_PROTECTED Error:");
                    }

                    AS_V($"AA_END_MEMORY_ACCESS_PROTECTED send, response length({endRequest.FirstResponse.Length}): {Utility.Stringify(endRequest.FirstResponse)}");
                    #endregion
                }
                else
                {
                    AS_I("Der Upload wurde wegen des TestModes nicht mehr in den Interna gespeichert und auch die Patientenproben nicht mehr als verwendet makiert.\nDer Data Pointer wird nicht mehr gesetzt.");
                }

                // Clear all record files, because they are not needed anymore (kept when a customer failed).
                foreach (var custm in customer)
                {
                    // Record files are deleted only while the result is still ExecuteOk, and only
                    // for the selected customer, or for every customer when there is no selection.
                    // A RecordList that is not a List<TabRecord> is skipped. Each deletion is
                    // recorded as a RemovedRecord with the device serial, and a failure on one
                    // record is logged while the rest continue.
                    if (upload.ErrorCode == VCom.ErrorCode.ExecuteOk && ((selected.HasValue && custm.UnitID == selected) || !selected.HasValue))
                    {
                        var records = custm.RecordList as List<TabRecord>;
                        if (records != null)
                        {
                            foreach (var rec in records)
                            {
                                try
                                {
                                    rec.FileInfoXml.Account = custm;
                                    rec.FileInfoXml.DeleteFile();
                                    var file = rec.FileInfo;
                                    var removedRecord = new RemovedRecord(file.Account.UnitID, file.DosisType, file.FileName,
                                        file.BaseRecord.AnalyzerInventoryNumber, file.BaseRecord.MeasuredTime.ToString(file.BaseRecord.TimeFormat),
                                        device.Serialnumber);
                                    removedRecord.Insert();

                                }
                                catch (Exception e)
                                {
                                    AS_E("", e);
                                }
                            }
                        }
                    }
                }

                #region "END_FUEL_DATA_ACCESS"
                // Stop the Read
                var endFuelRequest = AASW08_Lib.Core.Communication.Request.NewAsync(CommandConstants.END_FUEL_DATA_ACCESS, String.Empty).SetPrivilege(e_CommandPrivilege.Manufacturer, e_DeviceFamily.EVVARIO, e_VComLayer.IrDA);
                // Sent on every path that reaches this point, test mode included; a failure is
                // only a warning.
                if (!await LibComm.AddRequestAsync(endFuelRequest, token))
                {
                    AS_W("END_FUEL_DATA_ACCESS Error:");
                }

                AS_V($"END_FUEL_DATA_ACCESS send, response length({endFuelRequest.FirstResponse.Length}): {Utility.Stringify(endFuelRequest.FirstResponse)}");
                #endregion

                return upload;
            }
            catch (Exception e)
            {
                // Exceptions raised outside a pass, such as an Error on the last-slot request,
                // land here. The method then returns UnspecificError after finally has run.
                AS_E("Upload", e, "KAnalyzerService");
                upload.ErrorCode = VCom.ErrorCode.UnspecificError;
            }
            finally
            {
                LibComm.Layer = LibComm.Layer.RemoveFlag(e_VComLayer.IRUpload);
            }
            return upload;
        }
    }
}
