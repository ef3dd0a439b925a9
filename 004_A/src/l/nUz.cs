namespace l
{
	public enum nUz
	{
		I,
		o,
		R,
		U
	}
}
