/*
 * Internal interface of four void methods pairing one Dz with Dz or DRG arrays.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace S {
	internal interface DjL {
		void wd(Dz p0, Dz[] p1);
		void wf(Dz[] p0, Dz p1);
		void Se(Dz p0, DRG[] p1, DRG[] p2);
		void Sd(Dz p0, DRG[] p1, DRG[] p2);
	} // DjL
}
