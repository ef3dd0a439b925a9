/*
 * Public contract of many operations over VJL, YF, WG, OJL and KJL values; it is the last argument
 * of the ZLL, ZML and MLL methods.
 */
namespace A
{
	public interface TJL
	{
		VJL SL(bool W, int L);

		VJL DL(bool W, int L);

		void GL(VJL W, bool L);

		AG CL(WG W);

		void TM(WG W);

		void KL(YF W);

		void TL(YF W);

		YF HL(WG W, bool L);

		/// <summary>
		/// Adds an NZL to the previous overload; QL, BL and RL repeat this pairing.
		/// </summary>
		YF HL(WG W, bool L, NZL M);

		WG VL(YF W);

		YF QL(VJL W, YF L, WG M);

		YF QL(VJL W, YF L, WG M, NZL J);

		void IL(YF W);

		YF XM(VJL W, System.Object L);

		YF BL(VJL W, WG L);

		YF BL(VJL W, WG L, NZL M);

		YF SM(VJL W, XV.MV L, WG[] M);

		void DM(YF W);

		/// <summary>
		/// PM and AM have identical parameter lists, so a call that swaps one name for the other
		/// still compiles.
		/// </summary>
		WG PM(YF W, YF L, WG M, bool J, bool Z);

		WG AM(YF W, YF L, WG M, bool J, bool Z);

		WG OM(YF W, YF L, WG M);

		WG KM(YF W, YF L, WG M);

		WG QM(VJL W, WG L, YF M);

		WG IM(WG W);

		YF HM(VJL W, WG L);

		WG VM(YF W);

		OJL NL(YF W);

		OJL WM(YF W, YF L, WG M);

		OJL RL(YF W, WG L);

		OJL RL(YF W, WG L, NZL M);

		OJL EM(YF W, System.Object L, bool M);

		YF LM(YF W, VJL L, sbyte M);

		/// <summary>
		/// MM is the only member of this contract that has no parameters.
		/// </summary>
		YF MM();

		KJL YL(WG W);

		KJL UL(WG W);

		KJL FL(WG W);

		void GM(WG W);

		KJL CM(WG W, bool L, YQL M);

		KJL BM(WG W, System.Object L, System.Object M);

		WG JM(YF W, YF L);

		YF ZM(YF W, System.Object L, VJL M, WG J);
	}
}
