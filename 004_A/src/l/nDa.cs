/*
 * Mostly void methods that pair a DH or Dp with one or two doubles, plus two bool queries and two
 * methods returning nested nnU types from an nnU and an object.
 */
namespace l
{
	internal interface nDa
	{
		void UV(nDg p0);

		void Uy(nne p0);

		bool iX();

		void UB(nne p0);

		bool iV();

		void iO(Dp p0, double p1);

		void iM(DH p0, double p1);

		void iC(DH p0, double p1);

		void iH(DH p0, double p1);

		void ie(DH p0, double p1);

		void iU(DH p0, double p1);

		void iQ(DH p0, double p1);

		void iT(DH p0, nnT p1);

		void DV(DH p0, double p1, double p2);

		void Ul(DH p0);

		nnU.AYO ia(nnU p0, object p1);

		nnU.AYY ig(nnU p0, object p1);
	}
}
