/*
 * Extends DDu with void members; ex, ez and e1 are declared again here, each paired with a void
 * method taking a double (ey, e0, e2).
 */
namespace S
{
	internal interface DDn : DDu
	{
		void ei();
		void hp(DDu p0);
		void ST(double p0, double p1, double p2);
		void ed(DDu p0, double p1);
		void eb();
		void hO(double p0);
		double ex();
		void ey(double p0);
		double ez();
		void e0(double p0);
		double e1();
		void e2(double p0);
		void Sx(double p0, double p1, double p2);
		void hS(double p0);
	}
}
