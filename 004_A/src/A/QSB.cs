/*
 * Installs three stages that damp a per-node value by the size of the node's connected component.
 * ZSB registers one factor per node under ams. JSB multiplies each node's DC value by one minus
 * that factor through U, and TSB unregisters the map. JSB and TSB return early without a map, so
 * they rely on ZSB.
 */
namespace A {
	internal class QSB : ESB {

		public static readonly object ams = "CoolDownCalculator.DP_KEY_COOL_DOWN_FACTOR";

		private double coolDownFactor;

		public QSB(double factor) {
			this.coolDownFactor = factor;
		}



		public override void R(JDB engine) {
			base.R(engine);
			engine.M(new ZSB(this));
			engine.I(new JSB());
			engine.S(new TSB());
		}



		[System.Runtime.CompilerServices.SpecialName]
		public virtual double G() {
			return coolDownFactor;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void G(double value)
		{
			coolDownFactor = value;
		}

		private sealed class TSB : MIB {
			public void IC(WSB graph, GFB structures) {
				OFC layoutGraph = structures.HC();
				GCC factors = layoutGraph.LC(QSB.ams);
				if (factors == null) {
					return;
				}
				layoutGraph.MM((OCC)factors);
			}
		}

		internal class ZSB : MIB {
			private readonly QSB owner;
			private double baseFactor = 0.1;
			internal ZSB(QSB owner) {
				this.owner = owner;
			}
			internal virtual double G(int count) {
				// Take a cool-down factor of 0.001. Four nodes give 0.1 / 4 = 0.025, while 200
				// nodes fall below the floor and get 0.001. Components above 32 nodes always get
				// the cool-down factor.
				double f = baseFactor / count;
				if (f < owner.coolDownFactor) {
					f = owner.coolDownFactor;
				}
				else {
					if (count > 32) {
						f = owner.coolDownFactor;
					}
				}
				System.Console.Out.WriteLine("returning factor " + f);
				return f;
			}

			public virtual void IC(WSB graph, GFB structures) {
				// A factor of 0 registers no map at all.
				if (owner.coolDownFactor == 0) {
					return;
				}
				OFC layoutGraph = structures.HC();
				OCC factors = layoutGraph.CM();
				layoutGraph.EM(QSB.ams, factors);
				ABC[] components = RCC.G(layoutGraph);
				for (int i = 0; i < components.Length; i++) {
					ABC component = components[i];
					SCC nodes = component.XB();
					while (nodes.J) {
						DBC node = nodes.LC;
						factors.J(node, G(component.Count));
						nodes.Q();
					}
				}
			}
		}

		internal class JSB : MIB {
			public virtual void IC(WSB graph, GFB structures) {
				OFC layoutGraph = structures.HC();
				GCC factors = layoutGraph.LC(QSB.ams);
				if (factors == null) {
					return;
				}
				SCC nodes = layoutGraph.AB();
				while (nodes.J) {
					DBC node = nodes.LC;
					GFB.VDB info = structures.M(node);
					double current = info.DC();
					double factor = factors.O(node);
					info.U(current * (1 - factor));
					nodes.Q();
				}
			}
		}
	}
}
