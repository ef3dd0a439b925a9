namespace A
{
	/// <summary>
	/// Sbyte enumeration of three values, K, Z and I, numbered 0 to 2.
	/// </summary>
	public enum NTK : sbyte
	{
		K = 0,
		Z = 1,
		I = 2
	}
}
