namespace l
{
	/// <summary>
	/// Numbering starts at 2, so u is 3.
	/// </summary>
	public enum nQU : sbyte
	{
		n = 2,
		u
	}
}
