namespace A
{
	public enum PNZ : sbyte
	{
		K = 1,
		Z = 3,
		I = 2,
		U = 0
	}
}
