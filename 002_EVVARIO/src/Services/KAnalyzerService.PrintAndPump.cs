/*
 * Sends single analyzer commands through LibComm and turns the replies into results: it reads and
 * writes the header block kept in CurrentData, switches the pump, and starts prints whose two-byte
 * status is taken from the first response. Each method builds a Request, awaits
 * LibComm.AddRequestAsync and logs through AS_I or AS_E. Because every body has a catch-all,
 * failures come back as false or PRINT_NOT_AVAIBLE and are never thrown. The two header methods
 * share CurrentData.Headers, and only a successful read or write replaces it.
 */
using AASW08_Lib.Core;
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Data;
using AASW08_Lib.Core.Data.Analyzer;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MITEVEX.Utility.Core;
using SW.ACL;
using MITEVEX.VCom;

namespace EVVARIO.Services
{
	public sealed partial class KAnalyzerService : AnalyzerService
	{
		/// <summary>
		/// Reads the header block and stores it in CurrentData.Headers. The request has to succeed
		/// at transport level and also report no Error, and then the first response has to hold
		/// enough bytes for the copy below. Only the path that copies returns true; every other
		/// path logs and returns false.
		/// </summary>
		public override async Task<bool> AnaScontrinoHeadersGet(CancellationToken token)
		{
			try
			{
				// Tagged with the remote-device privilege for the Analyzer family, the same tag
				// the header-write and pump requests carry.
				var req = Request.NewAsync(CommandConstants.SCONTRIONHEADERS_ALL_REQ).SetPrivilege(CommunicationEnums.e_CommandPrivilege.REMOTE_DEVICE, CommunicationEnums.e_DeviceFamily.Analyzer);
				// A false result means the exchange itself failed. A successful exchange can still
				// carry an Error string, which is checked separately below.
				if (!await LibComm.AddRequestAsync(req, token, false))
				{
					AS_E($"SET HEADER SPECIALIZATION - ${Utility.Stringify(req?.FirstResponse)}");
					return false;
				}

				if (!string.IsNullOrEmpty(req.Error))
				{
					AS_E($"SET HEADER SPECIALIZATION - ${req.Error}");
					return false;
				}
				AS_I($"SET HEADER SPECIALIZATION: {Utility.Stringify(req.FirstResponse)}");


				if (req.FirstResponse != null)
				{
					var rawData = new byte[512];
					// The length check compares against the 512-byte buffer, but the copy starts
					// at HEADER_LENGTH. A response shorter than HEADER_LENGTH plus 512 bytes
					// therefore makes Array.Copy throw, which ends in the catch with false.
					if (req.FirstResponse.Length >= rawData.Length)
					{
						Array.Copy(req.FirstResponse, CommandConstants.HEADER_LENGTH, rawData, 0, rawData.Length);
						// The shared headers object is replaced only after a complete read, so a
						// failed read leaves the previous CurrentData.Headers in place.
						CurrentData.Headers = new Headers(rawData);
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

		/// <summary>
		/// Writes the headers as two SCONTRINOHEADERS_WRITE requests, the first built with true and
		/// the second with false, each from its own ToRawByte() call. If the first fails or reports
		/// an Error, the method returns false and the second is never sent. CurrentData.Headers is
		/// updated only when both requests returned a first response and CurrentData is not null.
		/// </summary>
		public override async Task<bool> AnaScontrinoHeadersSet(Headers headers, CancellationToken token)
		{
			try
			{
				var req1 = Request.NewAsync(CommandConstants.SCONTRINOHEADERS_WRITE(headers.ToRawByte(), true)).SetPrivilege(CommunicationEnums.e_CommandPrivilege.REMOTE_DEVICE, CommunicationEnums.e_DeviceFamily.Analyzer);
				if (!await LibComm.AddRequestAsync(req1, token, false))
				{
					AS_E($"SET HEADER - ${Utility.Stringify(req1?.FirstResponse)}");
					return false;
				}

				if (!string.IsNullOrEmpty(req1.Error))
				{
					AS_E($"SET HEADER - ${req1.Error}");
					return false;
				}
				AS_I($"SET HEADER: {Utility.Stringify(req1.FirstResponse)}");

				var req2 = Request.NewAsync(CommandConstants.SCONTRINOHEADERS_WRITE(headers.ToRawByte(), false)).SetPrivilege(CommunicationEnums.e_CommandPrivilege.REMOTE_DEVICE, CommunicationEnums.e_DeviceFamily.Analyzer);
				if (!await LibComm.AddRequestAsync(req2, token, false))
				{
					AS_E($"SET HEADER - ${Utility.Stringify(req2?.FirstResponse)}");
					return false;
				}

				if (!string.IsNullOrEmpty(req2.Error))
				{
					AS_E($"SET HEADER - ${req2.Error}");
					return false;
				}
				AS_I($"SET HEADER: {Utility.Stringify(req2.FirstResponse)}");

				if (req1.FirstResponse != null && req2.FirstResponse != null && CurrentData != null)
				{
					// CurrentData ends up holding the bytes that were sent, not anything parsed
					// from the analyzer's replies.
					CurrentData.Headers = new Headers(headers.ToRawByte());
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

		/// <summary>
		/// Sends PUMP_ON for true and PUMP_OFF for false. Only the transport result decides the
		/// return value, and the log text reads PUMP_True or PUMP_False from the bool's string
		/// form.
		/// </summary>
		public override async Task<bool> AnaPump(bool status, CancellationToken token)
		{
			try
			{
				var req = Request.NewAsync((status ? CommandConstants.PUMP_ON : CommandConstants.PUMP_OFF)).SetPrivilege(CommunicationEnums.e_CommandPrivilege.REMOTE_DEVICE, CommunicationEnums.e_DeviceFamily.Analyzer);
				if (await LibComm.AddRequestAsync(req, token, false))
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

		/// <summary>
		/// Prints with the fixed PRINT arguments 0x0001, 0x0001 and 0xffff plus the given ticket
		/// command, and without SetPrivilege. A status is decoded only when Success reports true
		/// together with PRINT_FUNCTION; anything else gives PRINT_NOT_AVAIBLE.
		/// </summary>
		public override async Task<CommandConstants.e_PrintStatus> AnaPrintCurrent(CommandConstants.e_PrintTicket command, CancellationToken token)
		{
			try
			{
				var req = Request.NewAsync(CommandConstants.PRINT(0x0001, 0x0001, 0xffff, command));
				if (await LibComm.AddRequestAsync(req, token, false))
				{
					var success = req.Success(LibComm.Family, LibComm.Layer);
					if (success.Item1 && success.Item2 == CommandConstants.PRINT_FUNCTION)
					{
						// The status is the two bytes at PRINT_RESPONSE_STATUS_POSITION of the
						// first response, combined by BitConverter in host byte order. On a
						// little-endian host, bytes 0x02 then 0x00 give status 2.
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

		/// <summary>
		/// Without a logo number it prints PRINT_TEST_LOGO with first 1 and second 0xffff. With a
		/// number it sends that number cast to ushort as first, 0x0001 as second, and
		/// PRINT_UPDATE_LOGO. Step is cast to ushort as well, so only the low 16 bits survive:
		/// 65537 becomes 1.
		/// </summary>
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

				var req = Request.NewAsync(CommandConstants.PRINT((ushort)step, first, second, ticket));
				if (await LibComm.AddRequestAsync(req, token, false))
				{
					var success = req.Success(LibComm.Family, LibComm.Layer);
					if (success.Item1 && success.Item2 == CommandConstants.PRINT_FUNCTION)
					{
						// Decodes the status exactly as AnaPrintCurrent does.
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
