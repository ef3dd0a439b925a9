/*
 * Internal interface extending Df that adds a void method taking an array of Dz.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace S {
	internal interface DjM : Df {
		void yz(Dz[] p0);
	} // DjM
}
