/*
 * Orders Dz items by the U coordinate reached through each item's graph element, its GG.GW grid
 * side and that side's GG.Gi.
 */
using System.Collections;

namespace B
{
	sealed class DxO : System.Collections.IComparer {
		public DxO(wG undAtPtdArch, DS gridSideToUnderlyPrt) {
			this.graph = undAtPtdArch;
			this.gridSides = gridSideToUnderlyPrt;
		}
		
		public int Compare(object a, object b) {
			Dz comp1AsEq = (Dz)a;
			Dz comp2AsEq = (Dz)b;

			wG gofPtAsEd = (wG) comp1AsEq.U(graph);
			wG wtdAsEd = (wG) comp2AsEq.U(graph);

			GG.GW gridDp0 = (GG.GW)this.gridSides.m(gofPtAsEd);
			GG.GW gridDp1 = (GG.GW)this.gridSides.m(wtdAsEd);
			double crd0 = ((GG.Gi)gridDp0.e()).U;
			double crd1 = ((GG.Gi)gridDp1.e()).U;
			
			// Ties fall through to 0, and so does any NaN coordinate, because both comparisons are
			// then false.
			if(crd0 < crd1) {
				return -1;
			}

			if(crd0 > crd1) {
				return 1;
			}

			return 0;
		}

		private wG graph;
		private DS gridSides;
	}
}
