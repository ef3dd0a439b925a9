namespace A
{
	/// <summary>
	/// Int-backed enumeration of three consecutive values numbered 0 through 2.
	/// </summary>
	public enum YHZ
	{
		K = 0,
		Z = 1,
		I = 2
	}
}
