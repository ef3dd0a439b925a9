namespace A
{
	/// <summary>
	/// Internal contract of fourteen methods; eight return doubles, and G and SK return ints.
	/// </summary>
	internal interface XOC
	{
		TOC J(QR K);
		SOC M(KV K);
		int G();
		double Q();
		double YK();
		double KK();
		double CK();
		double ZK();
		double IK();
		double XK();
		double UK();
		LFC FK();
		int SK();
		YFK TK();
	}
}
