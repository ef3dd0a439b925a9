namespace A
{
	/// <summary>
	/// Sbyte enumeration of five consecutive values numbered 1 through 5.
	/// </summary>
	public enum QSK : sbyte
	{
		K = 1,
		Z = 2,
		I = 3,
		U = 4,
		O = 5
	}
}
