namespace A
{
	/// <summary>
	/// Sbyte enumeration of six consecutive values from -2 through 3.
	/// </summary>
	public enum QNZ : sbyte
	{
		K = - 2,
		Z = - 1,
		I = 0,
		U = 1,
		O = 2,
		F = 3
	}
}
