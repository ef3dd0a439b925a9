/*
 * Internal interface with one method mapping a DDj and a DDe to a double.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace S {
	internal interface Des {
		double eT(DDj p0, DDe p1);
	} // Des
}
