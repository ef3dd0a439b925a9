namespace A
{
	/// <summary>
	/// Sbyte enumeration of two values, K at 0 and Z at 1.
	/// </summary>
	public enum WAK : sbyte
	{
		K = 0,
		Z = 1
	}
}
