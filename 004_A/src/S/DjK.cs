/*
 * Internal interface with a single void method accepting a DuC, which Dnb extends.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace S {
	internal interface DjK {
		void yk(DuC p0);
	} // DjK
}
