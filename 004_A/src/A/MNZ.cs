namespace A
{
	/// <summary>
	/// Int enum of four values, 0 to 3, in which U combines bits 0 and 1.
	/// </summary>
	public enum MNZ
	{
		K = 0,
		Z = 1,
		I = 1 << 1,
		U = (1 << 1) | (1 << 0)
	}
}
