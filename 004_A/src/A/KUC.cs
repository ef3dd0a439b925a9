namespace A
{
	/// <summary>
	/// Defines sbyte values that count up from S at -2, so L is 0 and K is 3.
	/// </summary>
	public enum KUC : sbyte
	{
		S = -2,
		P,
		L,
		T,
		R,
		K
	}
}
