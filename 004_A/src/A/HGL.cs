/*
 * Internal contract that relates GGL values to doubles and DH in both directions, with predicates
 * over three GGL arguments and integer-valued tests.
 */
using System.Collections;
namespace A
{
	internal interface HGL
	{
		double O(GGL W);

		double K(GGL W);

		DH T(GGL W);

		GGL Q(double W, double L);

		GGL I(DH W);

		/// <summary>
		/// H, V, S and LL return IComparer instances from SpecialName methods; this non-generic
		/// comparer compares object arguments, so implementations cast them.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		IComparer H();

		[System.Runtime.CompilerServices.SpecialName]
		IComparer V();

		[System.Runtime.CompilerServices.SpecialName]
		IComparer S();

		int D(GGL W, GGL L, GGL M);

		int G(UGL W, GGL L);

		bool F(GGL W, GGL L, GGL M);

		bool U(GGL W, GGL L, GGL M);

		bool R(GGL W, GGL L, GGL M);

		UGL WL(GGL W, GGL L);

		[System.Runtime.CompilerServices.SpecialName]
		IComparer LL();

		bool ML(GGL[] W, GGL L);
	}
}
