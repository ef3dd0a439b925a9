namespace l
{
	public enum nUB : sbyte
	{
		Y,
		Q
	}
}
