/*
 * Extends DjK, so implementers also supply yk alongside three parameterless getters and two
 * one-argument void methods.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace S {
	internal interface Dnb : DjK {
		eD d5();
		void d6(DnC p0);
		void d7(eL p0);
		eP d4();
		eP d3();
	} // Dnb
}
