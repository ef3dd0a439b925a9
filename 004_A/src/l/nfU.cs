namespace l
{
	internal interface nfU
	{
		double HB(nfQ p0);

		double Hl(nfQ p0);

		ni HR(nfQ p0);

		nfQ sX(double p0, double p1);

		nfQ Hj(ni p0);

		[System.Runtime.CompilerServices.SpecialName]
		System.Collections.IComparer at();

		[System.Runtime.CompilerServices.SpecialName]
		System.Collections.IComparer au();

		[System.Runtime.CompilerServices.SpecialName]
		System.Collections.IComparer av();

		int DU(nfQ p0, nfQ p1, nfQ p2);

		int sV(nfT p0, nfQ p1);

		bool DQ(nfQ p0, nfQ p1, nfQ p2);

		bool DT(nfQ p0, nfQ p1, nfQ p2);

		bool Da(nfQ p0, nfQ p1, nfQ p2);

		nfT sy(nfQ p0, nfQ p1);

		[System.Runtime.CompilerServices.SpecialName]
		System.Collections.IComparer @as();

		bool sB(nfQ[] p0, nfQ p1);
	}
}
