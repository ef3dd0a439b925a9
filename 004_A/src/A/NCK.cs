namespace A
{
	/// <summary>
	/// Sbyte enumeration of sixteen consecutive values numbered 0 through 15.
	/// </summary>
	public enum NCK : sbyte
	{
		K = 0,
		Z = 1,
		I = 2,
		U = 3,
		O = 4,
		F = 5,
		S = 6,
		T = 7,
		L = 8,
		H = 9,
		D = 10,
		P = 11,
		W = 12,
		V = 13,
		R = 14,
		J = 15
	}
}
