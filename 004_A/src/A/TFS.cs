/*
 * Holds a node's edges and twelve RFS lists bound to its layout, three for each of four side
 * indices. Side arguments are reduced with (4 + side) & 3, so -1 maps to 3 and 5 to 1. A side's
 * lists start at three times that index: T at offset 0, R at 1, K at 2.
 */
using System;
namespace A {
	internal class TFS : YRS {
		private FQE nodeLayout;
		private FLS[] lists;
		private UBE edges;
		public TFS(FQE nodeLayout) {
			this.nodeLayout = nodeLayout;
			// Only each side's K list is built with true.
			lists = new FLS[12];
			lists[0] = new RFS(nodeLayout, 0, false);
			lists[1] = new RFS(nodeLayout, 0, false);
			lists[2] = new RFS(nodeLayout, 0, true);
			lists[3] = new RFS(nodeLayout, 1, false);
			lists[4] = new RFS(nodeLayout, 1, false);
			lists[5] = new RFS(nodeLayout, 1, true);
			lists[6] = new RFS(nodeLayout, 2, false);
			lists[7] = new RFS(nodeLayout, 2, false);
			lists[8] = new RFS(nodeLayout, 2, true);
			lists[9] = new RFS(nodeLayout, 3, false);
			lists[10] = new RFS(nodeLayout, 3, false);
			lists[11] = new RFS(nodeLayout, 3, true);
		}
		public virtual FLS T(int side) {
			return lists[(4 + side & 3) * 3];
		}
		public virtual FLS K(int side) {
			return lists[2 + (4 + side & 3) * 3];
		}
		public virtual FLS R(int side) {
			return lists[1 + (4 + side & 3) * 3];
		}
		public virtual double F(int side) {
			// Even sides report the layout's F, odd sides its V.
			side = 4 + side & 3;
			if ((side & 1) != 1) {
				return this.nodeLayout.F;
			}
			return this.nodeLayout.V;
		}
		public virtual int Z(int side) {
			side = (4 + side & 3) * 3;
			return lists[side++].BE() + lists[side++].BE() + lists[side++].BE();
		}
		public virtual double I(int side) {
			side = (4 + side & 3) * 3;
			double maximum = Math.Max(lists[side].NE(), Math.Max(lists[side + 1].NE(), lists[side + 2].NE()));
			return maximum;
		}
		public virtual UBE Q() {
			return edges;
		}
		/// <summary>
		/// The edge list is created by the first M call; until then Q returns null and this returns
		/// null.
		/// </summary>
		public virtual QEE D() {
			if (edges != null) {
				return edges.LE;
			}
			return null;
		}
		public virtual void M(ABE edge) {
			if (edges == null) {
				edges = new UBE();
			}
			edges.M(edge);
		}
		/// <summary>
		/// Throws for every side.
		/// </summary>
		public virtual double V(int side) {
			throw new System.NotSupportedException();
		}
	}
}
