namespace A
{
	public enum LOZ : sbyte
	{
		K = 0,
		Z = 1 << 0 | 1 << 1,
		I = 1 << 2
	}
}
