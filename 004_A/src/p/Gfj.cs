/*
 * Works on the WO graph F: A rotates each node's E and v values by the given cosine and sine, and
 * v calls lC on every edge and edge endpoint for which F.la is false.
 */
namespace p {
	sealed class Gfj {
		internal WO F;
		internal WQ N;
		internal ui chm;

		internal Gfj(WO graph) {
			this.F = graph;
		}

		internal void A(Wu nodecursor, double cos, double sin) {
			nodecursor.N();
			while (nodecursor.e)
			{
				Wc node = nodecursor.h;
				double w = F.E(node);
				double h = F.v(node);
				F.n(nodecursor.h, w * cos - sin * h, w * sin + cos * h);
				nodecursor.V();
			}
		}



		internal void v(WG edgeCursor) {
			edgeCursor.N();

			while (((GA)edgeCursor).e)
			{
				GZ edgei = edgeCursor.e;
				if (!F.la(edgei.X))
				{
				F.lC(edgei.X);
				}
				if (!F.la(edgei.s))
				{
				F.lC(edgei.s);
				}
				if (!F.la(edgei))
				{
				F.lC(edgei);
				}
				edgeCursor.V();
			}
		}
	}
}
