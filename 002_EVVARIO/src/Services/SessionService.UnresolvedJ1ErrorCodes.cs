using EVVARIO.Functions;
using EVVARIO.Models;
using MvvmCross.Plugin.Messenger;
using SW.ACL;
using MITEVEX.J1Comm;
using MITEVEX.Lang.Core;
using MITEVEX.VCom;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static AASW08_Lib.Core.Communication.CommandConstants;
using AASW08_Lib.Core.Data.Analyzer;

namespace EVVARIO.Services
{
	/// <summary>
	/// A member of SessionService.PrintDb.cs that nothing calls and whose helper (_J1ErrorCodes) is written nowhere;
	/// kept apart, out of the build.
	/// </summary>
	public sealed partial class SessionService
	{
		private Action ShowJ1ErrorCodes(int errorCode, bool appendText)
		{
			return () => _J1ErrorCodes(errorCode, appendText);
		}
	}
}
