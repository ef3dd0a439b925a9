namespace A
{
	/// <summary>
	/// Internal contract whose T, L, H and P methods return further LVK values.
	/// </summary>
	internal interface LVK
	{
		LVK T(LVK K);
		LVK L(LVK K);
		LVK H(LVK K);
		int D();
		LVK P();
		int W(object K);
		double V();
	}
}
