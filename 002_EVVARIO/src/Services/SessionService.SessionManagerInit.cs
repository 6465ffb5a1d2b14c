/*
 * Picks the analyzer family from a version reply, checks its firmware against a minimum, and
 * builds the matching session manager. It also handles the reply to a download of all memory
 * records. InitializeSessionManager strips the command header and parses the rest as
 * VComVersionSystemT. It then matches the product code and calls CheckSupportedFirmware. Only
 * after that does it install a family-specific AnalyzerData in AnalyzerDataProvider and wrap
 * AnaSrv.LibComm in that family's session manager. CheckSupportedFirmware also stores the parsed
 * version in FirmwareVersion. AnalysisMemoriesAllResponse retries through a shared countdown and
 * reports the outcome with MessageRecordsDownloaded.
 */
using System;
using System.Globalization;

using AASW08_Lib.Core;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.K0.Data.Analyzer;
using AASW08_Lib.Core.K1.Data.Analyzer;
using AASW08_Lib.Core.K2.Data.Analyzer;
using AASW08_Lib.Core.K6.Data.Analyzer;

using MvvmCross.Plugin.Messenger;

using MITEVEX.Utility.Core;

using EVVARIO.Functions;
using EVVARIO.Services;
using EVVARIO.Interfaces;

namespace EVVARIO.Services
{
	public sealed partial class SessionService : ISessionService
	{
		#region Internal members for session service
        /// <summary>
        /// Every failure returns null. textId stays 3199 in all cases, success included, except a
        /// K1 reply on Windows, which sets 3244. Product codes are tested as prefixes in a fixed
        /// order (K0, K2 or its second code, K6, then K1), and the first match wins.
        /// </summary>
        internal KxSessionManager InitializeSessionManager(byte[] vcomVersionResult, out int textId)
        {
            KxSessionManager           sessionMgr = null;
            textId = 3199;

            try
            {
                if (vcomVersionResult != null)
                {
                    // The array size is the reply length minus the header. A reply shorter than
                    // the header gives a negative size, which throws; the catch below then returns
                    // null.
                    byte[] vcomVersionResultTrimmed = new byte[vcomVersionResult.Length - CommandConstants.HEADER_LENGTH];

                    Array.Copy(vcomVersionResult, CommandConstants.HEADER_LENGTH, vcomVersionResultTrimmed, 0, vcomVersionResultTrimmed.Length);

                    VComVersionSystemT vcomVersionSystemT = new VComVersionSystemT(vcomVersionResultTrimmed);

                    if (vcomVersionSystemT.ProductCodeS.StartsWith(K0VComVersionDataT.PRODUCT_CODE) == true)
                    {
                        // The firmware check runs before AnalyzerDataProvider.AnalyzerData is
                        // replaced. A rejected firmware therefore returns null and leaves the
                        // provider's current data as it was.
                        if (CheckSupportedFirmware(e_AnalyzerType.K0, vcomVersionSystemT.FirmwareS) == false)
                        {
                            return null;
                        }

                        AnalyzerDataProvider.AnalyzerData                = new K0AnalyzerData();
                        AnalyzerDataProvider.AnalyzerData.VComVersionSystemT = vcomVersionSystemT;
                        sessionMgr                                       = new K0LibSessionManager(AnaSrv.LibComm);
                    }
                    else if (vcomVersionSystemT.ProductCodeS.StartsWith(K2VComVersionDataT.PRODUCT_CODE) == true ||
                             vcomVersionSystemT.ProductCodeS.StartsWith(K2VComVersionDataT.PRODUCT_CODE_LORVATOR) == true)
                    {
                        if (CheckSupportedFirmware(e_AnalyzerType.K2, vcomVersionSystemT.FirmwareS) == false)
                        {
                            return null;
                        }

                        AnalyzerDataProvider.AnalyzerData                = new K2AnalyzerData();
                        AnalyzerDataProvider.AnalyzerData.VComVersionSystemT = vcomVersionSystemT;
                        sessionMgr                                       = new K2LibSessionManager(AnaSrv.LibComm);
                    }
                    else if (vcomVersionSystemT.ProductCodeS.StartsWith(K6VComVersionDataT.PRODUCT_CODE) == true)
                    {
                        if (CheckSupportedFirmware(e_AnalyzerType.K6, vcomVersionSystemT.FirmwareS) == false)
                        {
                            return null;
                        }

                        AnalyzerDataProvider.AnalyzerData                = new K6AnalyzerData();
                        AnalyzerDataProvider.AnalyzerData.VComVersionSystemT = vcomVersionSystemT;
                        sessionMgr                                       = new K6LibSessionManager(AnaSrv.LibComm);
                    } 
                    else if (vcomVersionSystemT.ProductCodeS.StartsWith(K1VComVersionDataT.PRODUCT_CODE) == true)
                    {
                        // K1 is refused on the Windows runtime platform before its firmware is
                        // checked.
                        if(_utilInfo.RuntimePlatform == e_RuntimePlatform.Windows)
                        {
                            textId = 3244;
                            LogError("A K1 analyzer cannot be connected to a x86 platform", null, nameof(InitializeSessionManager));
                            return null;
                        }

                        if (CheckSupportedFirmware(e_AnalyzerType.K1, vcomVersionSystemT.FirmwareS) == false)
                        {
                            return null;
                        }

                        AnalyzerDataProvider.AnalyzerData                = new K1AnalyzerData();
                        AnalyzerDataProvider.AnalyzerData.VComVersionSystemT = vcomVersionSystemT;
                        sessionMgr                                       = new K1LibSessionManager(AnaSrv.LibComm);
                    }
                    else
                    {
                        LogError("Troubles to determine product type : " + vcomVersionSystemT.ProductCodeS, null, nameof(InitializeSessionManager));
                    }
                }
                else
                {
                    LogError("Exception vcomVersionResult cannot be null", null, nameof(InitializeSessionManager));
                }
            }
            catch (System.Exception ex)
            {
                LogError("Can not determine analyzer instance", ex, nameof(InitializeSessionManager));
                // Any exception, including one thrown after a branch installed its AnalyzerData,
                // clears the provider data as well as the result.
                AnalyzerDataProvider.AnalyzerData = null;
                sessionMgr               = null;
            }

            return sessionMgr;
        }

