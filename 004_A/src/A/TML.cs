/*
 * Declares an internal contract over FML values. J and Z return doubles, F and K produce an FML
 * from two doubles or an FC, four parameterless methods return IComparer, and several take three
 * FML values.
 */
using System.Collections;

namespace A
{
	internal interface TML
	{
		double J(FML M);

		double Z(FML M);

		FC Q(FML M);

		FML F(double M, double L);

		FML K(FC M);

		IComparer I();

		IComparer D();

		IComparer G();

		int P(FML M, FML L, FML O);

		int V(KML M, FML L);

		bool R(FML M, FML L, FML O);

		bool H(FML M, FML L, FML O);

		bool W(FML M, FML L, FML O);

		KML NM(FML M, FML L);

		IComparer MM();

		bool LM(FML[] M, FML L);
	}
}
