namespace A
{
	/// <summary>
	/// Internal contract of sixteen methods that map VVK values to and from doubles and JH, return
	/// four comparers, and evaluate triples of VVK values to a bool or an int.
	/// </summary>
	internal interface HVK
	{
		double S(VVK K);
		double T(VVK K);
		JH L(VVK K);
		VVK H(double K, double Z);
		VVK D(JH K);
		System.Collections.IComparer P();
		System.Collections.IComparer W();
		System.Collections.IComparer V();
		int R(VVK K, VVK Z, VVK I);
		int J(JVK K, VVK Z);
		bool M(VVK K, VVK Z, VVK I);
		bool G(VVK K, VVK Z, VVK I);
		bool Q(VVK K, VVK Z, VVK I);
		JVK YK(VVK K, VVK Z);
		System.Collections.IComparer KK();
		bool CK(VVK[] K, VVK Z);
	}
}
