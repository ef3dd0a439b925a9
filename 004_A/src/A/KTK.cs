namespace A
{
	public enum KTK : sbyte
	{
		K = 0,
		Z = 1,
		I = 3,
		U = 2
	}
}
