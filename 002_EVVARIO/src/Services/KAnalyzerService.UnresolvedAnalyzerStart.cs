/*
 * Stops a device through the session's device controller before going on. One path then starts the
 * all-records download in registry-only mode; the other sets date and time. Both methods report
 * failure as false instead of throwing.
 */
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Models;
using AASW08_Lib.Core.Data.Utils;
using static AASW08_Lib.Core.LibSessionManager;
using AASW08_Lib.Core.Utils;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using Newtonsoft.Json.Linq;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace EVVARIO.Services
{
	/// <summary>
	/// StartAnalyzerAsync and UpdateDateAndTime of KAnalyzerService.SnapAndDownload.cs: nothing calls them, and SessionService.DeviceControllerSrv,
	/// CmdDateTimeSetAsync and their text numbers (ALARM_CAND_FILE_MEMORY, ALARM_FILE_IS_CORRUPT, LibUartFunctionsLanguage) are
	/// written nowhere; kept apart, out of the build. Bootstrap (KAnalyzerService.Bootstrap.cs) is the start the program calls.
	/// </summary>
	public sealed partial class KAnalyzerService
	{
		/// <summary>
		/// Passes true and 500 to the stop call along with the device and token. A false result is
		/// thrown and caught, so it is logged with text ALARM_FILE_IS_CORRUPT and returns false.
		/// Otherwise it returns the result of StartRecordDownloadAllAsync with registryOnly true,
		/// which is true once the download has started, not when it has finished.
		/// </summary>
		public async Task<bool> StartAnalyzerAsync(Device device, CancellationToken cancellationToken)
		{
			const string logRegion = "EcgTrace";

			try
			{
				AS_I(string.Concat(LanguageManager.Instance[ALARM_CAND_FILE_MEMORY, false], device), logRegion);

				if (!await this.SessionSrv.DeviceControllerSrv.CmdStopExecutionAsync(device, cancellationToken, true, 500))
				{
					throw new Exception(AASW08_Lib.Data.Uart.Automation.LibUartFunctionsLanguage.CURRENT_DEVICE_NO_STOPPED);
				}

				bool tReturn = await this.StartRecordDownloadAllAsync(device, true, cancellationToken);

				return tReturn;
			}
            catch (Exception e)
            {
                this.AS_E(LanguageManager.Instance[ALARM_FILE_IS_CORRUPT], e, logRegion);

                return false;
            }
        }
		/// <summary>
		/// Stops the paired device with the default token, so the stop cannot be cancelled, and
		/// sets date and time only after the stop succeeds. A failed stop returns false without a
		/// log entry, while an exception is logged.
		/// </summary>
		private async Task<bool> UpdateDateAndTime()
		{
			const string logRegion = "EcgTrace";

			try
			{
				this.AS_I("SetDatePass", logRegion);

				if (!await this.SessionSrv.DeviceControllerSrv.CmdStopExecutionAsync(this.SessionSrv.PairedDevice, default))
				{
					return false;
				}

				return await this.CmdDateTimeSetAsync();
			}
			catch (Exception e)
			{
				this.AS_E("UpdateDateAndTime", e, logRegion);
			}

			return false;
		}
	}
}
