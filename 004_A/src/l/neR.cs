namespace l
{
	public enum neR : sbyte
	{
		Q,
		R,
		P
	}
}