        /// <summary>
        /// Returns true only when the string parses and the value is strictly above the family
        /// threshold. The float is compared with a double literal: "1.28" for K0 becomes 1.2799999…
        /// and fails, while "1.29" becomes 1.2899999… and passes. A parse failure, an unlisted
        /// family or an exception falls through to false.
        /// </summary>
        private bool CheckSupportedFirmware(e_AnalyzerType eFamily, String firmwareVersion)
        {
            try 
            { 
                // FirmwareVersion is reset to 0 first, so a failed parse leaves 0 there rather
                // than an earlier value.
                float fwVer = 0;
                FirmwareVersion = fwVer;
                // The invariant culture makes "2.15" parse the same on any device locale. A comma
                // decimal such as "2,15" does not parse and yields false.
                if(float.TryParse(firmwareVersion, NumberStyles.Float, CultureInfo.InvariantCulture, out fwVer) == true)
                {
                    FirmwareVersion = fwVer;

                    switch (eFamily)
                    {
                        case e_AnalyzerType.K0:
                            LogW($"vbVersionFloat={fwVer.ToString("N2")} _vbMinSupportedForK0=1.28 as {(fwVer > 1.28)}", nameof(CheckSupportedFirmware));
                            return fwVer > 1.28;
                        case e_AnalyzerType.K1:
                            LogW($"vbVersionFloat={fwVer.ToString("N2")} _vbMinSupportedForK1=1.13 as {(fwVer > 1.13)}", nameof(CheckSupportedFirmware));
                            return fwVer > 1.13;
                        case e_AnalyzerType.K2:
                            LogW($"vbVersionFloat={fwVer.ToString("N2")} _vbMinSupportedForK2=1.09 as {(fwVer > 1.09)}", nameof(CheckSupportedFirmware));
                            return fwVer > 1.09;
                       case e_AnalyzerType.K6:
                            LogW($"vbVersionFloat={fwVer.ToString("N2")} _vbMinSupportedForK6=2.14 as {(fwVer > 2.14)}", nameof(CheckSupportedFirmware));
                            return fwVer > 2.14;
                        default: break;
                    }
                }
            }
            catch(System.Exception ex)
            {
                LogError("", ex, nameof(CheckSupportedFirmware));
            }   

            LogW("vbVersionFloat=00.00 _vbMinSupportedForK0=1.28 as False", nameof(CheckSupportedFirmware));
            return false;           
        }

        /// <summary>
        /// When AnaSrv is null, the lifted comparison null != UNKNOWN is true, so the array is
        /// still formatted. Only a family that is UNKNOWN gives an empty string.
        /// </summary>
        private String Log() { return AnaSrv?.Family != e_AnalyzerType.UNKNOWN ? new ulong[] { AnalysisFailed, AnalysisNotReady }.Log() : ""; }
        private String Warn() { return AnaSrv?.Family != e_AnalyzerType.UNKNOWN ? new ulong[] { AnalysisCancelled, AnalysisTimeout }.Log() : ""; }
        #endregion Internal members for session service

        public void AnalysisMemoriesAllResponse(LibSessionManager.ExitCode exitCode, Request request, bool registryOnly)
        {
            int? slotCount = AnaSrv?.MemorySlots?.Count;
            LogW("" + slotCount.ToString() + "" + exitCode.ToString(), "");

            if (exitCode != LibSessionManager.ExitCode.Success)
            {
                // The post-decrement compares the old value. Starting at 3, the first two failures
                // retry (3>1, then 2>1) and the third gives up, leaving 0. Every failure uses one
                // count, including the one that gives up.
                if (_downloadLogSecondRetry-- > 1)
                {
                    LogI("" + _downloadLogSecondRetry.ToString(), "");
                    AnalysisDownloadAll(registryOnly, null);
                    return;
                }

                LogError("" + exitCode.ToString(), null, "");
                _messenger.Publish(new MessageRecordsDownloaded(this, false, false, registryOnly, null));
                return;
            }

            // On success, slots are published only if AnaSrv has a list. With no list, only an
            // error is logged and no message is sent.
            if (AnaSrv?.MemorySlots != null)
            {
                AnaSrv.MemorySlotsDownloaded = true;
                LogW("" + AnaSrv.MemorySlots.Count.ToString(), "");
                _messenger.Publish(new MessageRecordsDownloaded(this, false, AnaSrv.MemorySlotsDownloaded, registryOnly, AnaSrv.MemorySlots));
                return;
            }

            LogError("", null, "");
        }
	}
}
