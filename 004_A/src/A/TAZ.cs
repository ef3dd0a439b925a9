namespace A
{
	/// <summary>
	/// Sbyte enumeration of five consecutive values numbered 0 through 4.
	/// </summary>
	public enum TAZ : sbyte
	{
		K = 0,
		Z = 1,
		I = 2,
		U = 3,
		O = 4
	}
}
