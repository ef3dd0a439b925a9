namespace l
{
	public enum neK : sbyte
	{
		m,
		q,
		v
	}
}
