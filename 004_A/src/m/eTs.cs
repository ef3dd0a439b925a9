/*
 * Passes to f.gM one repulsion per other node, skipping nodes whose hx() is true, along the vector
 * from that node to the source, with strength chosen by Level (default 2) from context.b() and a
 * distance reduced by both ia() radii.
 */
namespace m {
	///<summary>
	/// Repulsion force between a node and all other nodes of the graph.
	///</summary>
	internal sealed class eTs : eWL {
		public int Level {
			get {
				return level;
			}

			set {
				level = value;
			}
		}

		public eea gg(eeJ source, eeR context, eei f) {
			WC sourceNode = source.h8();
			eea sp = source.h0();
			eWz graph = context.d();
			double sourceRadius = source.ia();
			for (WB nodes = graph.@do().VD(); nodes.Q; nodes.L()) {
				WC node = nodes.f;
				if (sourceNode == node) {
					continue;
				}
				eeJ other = graph.ag(node);
				if (other.hx()) {
					continue;
				}
				eea tp = other.h0();
				double dx = sp.ex() - tp.ex();
				double dy = sp.ez() - tp.ez();
				double dz = sp.e1() - tp.e1();
				double dr2 = vU.x(dx * dx + dy * dy + dz * dz, 't', 107);
				// Coincident nodes have no direction and would divide by zero below, so they are
				// skipped.
				if (dr2 == 0.0) {
					continue;
				}
				double otherRadius = other.ia();
				double dr = eWG.L(dr2 - (sourceRadius + otherRadius), 0.001, 236, 129);
				double forceFactor = context.b();
				double power;
				// Level 2 with forceFactor 10, dr 5 and dr2 5 gives power 100 / (25 * 5) = 0.8.
				switch (level) {
					case 1:
						power = forceFactor / (dr * dr2);
						break;
					case 2:
						power = forceFactor * forceFactor / (dr * dr * dr2);
						break;
					default:
						power = eTW.T(forceFactor / dr, level) / dr2;
						break;
				}
				f.gM(dx * power, dy * power, dz * power);
			}
			return f;
		}

		int level = 2;

		public eTs() {
		}
	}
}
