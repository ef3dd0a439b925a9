/*
 * Internal interface whose only method SN takes a value of the nested DDK.NXz type, a DDe and a
 * DDn.
 */
namespace S {
	internal interface Deq {
		void SN(DDK.NXz p0, DDe p1, DDn p2);
	} // Deq
}
