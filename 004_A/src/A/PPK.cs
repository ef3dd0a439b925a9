namespace A
{
	/// <summary>
	/// Public contract exposing the read-only properties object F, NPK S and KV T.
	/// </summary>
	public interface PPK
	{
		object F
		{
			get;
		}
		NPK S
		{
			get;
		}
		KV T
		{
			get;
		}

	}
}
