namespace l
{
	/// <summary>
	/// The values are set explicitly and do not follow declaration order.
	/// </summary>
	public enum nUH : sbyte
	{
		o = 1,
		E = 4,
		H = 3,
		u = 2
	}
}
