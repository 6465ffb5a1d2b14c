/*
 * Adds a position to a measure-type translation, telling apart equal types at different positions.
 */
using MITEVEX.Lang;
using mitevex.j1grpc;

namespace MITEVEX.J1Comm.Data
{
	public class J1EnumTrans : EnumTrans<MeasureType> 
	{		
		public short Pos { get; set; }
	}
}
