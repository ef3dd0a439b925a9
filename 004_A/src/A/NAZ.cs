namespace A
{
	/// <summary>
	/// F is -1 and the values skip 4, so they are not a dense range.
	/// </summary>
	public enum NAZ : sbyte
	{
		K = 0,
		Z = 2,
		I = 1,
		U = 3,
		O = 5,
		F = - 1
	}
}
