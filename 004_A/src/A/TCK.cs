namespace A
{
	/// <summary>
	/// Sbyte enumeration of eight consecutive values numbered 0 through 7.
	/// </summary>
	public enum TCK : sbyte
	{
		K = 0,
		Z = 1,
		I = 2,
		U = 3,
		O = 4,
		F = 5,
		S = 6,
		T = 7
	}
}
