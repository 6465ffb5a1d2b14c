/*
 * Keeps operators in insertion order, and List returns the live list itself, so callers' changes
 * affect it.
 */
using AASW08_Lib.Core.Data.Analyzer;
using System.Collections.Generic;

namespace MITEVEX.J1Comm.Data
{
	public class J1Operators : OperatorsLib
    {
		private List<Operator> _operators = new List<Operator>();
		public override List<Operator> List => _operators;

		public void Add(uint id, string name, string avatar, int order)
		{
			// Appends without checking for a repeated id.
			_operators.Add(new Operator() { Id = id, Name = name, Avatar = avatar, Order = order });
		}
	}
}
