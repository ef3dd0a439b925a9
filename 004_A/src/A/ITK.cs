namespace A
{
	/// <summary>
	/// Sbyte enumeration that starts at -1 for K and continues with 0 through 2.
	/// </summary>
	public enum ITK : sbyte
	{
		K = -1,
		Z = 0,
		I = 1,
		U = 2
	}
}
