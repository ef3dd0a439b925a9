namespace l
{
	/// <summary>
	/// The values are set explicitly and do not follow declaration order.
	/// </summary>
	public enum nUg : sbyte
	{
		t = 1,
		P = 3,
		h = 2,
		s = 0
	}
}
