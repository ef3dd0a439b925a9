namespace A
{
	/// <summary>
	/// Sbyte enumeration of two values: K is 0 and Z is 1.
	/// </summary>
	public enum HTK : sbyte
	{
		K = 0,
		Z = 1
	}
}
