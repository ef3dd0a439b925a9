/*
 * Internal interface with a single void method that accepts a DuL.
 */
namespace S {
	internal interface Dua {
		void ym(DuL p0);
	} // Dua
}
