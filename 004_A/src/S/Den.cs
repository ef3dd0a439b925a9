/*
 * Internal interface with a single parameterless void method, eT.
 */
namespace S {
	internal interface Den {
		void eT();
	} // Den
}
