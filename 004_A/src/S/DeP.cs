/*
 * Internal interface of void methods, four accepting one argument each and ej taking none.
 */
namespace S {
	internal interface DeP {
		void hm(DDe p0);
		void hk(Deq p0);
		void hq(eI p0);
		void hz(Des p0);
		void ej();
	} // DeP
}
