namespace A
{
	/// <summary>
	/// Sbyte enum in which U is defined as Z | I, giving the value 3.
	/// </summary>
	public enum HNZ : sbyte
	{
		K = 0,
		Z = 1,
		I = 2,
		U = 1 | 2
	}
}
