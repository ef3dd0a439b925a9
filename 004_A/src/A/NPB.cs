/*
 * Eight void methods each take one double and are flagged SpecialName; MC and YC take a KGC; the
 * remaining methods are parameterless getters or take two doubles.
 */
using System.Runtime.CompilerServices;
namespace A
{
	internal interface NPB
	{
		[SpecialName]
		void K(double G);
		[SpecialName]
		void O(double G);
		[SpecialName]
		void W(double G);
		[SpecialName]
		void T(double G);
		[SpecialName]
		void Z(double G);
		[SpecialName]
		void J(double G);
		[SpecialName]
		void Q(double G);
		[SpecialName]
		void V(double G);
		int BC();
		void MC(KGC G);
		void YC(KGC G);
		[SpecialName]
		XGC IC();
		double PC();
		double EC();
		[SpecialName]
		double UC();
		[SpecialName]
		double RC();
		[SpecialName]
		double LC();
		[SpecialName]
		double HC();
		/// <summary>
		/// SC and DC share the (double, double) signature, and both return an SZ.
		/// </summary>
		SZ SC(double G, double M);
		SZ DC(double G, double M);
		double FC(double G, double M);
		double AC(double G, double M);
	}
}
