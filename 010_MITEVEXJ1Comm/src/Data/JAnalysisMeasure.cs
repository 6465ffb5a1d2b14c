namespace MITEVEX.J1Comm.Data
{
	/// <summary>
	/// J1 analysis measures that J1Record checks by number: each value is the MeasureType of the same measure
	/// (J1Record casts it to MeasureType to find the measure in an AnalysisStrct).
	/// </summary>
	public enum JAnalysisMeasure
	{
		M14_O2 = 14,
		M23_CO = 23,
		M34_Draft = 34,
		M49_CE1902_Temp_Gas = 49,
	}
}
