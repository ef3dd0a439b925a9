namespace l
{
	/// <summary>
	/// o is declared last but has the value 0. X through y run from 1 to 5.
	/// </summary>
	public enum nUV : sbyte
	{
		X = 1,
		j,
		k,
		N,
		y,
		o = 0
	}
}
