namespace MITEVEX.Lang
{
	/// <summary>
	/// time format
	/// </summary>
	public enum e_TimeFormat : byte
	{
		/// <summary>
		/// First member, so a zero or default value means the 24-hour clock; Hide is stored as 2.
		/// </summary>
		Hour24,
		Hour12,
		Hide,
	}
}
