/*
 * Internal interface with one method that maps a Dz to a Dz.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace S {
	internal interface DjX {
		Dz Aw(Dz p0);
	} // DjX
}
