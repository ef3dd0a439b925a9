/*
 * Internal interface with a single ten-argument method that takes a Graph first and returns an
 * int.
 */
namespace S {
	internal interface DRf {
		int p(zaldaNia.jalsaTro.Algorithms.Graph p0, eP p1, eP p2, eL p3, eL p4, int p5, KD p6, KD p7, eL p8, eL p9);
	} // DRf
}
