/*
 * Declares operations over DLR, DR and DLu values, including four IComparer getters, three-point
 * int and bool tests, and conversions between DLR and DR.
 */
using System.Collections;
namespace S
{
	internal interface DLK
	{
		double bl(DLR p0);
		double bu(DLR p0);
		DR bm(DLR p0);
		DLR wx(double p0, double p1);
		DLR bk(DR p0);
		IComparer at();
		IComparer au();
		IComparer av();
		int Sh(DLR p0, DLR p1, DLR p2);
		int wj(DLu p0, DLR p1);
		bool SC(DLR p0, DLR p1, DLR p2);
		bool Sy(DLR p0, DLR p1, DLR p2);
		bool SG(DLR p0, DLR p1, DLR p2);
		DLu wN(DLR p0, DLR p1);
		IComparer @as();
		bool wl(DLR[] p0, DLR p1);
	}
}
