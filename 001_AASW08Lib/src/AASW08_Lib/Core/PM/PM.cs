/*
 * Declares three byte-backed enumerations whose members count up from 0 in declaration order.
 */
#region using

using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.DataContext;
using AASW08_Lib.Core.Data.DataContext.J1;
using AASW08_Lib.Core.Data;
using System.ComponentModel.DataAnnotations.Schema;
using AASW08_Lib.Core.Data.J1;
using System.Xml.Serialization;
using AASW08_Lib.Core.J1;
using AASW08_Lib.Core.Data.Common;

#endregion

namespace AASW08_Lib.Core.PM
{
	public enum e_PM : byte
	{
		PM_2,
		PM_4,
		/// <summary>
		/// PM_MAX takes the value 2, which is the count of the members before it, and MIXTURE_MAX
		/// (3) and PARAM_MAX (4) follow the same pattern.
		/// </summary>
		PM_MAX
	}

	public enum e_MIXTURE : byte
	{
		MIXTURE_0,
		MIXTURE_1,
		MIXTURE_2,
		MIXTURE_MAX
	}

	public enum e_PARAM : byte
	{
		PARAM_A,
		PARAM_B,
		PARAM_C,
		PARAM_D,
		PARAM_MAX
	}	
}
