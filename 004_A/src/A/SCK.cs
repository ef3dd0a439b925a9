namespace A
{
	/// <summary>
	/// Sbyte enum in which I, U and O are 2 plus 16, 32 and 64, and F, S and T each add 1 to those.
	/// </summary>
	public enum SCK : sbyte
	{
		K = 0,
		Z = 1,
		I = 18,
		U = 34,
		O = 66,
		F = 19,
		S = 35,
		T = 67
	}
}
