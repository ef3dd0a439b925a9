/*
 * Computes an edge spring force for one node: f is reset by RK, then for each incident edge that
 * is not a self loop, the vector to the opposite node is scaled by a factor picked by Level and
 * passed to f.gM.
 */
namespace m {
	///<summary>
	/// Spring force that pulls a node toward its neighbours.
	///</summary>
	internal sealed class eTC : eWL {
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
			f.RK();
			for (Wm iter = sourceNode.YV(); iter.Q; iter.L()) {
				Wv edge = iter.M;
				WC targetNode = edge.q(sourceNode);
				if (sourceNode == targetNode) {
					continue;
				}
				eWz graph = context.d();
				eeJ opposite = graph.ag(targetNode);
				double opDistance = graph.ah(edge).am();
				eea tp = opposite.h0();
				double vx = tp.ex() - sp.ex();
				double vy = tp.ez() - sp.ez();
				double vz = tp.e1() - sp.e1();
				double t1 = vU.x(vx * vx + vy * vy + vz * vz, '\u0331', 814);

				if (t1 < 1e-3) {
					continue;
				}
				// A zero desired edge length would divide by zero in every branch below, so it
				// becomes 0.001.
				if (opDistance == 0.0) {
					opDistance = 0.001;
				}
				double t3;
				// Level 1 with opDistance 50 and vector (30, 40, 0) gives t3 = 0.02, so gM
				// receives (0.6, 0.8, 0).
				switch (level) {
					case 1:
						t3 = 1.0 / opDistance;
						break;
					case 2:
						t3 = t1 / (opDistance * opDistance);
						break;
					default:
						t3 = eTW.T(t1 / opDistance, level) / t1;
						break;
				}
				f.gM(vx * t3, vy * t3, vz * t3);
			}

			return f;
		}

		int level = 1;

		public eTC() {
		}
	}
}
