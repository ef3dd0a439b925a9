namespace A
{
	/// <summary>
	/// Public contract of five methods; O and F return an AXK, and U returns an HXK.
	/// </summary>
	public interface HXK
	{
		int T();
		AXK O(int K);
		AXK F(LCK K, int Z);
		void S(int K);
		HXK U();
	}
}
