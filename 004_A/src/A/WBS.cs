/*
 * Declares conversions between NES values, pairs of doubles and RY, along with comparers and bool
 * or int tests over several NES values.
 */
using System.Collections;

namespace A
{
	internal interface WBS
	{
		double F(NES S);
		double V(NES S);
		RY I(NES S);
		NES Z(double S, double P);
		NES Q(RY S);
		[System.Runtime.CompilerServices.SpecialName]
		IComparer M();
		[System.Runtime.CompilerServices.SpecialName]
		IComparer D();
		[System.Runtime.CompilerServices.SpecialName]
		IComparer J();
		/// <summary>
		/// H, O, G and W each take three NES values; BE makes an LES from two NES values, and U
		/// takes an LES with another NES.
		/// </summary>
		int H(NES S, NES P, NES L);
		int U(LES S, NES P);
		bool O(NES S, NES P, NES L);
		bool G(NES S, NES P, NES L);
		bool W(NES S, NES P, NES L);
		LES BE(NES S, NES P);
		[System.Runtime.CompilerServices.SpecialName]
		IComparer EE();
		bool SE(NES[] S, NES P);
	}
}
