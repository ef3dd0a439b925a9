namespace A
{
	/// <summary>
	/// Public contract that exposes a single write-only integer property, K.
	/// </summary>
	public interface IBZ
	{
		int K
		{
			set;
		}

	}
}
