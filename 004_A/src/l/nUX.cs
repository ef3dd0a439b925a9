namespace l
{
	/// <summary>
	/// Numbering starts at 1, so P is 4.
	/// </summary>
	public enum nUX : sbyte
	{
		X = 1,
		m,
		s,
		P
	}
}
