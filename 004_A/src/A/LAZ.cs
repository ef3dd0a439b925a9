namespace A
{
	/// <summary>
	/// Sbyte enumeration of two values starting at 2: K is 2 and Z is 3.
	/// </summary>
	public enum LAZ : sbyte
	{
		K = 2,
		Z = 3
	}
}
