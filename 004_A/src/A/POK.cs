namespace A
{
	/// <summary>
	/// Public contract that extends BM with a settable BM property, BB.
	/// </summary>
	public interface POK : BM
	{
		BM BB
		{
			get;
			set;
		}

	}
}
