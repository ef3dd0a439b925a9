namespace l
{
	public enum nQp : sbyte
	{
		I,
		o,
		R,
		U,
		q,
		B
	}
}
