namespace l
{
	public enum nQf
	{
		I,
		o
	}
}
