namespace A
{
	public interface NXK
	{
		SXK U(QR K);
		TXK I(KV K);
	}
}
