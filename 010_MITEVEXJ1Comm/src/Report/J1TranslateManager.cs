/*
 * Builds one J1EnumTrans per measure, with its type, position and a label from the report strings
 * manager, as the object list that the J1EnumTrans extension lookups search.
 */
using System;
using System.Collections.Generic;
using mitevex.j1grpc;
using AASW08_Lib.Core.J1;
using MITEVEX.J1Comm.Data;
using J1MeasLabel = AASW08_Lib.Core.Report.J1MeasLabel;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using AASW08_Lib.Core.Data.Analyzer;
using static AASW08_Lib.Core.J1.J1Extensions;
using static MITEVEX.Utility.Core.Utility;
using Google.Protobuf;
using Google.Protobuf.Collections;
using MITEVEX.Utility.Core;
using LangConsts = MITEVEX.Lang.Core.LangConsts;

namespace MITEVEX.J1Comm.Report
{
	public class J1TranslateManager 
	{		
		public static IEnumerable<object> AnalysisListTrans(J1ReportStringsManager rsm, IEnumerable<AnalysisDataElement> j1MeasList)
		{
			var ret = new List<object>();

			foreach (var item in j1MeasList)
			{
				// The id is narrowed to a byte for GetLabel, so in the default unchecked context
				// an id of 300 becomes 44.
				ret.Add(new J1EnumTrans() {
					Enum = item.Id,
					Pos = (short)item.Pos,
					Trans = rsm.GetLabel((byte)(int)item.Id, 
						null,
						null,
						null,
						item.ToMeasLabel()
						)
				});
			}

			return ret;
		}
	}
}
