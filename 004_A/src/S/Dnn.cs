/*
 * Internal interface mixing flags, a double and ints with a group of bool and int queries keyed by
 * an eP.
 */
namespace S {
	internal interface Dnn {
		void a8(DRL p0);
		bool a9();
		double bg();
		int bh();
		bool db();
		void dA();
		bool Ge(eP p0);
		bool Gd(eP p0);
		int Gf(eP p0);
		int Gi(eP p0);
		int Gb(eP p0);
		int GA(eP p0);
	} // Dnn
}
