/*
 * Weights edges before running the base direction assignment. Every edge of M.p() first gets
 * weight 1. Then the M.CA counterpart of every edge collected from the decomposition's cluster
 * nodes gets 50000. The weights map is set as EdgeWeights and removed once base.Ob returns.
 * Hierarchy and Decomposition must be set before Ob is called.
 */
using r;

namespace zaldaNia.Layout.Orthogonal {

	internal sealed partial class SplitDirectionAssignment : DirectionAssignment {

		private Ydd hierarchy;
		private Yds decomposition;

		public Ydd Hierarchy {
			set { hierarchy = value; }
		}

		public Yds Decomposition {
			set { decomposition = value; }
		}

		public override void Ob() {
			tL weights = M.p().xY();
			for (tY cursor = M.p().xP(); cursor.I; cursor.X()) {
				weights.K(cursor.C, 1);
			}
			for (tY cursor = CollectEdges().t(); cursor.I; cursor.X()) {
				// This overwrites the earlier 1, so a collected edge's counterpart ends at 50000;
				// an edge collected twice simply gets the same value again.
				weights.K(M.CA(cursor.C), 50000);
			}
			EdgeWeights = (Yo)weights;
			base.Ob();
			M.p().PE(weights);
		}

		private td CollectEdges() {
			EdgeCollector collector = new EdgeCollector(this);
			YdR.r(collector, decomposition);
			return collector.p;
		}

		private sealed partial class EdgeCollector : YdE {
			private readonly SplitDirectionAssignment owner;

			public EdgeCollector(SplitDirectionAssignment owner) {
				this.owner = owner;
				p = new td();
			}

			public void vh(YdN node) {
				// Nodes where ix() or iw() is true are skipped, and any other node is cast to YdK.
				if (node.ix()) return;
				if (node.iw()) return;
				YdK inner = (YdK)(object)node;
				tK clusterNode = inner.a();
				// Collects the hierarchy.vA edges of the cluster node, duplicates included.
				for (tY cursor = owner.hierarchy.vA(clusterNode).t(); cursor.I; cursor.X()) {
					p.Add(cursor.C);
				}
			}
		}
	}
}
