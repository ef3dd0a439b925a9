namespace A
{
	/// <summary>
	/// Sbyte enum of single-bit values 1, 2, 4 and 8 that is declared without the Flags attribute.
	/// </summary>
	public enum JNZ : sbyte
	{
		K = 1,
		Z = 2,
		I = 4,
		U = 8
	}
}
