/*
 * When installed on an engine, sets its GL flag to false and adds a DSB stage. That stage walks
 * every layout node and copies values from an IFM helper into the node's record.
 */
namespace A {
	internal class FSB : ESB {
		public FSB() {
		}



		public override void R(JDB engine) {
			base.R(engine);
			engine.GL = false;
			engine.M(new DSB());
		}



		internal class DSB : MIB {
			public virtual void IC(WSB graph, GFB structures) {
				OFC layoutGraph = structures.HC();
				if (IFM.YC(layoutGraph)) {
					return;
				}
				IFM helper = new IFM(layoutGraph);
				try {
					SCC nodes = layoutGraph.AB();
					while (nodes.J) {
						DBC node = nodes.LC;
						GFB.VDB info = structures.M(node);
						if (helper.O(node) && helper.F(node).Count > 0) {
							info.G(true);
						}
						if (helper.S(node) != helper.D) {
							info.G(structures.Z(helper.S(node)));
						}
						nodes.Q();
					}
				} finally {
					// The helper's V() call sits in finally, so it runs even when the walk throws.
					helper.V();
				}
			}
		}
	}
}
