namespace A
{
	public enum OFZ : sbyte
	{
		K = 0,
		Z = 2,
		I = 1
	}
}
