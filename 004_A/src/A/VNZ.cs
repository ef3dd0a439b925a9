namespace A
{
	/// <summary>
	/// Sbyte enum in which K through O are 1 to 5 and F is 0.
	/// </summary>
	public enum VNZ : sbyte
	{
		K = 1,
		Z = 2,
		I = 3,
		U = 4,
		O = 5,
		F = 0
	}
}
