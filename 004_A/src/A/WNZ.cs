namespace A
{
	public enum WNZ : sbyte
	{
		K = 1,
		Z = 1 << 1,
		I = 1 | 1 << 1,
		U = 1 << 2
	}
}
