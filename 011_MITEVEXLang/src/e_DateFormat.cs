namespace MITEVEX.Lang
{
	/// <summary>
	/// date format
	/// </summary>
	public enum e_DateFormat : byte
	{
		/// <summary>
		/// First member, so a zero or default value means day before month; Hide is stored as 2.
		/// </summary>
		DayMonthYear,
		MonthDayYear,
		Hide,
	}
}
