/*
 * Works on SCB values: it reads doubles and an SZ from them, builds them from two doubles or an
 * SZ, supplies IComparers, and tests triples.
 */
using System.Collections;
using System.Runtime.CompilerServices;
namespace A
{
	internal interface PCB
	{
		double L(SCB G);
		double H(SCB G);
		SZ S(SCB G);
		SCB D(double G, double M);
		SCB F(SZ G);
		[SpecialName]
		IComparer K();
		[SpecialName]
		IComparer O();
		[SpecialName]
		IComparer W();
		/// <summary>
		/// T returns an int, and J, Q and V return a bool, all for the same three SCB arguments.
		/// </summary>
		int T(SCB G, SCB M, SCB I);
		int Z(FCB G, SCB M);
		bool J(SCB G, SCB M, SCB I);
		bool Q(SCB G, SCB M, SCB I);
		bool V(SCB G, SCB M, SCB I);
		FCB BC(SCB G, SCB M);
		[SpecialName]
		IComparer MC();
		bool YC(SCB[] G, SCB M);
	}
}
