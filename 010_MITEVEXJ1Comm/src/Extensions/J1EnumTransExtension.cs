/*
 * Searches mixed object sequences for a J1EnumTrans whose measure type and position both match,
 * giving the first match or a yes/no answer and skipping items of other types.
 */
using System;
using System.Collections.Generic;
using MITEVEX.J1Comm.Data;
using mitevex.j1grpc;
using System.Linq;

namespace MITEVEX.J1Comm.Extensions
{
    public static class J1EnumTransExtension
    {
		public static J1EnumTrans J1EnumFind(this IEnumerable<object> items, MeasureType type, short pos)
		{
			// A null sequence gives null here, and false in J1EnumAny, instead of throwing.
			var ret = items?.FirstOrDefault(i => (i is J1EnumTrans) 
				&& ((J1EnumTrans)i).Enum == type && ((J1EnumTrans)i).Pos == pos);
			if (ret != null)
				return (J1EnumTrans)ret;
			return null;
		}

		/// <summary>
		/// The overloads taking an item read its Enum and Pos, so a null item throws
		/// NullReferenceException.
		/// </summary>
		public static J1EnumTrans J1EnumFind(this IEnumerable<object> items, J1EnumTrans item)
		{
			return items.J1EnumFind(item.Enum, item.Pos);
		}

		public static bool J1EnumAny(this IEnumerable<object> items, MeasureType type, short pos)
		{
			var ret = items?.FirstOrDefault(i => (i is J1EnumTrans)
											&& ((J1EnumTrans)i).Enum == type && ((J1EnumTrans)i).Pos == pos);
			return ret != null;
		}

		public static bool J1EnumAny(this IEnumerable<object> items, J1EnumTrans item)
		{
			return items.J1EnumAny(item.Enum, item.Pos);
		}
	}
}
