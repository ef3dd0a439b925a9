namespace A
{
	/// <summary>
	/// Short-backed internal enum with implicit values: K is 0 and Z is 1.
	/// </summary>
	internal enum NJC : short
	{
		K, Z
	}
}
