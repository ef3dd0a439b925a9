/*
 * Declares an internal contract of many void methods, most pairing a DLM or a PNM with a double.
 * JM and ZM return nested NIL types.
 */
namespace A
{
	internal interface JYL
	{
		void D(ADL M);

		void G(VYL M);

		bool P();

		void V(VYL M);

		bool R();

		void H(PNM M, double L);

		void W(DLM M, double L);

		void NM(DLM M, double L);

		void MM(DLM M, double L);

		void LM(DLM M, double L);

		void OM(DLM M, double L);

		void EM(DLM M, double L);

		void TM(DLM M, EDL L);

		void SM(DLM M, double L, double O);

		void UM(DLM M);

		NIL.HKL JM(NIL M, object L);

		NIL.WKL ZM(NIL M, object L);
	}
}
