/*
 * Runs one download session against an analyzer over a VCom link and reports the result as an
 * integer ExitCode. ExportFile or ExportMemory connects, then StartNormalSession starts a thread
 * that queues a stop command; its handler queues a system-information request, and that handler
 * picks a K0, K2, K6 or K1 session manager from the product-code prefix and hands it the session.
 * The public methods block in a polling loop until some handler changes the shared brExitCode from
 * Undefined. Their finally blocks stop the link and reset the per-call fields and the static
 * AnalyzerDataProvider.AnalyzerData, so each call starts from a clean state.
 */
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using AASW08_Lib.Core.K0.Data.Analyzer;
using AASW08_Lib.Core.K1.Data.Analyzer;
using AASW08_Lib.Core.K2.Data.Analyzer;
using AASW08_Lib.Core.K6.Data.Analyzer;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using MITEVEX.VCom;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace AASW08_Lib.Core
{
    public class LibSessionManager
    {
        #region ==================== CONSTANT ====================

        public static readonly int NODE_SIZE = 1024;

        #endregion

        #region ==================== ENUM ====================

        /// <summary>
        /// The export methods return these values cast to int, so the declared order fixes the
        /// numbers callers see (Success is 0, Undefined is 15, AnalyzerPrivilegeError is 21);
        /// inserting or reordering members changes those results.
        /// </summary>
        public enum ExitCode
        {
            Success,
            COMPortInvalid,
            COMPortError,
            COMPortConnectionError,
            COMPortTimeout,
            ProtocolVersionError,
            DataStructsVersionError,
            DataStructsError,
            BadFormattedMemory,
            MemoryOutOfRange,
            NoAnalysisFound,
            FileAlreadyExists,
            ErrorOnSavingFile,
            ErrorOnExportingFile,
            GenericError,
            Undefined,
            DataStructsManufacturerMismatch,
            DataStructsDealerMismatch,
            ProtocolFailure,
            OperationCancelled,
            Running,
            AnalyzerPrivilegeError
        }

        #endregion

        #region ==================== CONSTANT ====================

        /// <summary>
        /// Fixed time the stop thread sleeps after queuing the stop command before it checks
        /// whether the answer arrived.
        /// </summary>
        private static readonly int STOP_WAIT_MS = 7500;

        #endregion

        #region ==================== MEMBER ====================

        /// <summary>
        /// Created once in the constructor and reused by every session; the K-family session
        /// managers receive this same instance.
        /// </summary>
        private AASW08_Lib.Core.Communication.LibCommunicationManager brCommunicationManager;

        /// <summary>
        /// Written by the calling thread, by the request handlers and by SessionEnded; the export
        /// methods poll it, and any value other than Undefined ends their wait.
        /// </summary>
        private ExitCode brExitCode;

        /// <summary>
        /// Passed unchanged to the K-family session; ExportFile fills it from its file name
        /// argument, while ExportMemory leaves it empty and delivers XML through brLogFileCallback
        /// instead.
        /// </summary>
        private string brLogPath;

        /// <summary>
        /// Set only by ExportMemory and cleared in its finally block, so during ExportFile it is
        /// null and LogFile only logs.
        /// </summary>
        private Action<string> brLogFileCallback;

        // Raw parse:
        // - brMemoryRawFilter = null:      Normal parse
        // - brMemoryRawFilter = (index):   Specific memory index
        private Nullable<ushort> brMemoryRawFilter = null;

        // Waiting for the answer to the stop command
        private bool brWaitStop;

        // Test runs (true if the device is in test loop)
        private bool brIsTesting = false;

        /// <summary>
        /// Holds the system-information payload without its protocol header; it is filled in
        /// GetDataInfoHandler before the product code is read from it.
        /// </summary>
        private byte[] brSystemInfoData;

        #endregion

        //******************************************************
        #region ==================== PUBLIC ====================

        //******************************************************
        /// <summary>
        /// Class constructor
        /// </summary>
        public LibSessionManager(IVCom vcom)
        {
            // Build Communication object.
            brCommunicationManager = new AASW08_Lib.Core.Communication.LibCommunicationManager(
                                                vcom,
                                                CommunicationEnums.e_DeviceFamily.Analyzer);

            // Undefined is also the value the wait loops treat as still running.
            brExitCode = ExitCode.Undefined;
        }

        //*************************************************************
        /// <summary>
        /// Write 1 memory 
        /// </summary>
        //*************************************************************
        public async Task<int> ExportFile(string comPort,
                                          string memoryIndex1based,
                                          string filenamewXml)
        {
            // Reset first, because the wait loop below ends as soon as this field differs from
            // Undefined.
            brExitCode = ExitCode.Undefined;

            try 
            { 
            //set Language Manager for test output before connection
            List<Language> brLanguages = new List<Language> { (new Language(MITEVEX.Lang.Core.e_Languages.EN)),
                                                              (new Language(MITEVEX.Lang.Core.e_Languages.DE)) };

            // The language manager is set up with English as the current language and German as
            // the other entry before any device output is produced.
            LanguageManager.Instance.Init(brLanguages[0].ISOCodeComplete, brLanguages, "");

            // A null or empty port returns COMPortInvalid at once; the finally block still runs
            // and calls Stop on the unopened link.
            if (string.IsNullOrEmpty(comPort))
            {
                brExitCode = ExitCode.COMPortInvalid;
                return (int)brExitCode;
            }

            // Memory optional
            brIsTesting = false;

            brLogPath = filenamewXml;
            // The literal "testing" selects the test mode; a non-negative integer such as "3" sets
            // the raw memory filter to 3; any other text leaves the filter as it is, which is null
            // after the previous call's finally block.
            if (memoryIndex1based == "testing")
            {
                brIsTesting = true;
            }
            else if (!string.IsNullOrEmpty(memoryIndex1based)
                && int.TryParse(memoryIndex1based, out int memoryIndex)
                && memoryIndex >= 0)
            {
                brMemoryRawFilter = (ushort)memoryIndex;
            }

            // These fixed arguments differ from ExportMemory, which passes its own timeoutMs in
            // the first two positions and 10000 last.
            await brCommunicationManager.Connect(comPort, 3000, 3000, 1000, 3, 15000);

            // The connection state is checked here instead of relying on an exception, so a failed
            // open returns COMPortConnectionError.
            if (!brCommunicationManager.IsOpen)
            {
                brExitCode = ExitCode.COMPortConnectionError;
                return (int)brExitCode;
            }

            // Start Session
            StartNormalSession();

            // Wait until exit
            while (brExitCode == ExitCode.Undefined)
            {
                // This loop has no time limit; it returns only when a handler, SessionEnded,
                // ChangeStatus or the stop-timeout check sets a final code, and it blocks the
                // calling thread while it waits.
                Thread.Sleep(50);
            }
            }
            catch (FormatException)
            {
                // Each exception type maps to its own exit code, and anything unmatched becomes
                // GenericError.
                brExitCode = ExitCode.BadFormattedMemory;
            }
            catch (UnauthorizedAccessException)
            {
                brExitCode = ExitCode.COMPortError;
            }
            catch (System.IO.IOException)
            {
                brExitCode = ExitCode.COMPortConnectionError;
            }
            catch (Exception)
            {
                brExitCode = ExitCode.GenericError;
            }
            finally
            {
                // Runs on every path, including the early returns, so the link is stopped and the
                // fields are reset even when no session was started.
                brCommunicationManager.Stop(true);
                brIsTesting = false;
                brLogPath = "";
                brMemoryRawFilter = null;
                // ExportMemory sets this flag to false in its finally block instead.
                brWaitStop = true;

                // Check if not closed or quitted !
                if (AnalyzerDataProvider.AnalyzerData != null)
                    AnalyzerDataProvider.AnalyzerData.Reset();
            }

            return (int)brExitCode;
        }

        //*****************************************************************
        /// <summary>
        /// Download a fingerprint
        /// </summary>
        //*****************************************************************
        public async Task<int> ExportMemory(string comPort, string memory, Action<string> fileXml,int timeoutMs)
        {
            // Same flow as ExportFile, but the wait is bounded and the XML goes to the fileXml
            // callback rather than to a path.
            brExitCode = ExitCode.Undefined;

            try
            {
                //set Language Manager for test output before connection
                List<Language> brLanguages = new List<Language> { (new Language(MITEVEX.Lang.Core.e_Languages.EN)),
                                                                  (new Language(MITEVEX.Lang.Core.e_Languages.DE)) };

                LanguageManager.Instance.Init(brLanguages[0].ISOCodeComplete, brLanguages, "");

                // Memory optional
                brIsTesting = false;
                if (memory == "testing")
                {
                    brIsTesting = true;
                }
                else if (!string.IsNullOrEmpty(memory) && int.TryParse(memory, out int memoryIndex) && memoryIndex >= 0)
                {
                    brMemoryRawFilter = (ushort)memoryIndex;
                }
                
                // An empty path with a callback set means the session output reaches the caller
                // only through LogFile.
                brLogPath = "";
                brLogFileCallback = fileXml;

                // Open connection
                LogInfo("Open device connection...");
                // The stopwatch starts before Connect, so connection time counts against
                // timeoutMs: with timeoutMs 5000 and a 1200 ms connect, about 3800 ms remain for
                // the session, checked every 200 ms.
                Stopwatch sw = Stopwatch.StartNew();
                
                // ConfigureAwait(false) lets the rest of the method continue on a pool thread
                // instead of the caller's context.
                await brCommunicationManager.Connect(comPort, timeoutMs, timeoutMs, 1000, 3, 10000).ConfigureAwait(false);
                LogInfo($"Status = {brCommunicationManager.Status}");

                if (!brCommunicationManager.IsOpen)
                {
                    LogErr("Device connected fail !!");
                    brExitCode = ExitCode.COMPortConnectionError;
                    return (int)brExitCode;
                }
                LogInfo("Device connected !");

                StartNormalSession();

                // Wait until exit
                while (brExitCode == ExitCode.Undefined && sw.ElapsedMilliseconds < timeoutMs)
                {
                    Thread.Sleep(200);
                }
                
                // This message is logged whether the loop ended by a final code or by timeout.
                LogInfo("Download done");
                sw = null;
            }
            catch (FormatException)
            {
                brExitCode = ExitCode.BadFormattedMemory;
            }
            catch (UnauthorizedAccessException)
            {
                brExitCode = ExitCode.COMPortError;
            }
            catch (System.IO.IOException)
            {
                brExitCode = ExitCode.COMPortConnectionError;
            }
            catch (Exception)
            {
                brExitCode = ExitCode.GenericError;
            }
            finally
            {
                brCommunicationManager.Stop(true);
                brMemoryRawFilter = null;
                brIsTesting = false;
                brLogPath = "";
                brLogFileCallback = null;
                brWaitStop = false;

                // Check if not closed or quitted !
                if (AnalyzerDataProvider.AnalyzerData != null)
                    AnalyzerDataProvider.AnalyzerData.Reset();
            }

            return (int)brExitCode;
        }

        //*******************************************************
        /// <summary>
        /// Set a new status
        /// </summary>
        //*******************************************************
        public void ChangeStatus(ExitCode newStatus)
        {
            LogInfo($"CHANGE - STATUS : {newStatus.ToString()}");

            // Manage exitCode
            brExitCode = newStatus;
        }

        //************************************
        /// <summary>
        /// Stop the procedure
        /// </summary>
        /// <param name="reason"></param>
        //************************************
        public void ProtocolActionFailed(string reason, Request callerRequest = null, Exception ex = null, H2PeriodicStats h2stats = null)
        {
            ChangeStatus(ExitCode.ProtocolFailure);
        }

        #endregion

        //******************************************************
        #region ==================== PRIVATE ====================

        //******************************************************

        //*********************************
        /// <summary>
        /// Start a normal session
        /// </summary>
        //*********************************
        private void StartNormalSession()
        {
            try
            {
                LogInfo("START SESSION");

                // Set before the thread starts so that StopExecution's check after its sleep reads
                // true unless StopExecutionHandler cleared it in the meantime.
                brWaitStop = true;

                // A separate thread is needed because StopExecution sleeps for STOP_WAIT_MS, and
                // doing that here would block the caller.
                new Thread(new ThreadStart(StopExecutionThread)).Start();
            }
            catch (Exception ex) 
            {
                LogErr("Exception while START SESSION", ex);
                ProtocolActionFailed($"START SESSION Error: {ex.Message}");
            }
        }

        //*********************************
        /// <summary>
        /// Thread entry for the stop command
        /// </summary>
        //*********************************
        private void StopExecutionThread()
        {
            StopExecution();
        }

        //*********************************
        /// <summary>
        /// Send the stop command and wait for its answer
        /// </summary>
        //*********************************
        private void StopExecution()
        {
            try
            {
                // When the family and layer do not use the VCom protocol, nothing is queued and
                // the exit code is left unchanged.
                if (!CommunicationUtils.VComProtocol(brCommunicationManager.Family, brCommunicationManager.Layer))
                {
                    return;
                }

                LogInfo("STOP EXECUTION");

                // The stop command is sent with OPERATOR privilege and the Xml session path, and
                // the request is built from the manager's own family and layer.
                Request stopCmd = Request.New(CommandConstants.STOP_EXECUTION, "", CommunicationEnums.e_AnalyzerSessionPath.Xml).
                                          SetPrivilege(CommunicationEnums.e_CommandPrivilege.OPERATOR, brCommunicationManager.Family, brCommunicationManager.Layer);

                stopCmd.Action = StopExecutionHandler;
                stopCmd.ActionFail = ProtocolActionFailed;

                brCommunicationManager.AddRequest(stopCmd);
                // Wait before starting analyzerSession
                Thread.Sleep(STOP_WAIT_MS);

                // The handler clears brWaitStop when any response arrives, so COMPortTimeout is
                // set only when no answer came within STOP_WAIT_MS; a later final code can still
                // replace it.
                if (brWaitStop)
                {
                    brExitCode = ExitCode.COMPortTimeout;
                }
            }
            catch (Exception ex) 
            {
                LogErr("Exception while STOP EXECUTION", ex);
                ProtocolActionFailed($"STOP EXECUTION Error: {ex.Message}");
            }
        }

        //*********************************
        /// <summary>
        /// Stop command Handler
        /// </summary>
        //*********************************
        private void StopExecutionHandler(byte[] p2response, object p3state)
        {
            try
            {
                LogInfo("STOP EXECUTION response");

                // A null response is treated as a failed stop and ends the export with
                // ProtocolFailure; any non-null response, whatever its content, moves the chain on
                // to the system-information request.
                if (p2response != null)
                {
                    brWaitStop = false;
                    ReadDataInfo();
                }
                else
                {
                    ProtocolActionFailed(CommunicationEnums.CommunicationFailureReason.FailedToStop.ToString());
                }
            }
            catch (Exception ex)
            {
                LogErr("Exception while STOP EXECUTION response", ex);
                ProtocolActionFailed($"STOP EXECUTION response Error: {ex.Message}");
            }
        }

        //*********************************
        /// <summary>
        /// Read DataInfo
        /// </summary>
        //*********************************
        private void ReadDataInfo()
        {
            try
            {
                // Same protocol check as in StopExecution; returning here leaves brExitCode
                // untouched.
                if (!CommunicationUtils.VComProtocol(brCommunicationManager.Family, brCommunicationManager.Layer))
                {
                    return;
                }

                LogInfo("SYSTEM INFORMATION");

                Request sysInfoCmd = Request.New(CommandConstants.SYS_INFO, "", CommunicationEnums.e_AnalyzerSessionPath.Xml).
                                             SetPrivilege(CommunicationEnums.e_CommandPrivilege.OPERATOR, brCommunicationManager.Family, brCommunicationManager.Layer);

                // The next step of the chain runs inside GetDataInfoHandler once the response
                // arrives.
                sysInfoCmd.Action = GetDataInfoHandler;
                sysInfoCmd.ActionFail = ProtocolActionFailed;

                brCommunicationManager.AddRequest(sysInfoCmd);
            }
            catch (Exception ex) 
            {
                LogErr("Exception while SYSTEM INFORMATION", ex);
                ProtocolActionFailed($"SYSTEM INFORMATION Error: {ex.Message}");
            }
        }

        //*********************************
        /// <summary>
        /// System information Handler
        /// </summary>
        //*********************************
        private void GetDataInfoHandler(byte[] p2response, object p3state)
        {
            try
            {
                if (p2response != null)
                {
                    LogInfo("GET DRP DATA");

                    // The header is stripped: a 100-byte response with an 8-byte header gives 92
                    // bytes copied from offset 8. A response shorter than the header gives a
                    // negative length, so the array allocation throws OverflowException and the
                    // catch below ends the export with ProtocolFailure.
                    int dataLength = p2response.Length - CommandConstants.HEADER_LENGTH;
                    brSystemInfoData = new byte[dataLength];
                    Array.Copy(p2response, CommandConstants.HEADER_LENGTH, brSystemInfoData, 0, brSystemInfoData.Length);

                    VComVersionSystemT vcomSystem = new VComVersionSystemT(brSystemInfoData);

                    // Prefixes are tested in this order (K0, K2 with either of its two codes, K6,
                    // K1), and the first match wins; any other product code ends the export with
                    // ProtocolFailure.
                    if (vcomSystem.ProductCodeS.StartsWith(K0VComVersionDataT.PRODUCT_CODE))
                    {
                        // The shared analyzer data is replaced and given the parsed version record
                        // before the family session starts, so that session reads this device's
                        // data.
                        AnalyzerDataProvider.AnalyzerData = new K0AnalyzerData();
                        AnalyzerDataProvider.AnalyzerData.VComVersionSystemT = vcomSystem;

                        K0LibSessionManager normalSession = new K0LibSessionManager(brCommunicationManager);
                        // Each family session receives SessionEnded as its completion callback,
                        // plus the raw filter, log path, LogFile callback and testing flag
                        // captured from the export call.
                        normalSession.StartSessionXML(SessionEnded, brMemoryRawFilter, brLogPath, LogFile, brIsTesting);
                    }
                    else if (vcomSystem.ProductCodeS.StartsWith(K2VComVersionDataT.PRODUCT_CODE)
                        || vcomSystem.ProductCodeS.StartsWith(K2VComVersionDataT.PRODUCT_CODE_LORVATOR))
                    {
                        AnalyzerDataProvider.AnalyzerData = new K2AnalyzerData();
                        AnalyzerDataProvider.AnalyzerData.VComVersionSystemT = vcomSystem;

                        K2LibSessionManager normalSession = new K2LibSessionManager(brCommunicationManager);
                        normalSession.StartSessionXML(SessionEnded, brMemoryRawFilter, brLogPath, LogFile, brIsTesting);
                    }
                    else if (vcomSystem.ProductCodeS.StartsWith(K6VComVersionDataT.PRODUCT_CODE))
                    {
                        AnalyzerDataProvider.AnalyzerData = new K6AnalyzerData();
                        AnalyzerDataProvider.AnalyzerData.VComVersionSystemT = vcomSystem;

                        K6LibSessionManager normalSession = new K6LibSessionManager(brCommunicationManager);
                        normalSession.StartSessionXML(SessionEnded, brMemoryRawFilter, brLogPath, LogFile, brIsTesting);
                    }
                    else if (vcomSystem.ProductCodeS.StartsWith(K1VComVersionDataT.PRODUCT_CODE))
                    {
                        AnalyzerDataProvider.AnalyzerData = new K1AnalyzerData();
                        AnalyzerDataProvider.AnalyzerData.VComVersionSystemT = vcomSystem;

                        K1LibSessionManager normalSession = new K1LibSessionManager(brCommunicationManager);
                        normalSession.StartSessionXML(SessionEnded, brMemoryRawFilter, brLogPath, LogFile, brIsTesting);
                    }
                    else
                    {
                        ProtocolActionFailed("SYSTEM INFORMATION Error: Analyzer type is not supported! " + vcomSystem.ProductCodeS);
                    }
                }
                else
                {
                    ProtocolActionFailed(CommunicationEnums.CommunicationFailureReason.CommandFailed.ToString());
                }
            }
            catch (Exception ex) 
            {
                LogErr("Exception while GET DRP DATA", ex);
                ProtocolActionFailed($"GET DRP DATA Error: {ex.Message}");
            }
        }

        //************************************
        /// <summary>
        /// Normal Session ended
        /// </summary>
        /// <param name="exitCode"></param>
        //************************************
        private void SessionEnded(ExitCode exitCode)
        {
            // Called by the family session when it finishes; the code it passes becomes the export
            // method's return value.
            LogInfo($"ENDED Session - With exitCode: {exitCode.ToString()}");

            // Propagate the current status
            // This status will allowed GetMatrix or Test XML parsing to exit
            brExitCode = exitCode;
        }

        //************************************
        /// <summary>
        /// Log the content of the file
        /// </summary>
        /// <param name="xml">The XML file</param>
        //************************************
        private void LogFile(string xml)
        {
            LogInfo($"SAVING File - XML: {xml}");
            // The callback is null during ExportFile, so there the XML is only logged.
            brLogFileCallback?.Invoke(xml);
        }
        /// <summary>
        /// CallerMemberName fills caller with the calling method's name when no argument is given,
        /// so each line is prefixed with that name; messages go to the "Generic" category.
        /// </summary>
        private void LogInfo(string v, [System.Runtime.CompilerServices.CallerMemberName] string caller = "LSM|")
        {
            Logger.D(caller + " " + v, "Generic");
        }

        /// <summary>
        /// Errors go to the "System" category with an " SE: " marker and the optional exception.
        /// </summary>
        private void LogErr(string v, Exception ex = null, [System.Runtime.CompilerServices.CallerMemberName] string caller = "LSM_ERR|")
        {
            Logger.E(caller + " SE: " + v, ex, "System");
        }
        #endregion
    }
}
