namespace A
{
	/// <summary>
	/// Even values 0, 2 and 4; odd values are unused.
	/// </summary>
	public enum RAK : sbyte
	{
		K = 0,
		Z = 2,
		I = 4
	}
}
