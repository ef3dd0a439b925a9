/*
 * Declares a public contract whose methods mostly take and return KSE, ABE, XVE, HVE and UVE
 * values.
 */
namespace A
{
	public interface YVE
	{
		XVE JE(bool S, int P);
		XVE HE(bool S, int P);
		void UE(XVE S, bool P);
		UBE ME(ABE S);
		void VS(ABE S);
		void FE(KSE S);
		void VE(KSE S);
		/// <summary>
		/// ZE, AE, DE and GE each have a second overload that adds a trailing KIE argument to the
		/// first overload's list.
		/// </summary>
		KSE ZE(ABE S, bool P);
		KSE ZE(ABE S, bool P, KIE L);
		ABE QE(KSE S);
		KSE AE(XVE S, KSE P, ABE L);
		KSE AE(XVE S, KSE P, ABE L, KIE T);
		void IE(KSE S);
		KSE CS(XVE S, object P);
		KSE DE(XVE S, ABE P);
		KSE DE(XVE S, ABE P, KIE L);
		/// <summary>
		/// JS takes an XVE, JY's nested DY type and an ABE array.
		/// </summary>
		KSE JS(XVE S, JY.DY P, ABE[] L);
		void HS(KSE S);
		/// <summary>
		/// TS and RS share one signature, as do KS and FS, so only the name tells each pair apart.
		/// </summary>
		ABE TS(KSE S, KSE P, ABE L, bool T, bool R);
		ABE RS(KSE S, KSE P, ABE L, bool T, bool R);
		ABE KS(KSE S, KSE P, ABE L);
		ABE FS(KSE S, KSE P, ABE L);
		ABE AS(XVE S, ABE P, KSE L);
		ABE IS(ABE S);
		KSE ZS(XVE S, ABE P);
		ABE QS(KSE S);
		/// <summary>
		/// XE, BS, GE and NS return HVE values, and each takes a KSE first.
		/// </summary>
		HVE XE(KSE S);
		HVE BS(KSE S, KSE P, ABE L);
		HVE GE(KSE S, ABE P);
		HVE GE(KSE S, ABE P, KIE L);
		HVE NS(KSE S, object P, bool L);
		KSE ES(KSE S, XVE P, sbyte L);
		KSE SS();
		/// <summary>
		/// WE, OE and YE each map an ABE to a UVE, and MS and DS return a UVE from an ABE plus
		/// extra arguments.
		/// </summary>
		UVE WE(ABE S);
		UVE OE(ABE S);
		UVE YE(ABE S);
		void US(ABE S);
		UVE MS(ABE S, bool P, RHE L);
		UVE DS(ABE S, object P, object L);
		ABE PS(KSE S, KSE P);
		KSE LS(KSE S, object P, XVE L, ABE T);
	}
}
