namespace A
{
	/// <summary>
	/// Int-backed enumeration of two values: K is 0 and Z is 1.
	/// </summary>
	public enum KHZ
	{
		K = 0,
		Z = 1
	}
}
