namespace A
{
	/// <summary>
	/// Public contract of nine members, six of which take or return a QR.
	/// </summary>
	public interface FTZ
	{
		void U(QR K, object Z);
		void O(QR K, object Z);
		QR F();
		QR S
		{
			get;
		}
		void T();
		bool L(QR K);
		object H(QR K);
		bool D
		{
			get;
		}
		int P();
	}
}
