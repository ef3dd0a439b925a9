namespace A
{
	/// <summary>
	/// Internal contract with one method, Z, that maps a KV to a KV.
	/// </summary>
	internal interface HHC
	{
		KV Z(KV K);
	}
}
