/*
 * Internal interface of void methods taking an eP with one or two doubles, plus two overloaded
 * names: eG and eV each exist parameterless returning bool and again taking a DDK and an object,
 * returning a type nested in DDK.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace S {
	internal interface Dej {
		void hj(Den p0);
		void hN(DDe p0);
		bool eG();
		void hl(DDe p0);
		bool eV();
		void ew(Dz p0, double p1);
		void ef(eP p0, double p1);
		void ei(eP p0, double p1);
		void eb(eP p0, double p1);
		void eA(eP p0, double p1);
		void eh(eP p0, double p1);
		void eC(eP p0, double p1);
		void ey(eP p0, DDu p1);
		void Sj(eP p0, double p1, double p2);
		void hu(eP p0);
		DDK.NdL eG(DDK p0, object p1);
		DDK.NXz eV(DDK p0, object p1);
	} // Dej
}
