using AASW08_Lib.Core;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Extensions;
using AASW08_Lib.Services;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MITEVEX.Utility.Core;
using SW.ACL;
using MITEVEX.VCom;
using Logger = AASW08_Lib.Core.Logger;

namespace EVVARIO.Services
{
	public sealed partial class KAnalyzerService : AnalyzerService
	{
		public async Task<bool> RequestSpecializationTypeAsync(CancellationToken token)
		{
			try
			{
				var req = CommandConstants.SCONTRIONHEADERS_ALL_REQ.NewRequest().SetPrivilege(CommunicationEnums.e_CommandPrivilege.REMOTE_DEVICE, CommunicationEnums.e_DeviceFamily.ANALYZER);
				if (!await h.AddRequestAsync(req, token, false))
				{
					AS_E($"SET HEADER SPECIALIZATION - ${req?.FirstResponse.Stringify()}");
					return false;
				}

				if (!string.IsNullOrEmpty(req.Error))
				{
					AS_E($"SET HEADER SPECIALIZATION - ${req.Error}");
					return false;
				}
				AS_I($"SET HEADER SPECIALIZATION: {req.FirstResponse.Stringify()}");


				if (req.FirstResponse != null)
				{
					var h_t = new byte[512];
					if (req.FirstResponse.Length >= h_t.Length)
					{
						Array.Copy(req.FirstResponse, CommandConstants.HEADER_LENGTH, h_t, 0, h_t.Length);
						Design.Headers = new Headers(h_t);
						return true;
					}

				}
				AS_E("SET HEADER SPECIALIZATION - readed data is null");
				return false;
			}
			catch (Exception exc)
			{
				AS_E("SET HEADER SPECIALIZATION", exc);
				return false;
			}

		}

		public async Task<bool> RequestSetHeaders(Headers headers, CancellationToken token)
		{
			try
			{
				var req1 = CommandConstants.SCONTRINOHEADERS_WRITE(headers.ToRawByte(), true).NewRequest().SetPrivilege(CommunicationEnums.e_CommandPrivilege.REMOTE_DEVICE, CommunicationEnums.e_DeviceFamily.ANALYZER);
				if (!await h.AddRequestAsync(req1, token, false))
				{
					AS_E($"SET HEADER - ${req1?.FirstResponse.Stringify()}");
					return false;
				}

				if (!string.IsNullOrEmpty(req1.Error))
				{
					AS_E($"SET HEADER - ${req1.Error}");
					return false;
				}
				AS_I($"SET HEADER: {req1.FirstResponse.Stringify()}");

				var req2 = CommandConstants.SCONTRINOHEADERS_WRITE(headers.ToRawByte(), false).NewRequest().SetPrivilege(CommunicationEnums.e_CommandPrivilege.REMOTE_DEVICE, CommunicationEnums.e_DeviceFamily.ANALYZER);
				if (!await h.AddRequestAsync(req2, token, false))
				{
					AS_E($"SET HEADER - ${req2?.FirstResponse.Stringify()}");
					return false;
				}

				if (!string.IsNullOrEmpty(req2.Error))
				{
					AS_E($"SET HEADER - ${req2.Error}");
					return false;
				}
				AS_I($"SET HEADER: {req2.FirstResponse.Stringify()}");

				if (req1.FirstResponse != null && req2.FirstResponse != null && Design != null)
				{
					Design.Headers = new Headers(headers.ToRawByte());
					return true;
				}
				AS_E("SET HEADER - readed data is null");
				return false;

			}
			catch (Exception exc)
			{
				AS_E("SET HEADER", exc);
				return false;
			}
		}

		public async Task<bool> PumpAsync(bool status, CancellationToken token)
		{
			try
			{
				var req = (status ? CommandConstants.PUMP_ON : CommandConstants.PUMP_OFF).NewRequest().SetPrivilege(CommunicationEnums.e_CommandPrivilege.REMOTE_DEVICE, CommunicationEnums.e_DeviceFamily.ANALYZER);
				if (await h.AddRequestAsync(req, token, false))
				{
					AS_I($"PUMP_{status}");
					return true;
				}

				AS_E($"PUMP_{status} - {req.Error}");
				return false;
			}
			catch (Exception e)
			{
				AS_E("PUMP", e);
				return false;
			}
		}

		public async Task<CommandConstants.e_PrintStatus> PrintTicketAsync(CommandConstants.e_PrintTicket command, CancellationToken token)
		{
			try
			{
				var req = CommandConstants.PRINT(0x0001, 0x0001, 0xffff, command).NewRequest();
				if (await h.AddRequestAsync(req, token, false))
				{
					var success = req.Success(h.Family, h.Layer);
					if (success.Item1 && success.Item2 == CommandConstants.PRINT_FUNCTION)
					{
						return (CommandConstants.e_PrintStatus)BitConverter.ToUInt16(new byte[] {
                                                                                            req.Responses.First()[CommandConstants.PRINT_RESPONSE_STATUS_POSITION],
                                                                                            req.Responses.First()[CommandConstants.PRINT_RESPONSE_STATUS_POSITION+1]
                                                                                        }, 0);
					}
				}
				return CommandConstants.e_PrintStatus.PRINT_NOT_AVAIBLE;
			}
			catch (Exception e)
			{
				AS_E("PRINT", e, "ToUpper");
				return CommandConstants.e_PrintStatus.PRINT_NOT_AVAIBLE;
			}
		}

		public async Task<CommandConstants.e_PrintStatus> PrintLogoAsync(uint? logoToPrint, uint step, CancellationToken token)
		{
			try
			{
				ushort first = 1;
				ushort second = 0xffff;
				CommandConstants.e_PrintTicket ticket = CommandConstants.e_PrintTicket.PRINT_TEST_LOGO;
				if (logoToPrint.HasValue)
				{
					first = (ushort)logoToPrint.Value;
					second = 0x0001;
					ticket = CommandConstants.e_PrintTicket.PRINT_UPDATE_LOGO;
				}

				var req = CommandConstants.PRINT((ushort)step, first, second, ticket).NewRequest();
				if (await h.AddRequestAsync(req, token, false))
				{
					var success = req.Success(h.Family, h.Layer);
					if (success.Item1 && success.Item2 == CommandConstants.PRINT_FUNCTION)
					{
						return (CommandConstants.e_PrintStatus)BitConverter.ToUInt16(new byte[] {
                                                                                            req.Responses.First()[CommandConstants.PRINT_RESPONSE_STATUS_POSITION],
                                                                                            req.Responses.First()[CommandConstants.PRINT_RESPONSE_STATUS_POSITION+1]
                                                                                        }, 0);
					}
				}
				return CommandConstants.e_PrintStatus.PRINT_NOT_AVAIBLE;
			}
			catch (Exception e)
			{
				AS_E($"PRINT_LOGO", e, "LOGO");
				return CommandConstants.e_PrintStatus.PRINT_NOT_AVAIBLE;
			}
		}
	}
}
