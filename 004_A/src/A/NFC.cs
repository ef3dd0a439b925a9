namespace A
{
	/// <summary>
	/// Internal contract that extends LFC with fourteen methods; eleven of them take or return
	/// doubles, and R and M take another LFC.
	/// </summary>
	internal interface NFC : LFC
	{
		void V();
		void R(LFC K);
		void J(double K, double Z, double I);
		void M(LFC K, double Z);
		void G();
		void Q(double K);
		double H();
		void YK(double K);
		double D();
		void KK(double K);
		double P();
		void CK(double K);
		void ZK(double K, double Z, double I);
		void IK(double K);
	}
}
