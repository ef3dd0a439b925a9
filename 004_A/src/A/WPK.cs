namespace A
{
	/// <summary>
	/// Public contract of four methods, which return an RPK, a PPK, a JPK and an EPK in that order.
	/// </summary>
	public interface WPK
	{
		RPK P(QR K);
		PPK W(KV K);
		JPK V(GFK K);
		EPK R(TSK K);
	}
}
