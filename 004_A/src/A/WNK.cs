namespace A
{
	/// <summary>
	/// Sbyte enumeration of seven consecutive values numbered 0 through 6.
	/// </summary>
	public enum WNK : sbyte
	{
		K = 0,
		Z = 1,
		I = 2,
		U = 3,
		O = 4,
		F = 5,
		S = 6
	}
}
