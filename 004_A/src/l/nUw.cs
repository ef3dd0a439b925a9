namespace l
{
	public enum nUw : sbyte
	{
		g,
		x,
		F,
		a,
		W,
		J,
		o,
		n
	}
}
