namespace l
{
	public enum nQn
	{
		I,
		o,
		R
	}
}
