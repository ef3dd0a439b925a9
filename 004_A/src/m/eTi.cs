/*
 * Copies a node's h7 movement into force, applies Rn, scales it by (1 - h9) times energy times a
 * reference edge length defaulting to 100, and hands it to the node's b.
 */
namespace m {
	internal sealed class eTi : eWy {
		double refEdgeLength;

		internal eTi() : this(100.0) {
		}

		internal eTi(double defaultRefEdgeLength) {
			this.refEdgeLength = defaultRefEdgeLength;
		}

		public double a() {
			return this.refEdgeLength;
		}

		public void a(double defaultRefEdgeLength) {
			this.refEdgeLength = defaultRefEdgeLength;
		}

		public void gW(eeC.RFp node, eeR context, eei force) {
			// Zero energy, h9 of 1.0 or an eu() movement leave force untouched and b uncalled.
			if (node.h6() == 0.0) {
				return;
			}
			if (node.h9() == 1.0) {
				return;
			}
			double energy = vU.x(node.h6(), '\u018C', 403);
			if (energy == 0.0) {
				return;
			}

			eea vec = node.h7();

			if (vec.eu()) {
				return;
			}
			force.gu(vec.ex(), vec.ez(), vec.e1());
			force.Rn();
			force.aa((1 - node.h9()) * energy * this.refEdgeLength);

			node.b(force);
		}

		/// <summary>
		/// Returns the smaller of value and max; c1 and c2 are unused.
		/// </summary>
		internal static double m(double value, double max, char c1, char c2) {
			return System.Math.Min(value, max);
		}
	}
}
