namespace A
{
	/// <summary>
	/// Sbyte enum with K as 0 and Z as 1, followed by the powers of two 2, 4 and 8.
	/// </summary>
	public enum OTK : sbyte
	{
		K = 0,
		Z = 1,
		I = 2,
		U = 4,
		O = 8
	}
}
